namespace EventAggregator.Events
{
    /// <summary>
    /// The streaming connection to the provider is lost.
    /// </summary>
    public class ConnectionLostEvent
    {
    }

    /// <summary>
    /// The streaming connection to the provider is up again.
    /// </summary>
    public class ConnectionEstablishedEvent
    {
    }
}
