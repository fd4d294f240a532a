/*
 * ILogger that writes to the Unity console. Messages below the minimum level are dropped. The rest
 * are prefixed with level and category and sent to Log, LogWarning or LogError by severity.
 */
using System;
using Microsoft.Extensions.Logging;
using UnityEngine;

namespace Vellenia.GameCore.Logging
{
    public class ConsoleLogger : ILogger
    {
        private readonly string _categoryName;

        private readonly LogLevel _minLevel;

        public ConsoleLogger(string categoryName, LogLevel minLevel)
        {
            _categoryName = categoryName;
            _minLevel = minLevel;
        }

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception,
            Func<TState, Exception, string> formatter)
        {
            if (!IsEnabled(logLevel))
            {
                return;
            }

            // Example: an Information entry in category Foo becomes "[Information] [Foo] text".
            string message = $"[{logLevel}] [{_categoryName}] {formatter(state, exception)}";

            if (exception != null)
            {
                // The exception is appended after the formatted text, so details are kept even if
                // the formatter ignores it.
                message += $"; {exception}";
            }

            switch (logLevel)
            {
                case LogLevel.Trace:
                case LogLevel.Debug:
                case LogLevel.Information:
                    Debug.Log(message);
                    break;
                case LogLevel.Warning:
                    Debug.LogWarning(message);
                    break;
                case LogLevel.Error:
                case LogLevel.Critical:
                    Debug.LogError(message);
                    break;
                // None is accepted but writes nothing. It only gets this far when the minimum
                // level is also None.
                case LogLevel.None:
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(logLevel), logLevel, null);
            }
        }

        public bool IsEnabled(LogLevel logLevel)
        {
            // Relies on LogLevel ordering from Trace up to Critical and then None. With minimum
            // Warning, Warning, Error and Critical pass, and Debug does not.
            return _minLevel <= logLevel;
        }

        public IDisposable BeginScope<TState>(TState state)
        {
            // Scopes are not supported, so callers get null instead of a disposable.
            return null;
        }
    }
}
