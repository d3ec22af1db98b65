/*
 * Plain record pairing an ID and a value with an option instance.
 */
namespace PELDEVIA.ZalteZa
{public class SoiListValue
    {
        public int OptionInstanceID;
        public string ID;
        public string Value;
    }
}
