using System;

namespace PELDEVIA.ZalteZa
{
    /// <summary>
    /// Passes the status changes of the Lightstreamer connection on to the provider.
    /// </summary>
    public class ConnectionStatusListener : IStatusListener
    {
        private ZalteZa Provider { get; set; }

        public ConnectionStatusListener(ZalteZa provider)
        {
            Provider = provider;
        }

        public void onStatusChange(int status)
        {
            try
            {
                Provider.UpdateConnectionStatus((EConnectionStatus)status);
            }
            catch (Exception ex)
            {
                ZalteZa.Logger.LogError(ex.Message, ex);
            }
        }
    }
}
