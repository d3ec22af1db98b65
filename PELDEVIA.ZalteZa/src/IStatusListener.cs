namespace PELDEVIA.ZalteZa
{
    public interface IStatusListener
    {
        /// <summary>
        /// Status arrives as an int; EConnectionStatus holds the matching values.
        /// </summary>
        void onStatusChange(int status);
    }
}
