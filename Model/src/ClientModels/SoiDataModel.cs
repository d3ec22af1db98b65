/*
 * Flat carrier of one SoiID's value with call and put ask and bid prices, tied to an
 * OptionInstanceID; it raises no change notifications.
 */
namespace Model.ClientModels
{
    public class SoiDataModel
    {
        public int OptionInstanceID { get; set; }
        public int SoiID { get; set; }
        public double SoiValue { get; set; }
        public double CallAskPrice { get; set; }
        public double CallBidPrice { get; set; }
        public double PutAskPrice { get; set; }
        public double PutBidPrice { get; set; }
    }
}
