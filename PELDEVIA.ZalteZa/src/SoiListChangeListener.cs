using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Model;
using Model.ClientModels;

namespace PELDEVIA.ZalteZa
{
    /// <summary>
    /// Turns the SOI list of one option instance into SoiDataModel items and passes them to the
    /// provider: the first list as a whole, later changes one by one.
    /// </summary>
    public class SoiListChangeListener : IOnChangeSoiListener, IOnChangeSoiListListener
    {
        private ZalteZa Provider { get; set; }
        private int OptionInstanceID { get; set; }

        public SoiListChangeListener(ZalteZa provider, int optionInstanceID)
        {
            Provider = provider;
            OptionInstanceID = optionInstanceID;
        }

        public int getOptionInstanceID()
        {
            return OptionInstanceID;
        }

        public void OnSoiFirstAdded(IEnumerable<SoiListValue> soi)
        {
            try
            {
                Provider.UpdateSoiList(soi.Select(s => GetSoiDataModel(ToSoiData(s))).ToList());
            }
            catch (Exception ex)
            {
                ZalteZa.Logger.LogError(ex.Message, ex);
            }
        }

        /// <summary>
        /// SNAPSHOT and RECOVER have no item change in Model and are not passed on.
        /// </summary>
        public void OnSoiChange(SoiData soi, LSAction action)
        {
            try
            {
                var eAction = OptionInstancesChangeListener.GetEAction(action);
                if (eAction == null || eAction == EAction.Snapshot)
                    return;
                Provider.UpdateSoiListItem(GetSoiDataModel(soi), eAction.Value);
            }
            catch (Exception ex)
            {
                ZalteZa.Logger.LogError(ex.Message, ex);
            }
        }

        public void OnSoiChange(SoiListValue soi, LSAction action)
        {
            OnSoiChange(ToSoiData(soi), action);
        }

        public void OnSoiSpecificChange(SoiData sd)
        {
            OnSoiChange(sd, LSAction.UPDATE);
        }

        private static SoiData ToSoiData(SoiListValue soi)
        {
            return new SoiData { OptionInstanceID = soi.OptionInstanceID, SoiID = soi.ID, SoiValue = soi.Value };
        }

        /// <summary>
        /// The SOI id is an integer text and the value invariant-culture text; a missing value is 0.
        /// </summary>
        public static SoiDataModel GetSoiDataModel(SoiData soi)
        {
            return new SoiDataModel
            {
                OptionInstanceID = soi.OptionInstanceID,
                SoiID = Int32.Parse(soi.SoiID),
                SoiValue = soi.SoiValue == null ? 0 : Double.Parse(soi.SoiValue, CultureInfo.InvariantCulture),
                CallAskPrice = soi.CallAskPrice,
                CallBidPrice = soi.CallBidPrice,
                PutAskPrice = soi.PutAskPrice,
                PutBidPrice = soi.PutBidPrice
            };
        }
    }
}
