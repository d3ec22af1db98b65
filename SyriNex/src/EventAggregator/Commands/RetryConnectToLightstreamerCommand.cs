namespace EventAggregator.Commands
{
    /// <summary>
    /// Asks for the streaming connection to the provider to be opened again.
    /// </summary>
    public class RetryConnectToLightstreamerCommand
    {
    }
}
