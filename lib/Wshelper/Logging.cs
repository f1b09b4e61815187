/*
 * Lets code log through ILogger without knowing the backend. Startup registers a LoggerFactory
 * subclass once with SetCurrent, and CreateLog then asks that factory for a logger.
 * Log4netLoggerFactory wraps a log4net logger named RegistrationSystem.
 */
using System;

namespace Wshelper.Logging
{
    /// <summary>
    /// 日志接口
    /// </summary>
    public interface ILogger
    {
        void Debug(string message);
        void Info(string message);
        void Error(string message);
        void Error(string message, string detail);
        void Error(string message, Exception ex);
        void Perf(DateTime time, string message);
    }

    /// <summary>
    /// 日志工厂：Application_Start 里设置当前实现，之后各处用 CreateLog() 取日志
    /// </summary>
    public abstract class LoggerFactory
    {
        private static LoggerFactory _current;

        public static void SetCurrent(LoggerFactory factory)
        {
            _current = factory;
        }

        public static ILogger CreateLog()
        {
            // Throws NullReferenceException if called before SetCurrent, since _current is still
            // null.
            return _current.Create();
        }

        protected abstract ILogger Create();
    }

    /// <summary>
    /// log4net 实现，配置取自 Web.config 的 log4net 节
    /// </summary>
    public class Log4netLoggerFactory : LoggerFactory
    {
        public Log4netLoggerFactory()
        {
            // Configures log4net once per factory instance, before any logger is created.
            log4net.Config.XmlConfigurator.Configure();
        }

        protected override ILogger Create()
        {
            return new Log4netLogger(log4net.LogManager.GetLogger("RegistrationSystem"));
        }

        private class Log4netLogger : ILogger
        {
            private readonly log4net.ILog _log;

            public Log4netLogger(log4net.ILog log)
            {
                _log = log;
            }

            public void Debug(string message) { _log.Debug(message); }
            public void Info(string message) { _log.Info(message); }
            public void Error(string message) { _log.Error(message); }
            /// <summary>
            /// Message and detail are joined with a full-width colon into one error entry.
            /// </summary>
            public void Error(string message, string detail) { _log.Error(message + "：" + detail); }
            public void Error(string message, Exception ex) { _log.Error(message, ex); }
            /// <summary>
            /// Timings go out at Info level, prefixed with the given time to the millisecond; 2 ms
            /// past noon prints 12:00:00.002 after the date.
            /// </summary>
            public void Perf(DateTime time, string message) { _log.Info(time.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + message); }
        }
    }
}
