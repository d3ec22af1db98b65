/*
 * Callback for SoiData changes, which also reports the option instance ID it serves.
 */
namespace PELDEVIA.ZalteZa
{
    public interface IOnChangeSoiDSListener
    {
        void OnSoiDSChange(SoiData sd);
        int getOptionInstanceID();
    }
}
