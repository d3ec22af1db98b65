using System;

namespace PELDEVIA.ZalteZa
{
    /// <summary>
    /// Passes the SOI data set rows of one option instance to the provider as SoiDataModel items.
    /// </summary>
    public class SoiDSChangeListener : IOnChangeSoiDSListener
    {
        private ZalteZa Provider { get; set; }
        private int OptionInstanceID { get; set; }

        public SoiDSChangeListener(ZalteZa provider, int optionInstanceID)
        {
            Provider = provider;
            OptionInstanceID = optionInstanceID;
        }

        public int getOptionInstanceID()
        {
            return OptionInstanceID;
        }

        public void OnSoiDSChange(SoiData sd)
        {
            try
            {
                Provider.UpdateSoiDSItem(SoiListChangeListener.GetSoiDataModel(sd));
            }
            catch (Exception ex)
            {
                ZalteZa.Logger.LogError(ex.Message, ex);
            }
        }
    }
}
