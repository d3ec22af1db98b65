/*
 * Supplies a shared default logger or a new named logger.
 */
namespace CA.Framework.Logging
{
    public interface ILoggerProvider
    {
        ILogger DefaultLogger { get; }

        ILogger GetLogger(string name);
    }
}
