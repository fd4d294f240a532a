/*
 * Drives a room scene. Awake fetches the shared services. Start takes the next level's
 * LevelWatcher, binds the current room, NPC manager and camera to it, sets the starting energy,
 * shows the HUD and starts the music. It then fades out the cover image before activating NPCs,
 * starting the level timer and applying difficulty. When the watcher reports a room change, the
 * new RoomManager goes to the NPC manager and HUD; Escape pauses the game with the pause screen.
 */
using System.Collections;
using Vellenia.GameCore.DI;
using Vellenia.GMTK23.Audio;
using Vellenia.GMTK23.Extensions;
using Vellenia.GMTK23.Grid;
using Vellenia.GMTK23.Inventory;
using Vellenia.GMTK23.Levels;
using Vellenia.GMTK23.NPCs;
using Vellenia.GMTK23.Presenters;
using Vellenia.PauseSystem;
using Vellenia.UI.MVP;
using Vellenia.UI.MVP.Events;
using MPUIKIT;
using UnityEngine;

namespace Vellenia.GMTK23.Scenes
{
    public class RoomSceneManager: MonoBehaviour
    {
        [SerializeField] private InventoryManager _inventoryManager;
        [SerializeField] private NpcManager _npcManager;
        [SerializeField] private Camera _camera;
        [SerializeField] private MPImage _mpImage;

        private MvpManager _mvpManager;
        private LevelManager _levelManager;
        private AudioManager _audioManager;
        private RoomManager _roomManager;
        private LevelWatcher _levelWatcher;
        private GameStateManager _gameStateManager;

        private void Awake()
        {
            _mvpManager = Context.GetService<MvpManager>();
            _levelManager = Context.GetService<LevelManager>();
            _audioManager = Context.GetService<AudioManager>();
            _gameStateManager = Context.GetService<GameStateManager>();
        }
        
        private void Start()
        {
            _levelWatcher = _levelManager.GetNextLevel();
            InitCurrentRoom(_levelWatcher.RoomManager);
            
            _levelWatcher.NpcManager = _npcManager;
            _levelWatcher.Camera = _camera;
            // Subscribed once here; later rooms reach InitCurrentRoom only through this event.
            _levelWatcher.RoomChanged += LevelWatcherOnRoomChanged;

            _inventoryManager.SetEnergy(_levelWatcher.StartingEnergy);
            
            _mvpManager.Display<HudPresenter>();
            
            _audioManager.PlayMusic();
            
            // GameStarted is false on the first room of a run, since GameOverSceneManager resets
            // it; that case plays the LevelBegins sound and the slower fade, while later loads use
            // the quicker one.
            if(_levelManager.GameStarted)
            {
                StartCoroutine(RepeatOrAnotherLevel());
            }
            else
            {
                _audioManager.PlayFX(AudioManager.FXSounds.LevelBegins);
                StartCoroutine(FirstBeginning());
                _levelManager.GameStarted = true;
            }
        }

        private void Update()
        {
            // Reacts to the key release, so holding Escape pauses only once.
            if(Input.GetKeyUp(KeyCode.Escape))
            {
                _gameStateManager.PauseGame();
                _mvpManager.Display<PausePresenter>();
            }
        }

        private void OnEnable()
        {
            // OnEnable runs after Awake on the same object, so _mvpManager is already set here.
            _mvpManager.PresenterChanged += MvpManagerOnPresenterChanged;
        }

        private void OnDisable()
        {
            _mvpManager.PresenterChanged -= MvpManagerOnPresenterChanged;
        }

        private void MvpManagerOnPresenterChanged(object sender, PresenterChangedEventArgs e)
        {
            // Hands the current managers to a HUD presenter each time one is shown, so a freshly
            // displayed HUD does not miss them.
            if(e.Presenter is not HudPresenter hudPresenter)
                return;

            hudPresenter.InventoryManager = _inventoryManager;
            hudPresenter.NpcManager = _npcManager;
            hudPresenter.RoomManager = _roomManager;
        }

        private void InitCurrentRoom(RoomManager roomManager)
        {
            _roomManager = roomManager;
            _npcManager.RoomManager = roomManager;
            
            // Passes the room to the HUD presenter through MvpManager.With, so the HUD also
            // follows room changes.
            _mvpManager.With<HudPresenter>(x =>
            {
                x.RoomManager = roomManager;
            });
        }

        private void LevelWatcherOnRoomChanged(object sender, RoomManager e)
        {
            InitCurrentRoom(e);
            
            // Unlike the first room, NPCs of a later room are activated at once, without a fade.
            _npcManager.ActivateNpcs();
        }

        private IEnumerator FirstBeginning()
        {
            _npcManager.SpawnPlayers();
            
            // Alpha drops at 0.2 per second, so a fully opaque cover takes 5 seconds; NPCs stay
            // inactive until alpha reaches 0.
            while (_mpImage.color.a > 0)
            {
                var color = _mpImage.color;

                color.a = Mathf.MoveTowards(color.a, 0, Time.deltaTime * .2f);

                _mpImage.color = color;

                yield return null;
            }
            
            _npcManager.ActivateNpcs();
            _levelWatcher.TimeRunning = true;
            ApplyDifficulty();
        }

        private IEnumerator RepeatOrAnotherLevel()
        {
            _npcManager.SpawnPlayers();
            
            // Same sequence as FirstBeginning with a faster fade of 0.5 per second, or 2 seconds
            // from full opacity.
            while (_mpImage.color.a > 0)
            {
                var color = _mpImage.color;

                color.a = Mathf.MoveTowards(color.a, 0, Time.deltaTime * .5f);

                _mpImage.color = color;

                yield return null;
            }
            
            _npcManager.ActivateNpcs();
            _levelWatcher.TimeRunning = true;
            ApplyDifficulty();
        }

        /// <summary>
        /// Adds the level's Difficulty to each character's Logic, Mobility and Strength; for
        /// example, Difficulty 2 turns Logic 3 into 5. It runs once per scene start, after the
        /// fade.
        /// </summary>
        private void ApplyDifficulty()
        {
            foreach (var npc in _npcManager.Characters)
            {
                var attr = npc.Attributes;
                attr.Logic += _levelWatcher.Difficulty;
                attr.Mobility += _levelWatcher.Difficulty;
                attr.Strength += _levelWatcher.Difficulty;
            }
        }
    }
}
