/*
 * Declares the usage-tracking calls: account details and a custom property, starting and stopping,
 * and one method per user event, each taking a label string. The program holds two trackers
 * (Tracker and TBTracker) of this type, and both are driven through these same calls.
 */
namespace SyriNex.BusinessLogic.Services
{
    /// <summary>
    /// Usage tracking; the program holds two trackers (Tracker and TBTracker) of this type.
    /// </summary>
    public interface ITrackingService
    {
        void UpdateAccountDetails(string account, string details);
        void SetCustomPropertyToTrack(string operatorName);
        void StartTracking();
        void StopTracking();
        void TrackSuccessfulLogin(string label);
        void TrackUnsuccessfulLogin(string label);
        void TrackLoginWindowClick(string label);
        void TrackTradeBoxClick(string label);
        void TrackTradeBoxDoubleClick(string label);
        void TrackTradeBoxDragnDrop(string label);
        void TrackTradeBoxDropDown(string label);
        void TrackGraphClick(string label);
        void TrackGraphDropDownUse(string label);
        void TrackGraphIndicatorAdd(string label);
        void TrackGraphIndicatorRemove(string label);
        void TrackTradeActionSuccessfullSell(string label);
        void TrackTradeActionUnsuccessfullSell(string label);
        /// <summary>
        /// Unlike the other event methods, this one lacks the Track prefix; callers use the name as
        /// it stands.
        /// </summary>
        void SignalsBoxDoubleClick(string label);
    }
}
