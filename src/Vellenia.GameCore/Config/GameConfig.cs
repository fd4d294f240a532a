using Microsoft.Extensions.Logging;
using UnityEngine;

namespace Vellenia.GameCore.Config
{
    /// <summary>
    /// Configuration of the game for one environment (editor, test build or production build)
    /// </summary>
    [CreateAssetMenu(menuName = "Vellenia/Game Config", fileName = "Game Config")]
    public class GameConfig : ScriptableObject
    {
        /// <summary>
        /// GameContext picks one of three configs: editor in the editor, test for debug builds,
        /// production otherwise.
        /// </summary>
        [Tooltip("Minimal level of the messages that are logged")]
        public LogLevel MinimalLogLevel = LogLevel.Information;

        [Tooltip("Logger the game services log through")]
        public LoggerType LoggerType = LoggerType.ConsoleLogger;
    }
}
