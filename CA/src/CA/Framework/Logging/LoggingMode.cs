/*
 * Selects which loggers CompositeLogger creates; None creates no loggers.
 */
namespace CA.Framework.Logging
{
    public enum LoggingMode
    {
        None,
        Local,
        Remote,
        LocalAndRemote
    }
}
