/*
 * Plain record of one Soi entry for an option instance, with call and put bid and ask prices.
 */
namespace PELDEVIA.ZalteZa
{
    public class SoiData
    {
        public int OptionInstanceID;
        public string SoiID;
        public string SoiValue;
        public double CallAskPrice;
        public double CallBidPrice;
        public double PutAskPrice;
        public double PutBidPrice;
    }
}
