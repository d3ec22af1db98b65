namespace SyriNex.BusinessLogic.Services
{
    /// <summary>
    /// The program's sounds.
    /// </summary>
    public interface IMediaService
    {
        void PlaySellSuccessSound();
    }
}
