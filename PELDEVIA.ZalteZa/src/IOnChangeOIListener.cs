/*
 * Callback for strike changes on an option instance, which also reports the instance ID it serves.
 */
namespace PELDEVIA.ZalteZa
{
    public interface IOnChangeOIListener
    {
        void OnOptionInstanceChange(OptionInstance oi, Strike changedStrike, LSAction action);
        int getOptionInstanceID();
    }
}
