/*
 * Carries one log entry as text plus a severity of info, warning or error.
 */
namespace Lunar.Input
{
    public struct LogMessage
    {
        public string text;
        public LogMessageType type;
    }

    public enum LogMessageType
    {
        Info,
        Warning,
        Error
    }
}
