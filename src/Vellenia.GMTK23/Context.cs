/*
 * Extends GameContext with one public field per game-wide manager: UI presenters, timers, game
 * state, the message mediator, levels and audio. GameLoadingSetup reaches MvpManager through this
 * type.
 */
using Vellenia.GameCore.DI;
using Vellenia.GMTK23.Audio;
using Vellenia.GMTK23.Events;
using Vellenia.GMTK23.Levels;
using Vellenia.PauseSystem;
using Vellenia.Timers;
using Vellenia.UI.MVP;

namespace Vellenia.GMTK23
{
    public class Context: GameContext
    {
        private const string GameManagers = "Game Managers";

        public MvpManager MvpManager;
        public TimerManager TimerManager;
        public GameStateManager GameStateManager;
        public Mediator Mediator;
        public LevelManager LevelManager;
        public AudioManager AudioManager;
    }
}
