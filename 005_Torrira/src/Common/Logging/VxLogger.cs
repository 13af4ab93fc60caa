/*
 * Every instance logs through one NLog logger named "Torrira", reached through the static
 * Instance.
 */
using System;
using NLog;

namespace Torrira.Common.Logging
{
    /// <summary>
    /// Application log, written through NLog under the logger name "Torrira".
    /// </summary>
    public class VxLogger
    {
        private static readonly VxLogger m_instance = new VxLogger();
        private readonly Logger m_logger = LogManager.GetLogger("Torrira");

        public static VxLogger Instance
        {
            get { return m_instance; }
        }

        public void LogDebug(string _message)
        {
            m_logger.Debug(_message);
        }

        public void LogMessage(string _format, params object[] _args)
        {
            // Formats only when arguments are given, so a message containing braces but no
            // arguments is logged as is rather than making string.Format throw.
            m_logger.Info(_args == null || _args.Length == 0 ? _format : string.Format(_format, _args));
        }

        public void LogError(string _message)
        {
            m_logger.Error(_message);
        }

        public void LogError(System.Exception _exception)
        {
            // The exception goes to NLog as well, with its own message as the log text.
            m_logger.Error(_exception, _exception.Message);
        }

        public void LogError(string _message, System.Exception _exception)
        {
            m_logger.Error(_exception, _message);
        }
    }
}
