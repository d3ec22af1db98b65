using System;
using Model;
using SyriNex;

namespace PELDEVIA.ZalteZa
{
    /// <summary>
    /// Turns the strikes of one option instance into Model.Strike and passes them to the provider
    /// with the matching EAction; the end of the snapshot goes on as Snapshot with no strike.
    /// </summary>
    public class OptionInstancesChangeListener : IOnChangeOIListener
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private ZalteZa Provider { get; set; }
        private int OptionInstanceID { get; set; }

        public OptionInstancesChangeListener(ZalteZa provider, int optionInstanceID)
        {
            Provider = provider;
            OptionInstanceID = optionInstanceID;
        }

        public int getOptionInstanceID()
        {
            return OptionInstanceID;
        }

        /// <summary>
        /// RECOVER, and an update whose strike failed to parse, carry no strike and are not passed
        /// on.
        /// </summary>
        public void OnOptionInstanceChange(OptionInstance oi, Strike changedStrike, LSAction action)
        {
            try
            {
                var eAction = GetEAction(action);
                if (eAction == EAction.Snapshot)
                {
                    Provider.UpdateOptionInstance(OptionInstanceID, null, EAction.Snapshot);
                    return;
                }
                if (eAction == null || changedStrike == null)
                    return;

                // The feed time is milliseconds since 1970 (UTC); Model.Strike holds DateTime ticks,
                // kept in server time or turned to local time as the trade box times are.
                var time = UnixEpoch.AddMilliseconds(changedStrike.TimeStamp);
                var strike = new Model.Strike
                {
                    Value = changedStrike.StrikeValue,
                    TimePoint = (ApplicationContext.Current.Settings.CurrentTimeMode == CurrentTimeMode.ServerTime ? time : TimeZone.CurrentTimeZone.ToLocalTime(time)).Ticks
                };
                Provider.UpdateOptionInstance(OptionInstanceID, strike, eAction.Value);
            }
            catch (Exception ex)
            {
                ZalteZa.Logger.LogError(ex.Message, ex);
            }
        }

        /// <summary>
        /// The Model action of a feed action; RECOVER has none.
        /// </summary>
        public static EAction? GetEAction(LSAction action)
        {
            switch (action)
            {
                case LSAction.ADD:
                    return EAction.Add;
                case LSAction.UPDATE:
                    return EAction.Update;
                case LSAction.DELETE:
                    return EAction.Delete;
                case LSAction.SNAPSHOT:
                    return EAction.Snapshot;
                default:
                    return null;
            }
        }
    }
}
