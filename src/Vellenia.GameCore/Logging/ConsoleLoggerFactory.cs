/*
 * Creates ConsoleLogger instances that all share the minimum level taken from GameConfig when the
 * factory is built.
 */
using Microsoft.Extensions.Logging;
using Vellenia.GameCore.Config;

namespace Vellenia.GameCore.Logging
{
    public class ConsoleLoggerFactory : ILoggerFactory
    {
        private readonly LogLevel _minLogLevel;

        public ConsoleLoggerFactory(GameConfig gameConfig)
        {
            // Read once, so later changes to the config do not affect this factory.
            _minLogLevel = gameConfig.MinimalLogLevel;
        }

        public void Dispose()
        {
        }

        public ILogger CreateLogger(string categoryName)
        {
            return new ConsoleLogger(categoryName, _minLogLevel);
        }

        /// <summary>
        /// Added providers are ignored, and output always goes through ConsoleLogger.
        /// </summary>
        public void AddProvider(ILoggerProvider provider)
        {
        }
    }
}
