namespace SyriNex.BusinessLogic.Services.Implementations
{
    using System;
    using System.Media;
    using System.Windows;

    /// <summary>
    /// Plays the program's sounds, which are resources of the program.
    /// </summary>
    public sealed class MediaService : IMediaService
    {
        private static readonly Uri SellSuccessSoundUri = new Uri("pack://application:,,,/SyriNex;component/Resources/Sounds/SellSuccess.wav");

        /// <summary>
        /// Plays without waiting; a failure is logged and stays silent.
        /// </summary>
        public void PlaySellSuccessSound()
        {
            try
            {
                var resource = Application.GetResourceStream(SellSuccessSoundUri);
                new SoundPlayer(resource.Stream).Play();
            }
            catch (Exception e)
            {
                Log.DefaultLogger.LogError("Failed to play the sell sound", e);
            }
        }
    }
}
