using System;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace PELDEBEX.Utils.Common
{
    /// <summary>
    /// Hands out loggers for static fields. The start program may set <see cref="Factory"/> later;
    /// loggers made before that still log through it once it is set.
    /// </summary>
    public static class AppLogger
    {
        public static ILoggerFactory Factory { get; set; }

        public static ILogger CreateLogger(Type type)
        {
            return new ProxyLogger(type?.FullName ?? "PELDEBEX");
        }

        /// <summary>
        /// Finds the current factory on each call and keeps the logger it made for it.
        /// </summary>
        private class ProxyLogger : ILogger
        {
            private readonly string _category;
            private Tuple<ILoggerFactory, ILogger> _current;

            public ProxyLogger(string category)
            {
                _category = category;
            }

            private ILogger Current
            {
                get
                {
                    var factory = Factory;
                    if (factory == null)
                    {
                        return NullLogger.Instance;
                    }

                    var current = _current;
                    if (current?.Item1 != factory)
                    {
                        _current = current = Tuple.Create(factory, factory.CreateLogger(_category));
                    }

                    return current.Item2;
                }
            }

            public IDisposable BeginScope<TState>(TState state) where TState : notnull
            {
                return Current.BeginScope(state);
            }

            public bool IsEnabled(LogLevel logLevel)
            {
                return Current.IsEnabled(logLevel);
            }

            public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception,
                Func<TState, Exception, string> formatter)
            {
                Current.Log(logLevel, eventId, state, exception, formatter);
            }
        }
    }
}
