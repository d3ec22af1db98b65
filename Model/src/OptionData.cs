/*
 * One option instance's id, category, name, current value and latest move direction;
 * OptionsContainer holds these in an int-keyed dictionary.
 */
namespace Model
{
    public class OptionData
    {
        public int OptionInstanceID { get; set; }

        public EOptionCategory OptionCategory { get; set; }

        public string OptionName { get; set; }

        public decimal CurrentValue { get; set; }

        public EStrikeTrend LatestDirection { get; set; }
    }
}
