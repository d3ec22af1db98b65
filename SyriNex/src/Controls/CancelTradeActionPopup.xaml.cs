using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using CA.Framework;
using Model;
using Model.Requests;
using SyriNex.BusinessLogic;
using SyriNex.BusinessLogic.Services;

namespace SyriNex.Controls
{
    /// <summary>
    /// Shown over a graph after a buy that may still be cancelled: the fee and the time left to
    /// cancel, counting down. Cancelling asks the current connector to cancel the trade action for
    /// the fee shown; the popup closes when the time has run out or the user closes it.
    /// </summary>
    public partial class CancelTradeActionPopup : UserControl
    {
        private const string TimeMask = "yyyy-MM-ddTHH:mm:ssZ";

        private readonly decimal cancellationFee;
        private readonly int tradeActionID;
        private readonly DateTime? cancellableUntil;
        private readonly DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };

        public CancelTradeActionPopup(decimal cancellationFee, int tradeActionID, string cancellableUntil)
        {
            InitializeComponent();

            this.cancellationFee = cancellationFee;
            this.tradeActionID = tradeActionID;

            // The back end gives the time in UTC ("2026-12-14T09:30:00Z"); it is compared with the
            // program's clock, which shows local time where the settings ask for it.
            DateTime until;
            if (DateTime.TryParse(cancellableUntil, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out until))
            {
                this.cancellableUntil = ApplicationContext.Current.Settings.CurrentTimeMode == CurrentTimeMode.ServerTime ? until : until.ToLocalTime();
            }

            FeeText.Text = string.Format("{0} {1} {2} {3}",
                Utils.Localization.GetUIString("CancelTradeAction_FeeAppliesPrefix"),
                ApplicationContext.Current.Session.UserDetails.CurrencySymbol,
                cancellationFee.ToString("N2", CultureInfo.CurrentCulture),
                Utils.Localization.GetUIString("CancelTradeAction_FeeAppliesSuffix"));

            timer.Tick += (sender, args) => ShowTimeLeft();
            ShowTimeLeft();
            timer.Start();
        }

        private void ShowTimeLeft()
        {
            if (cancellableUntil == null)
            {
                return;
            }

            var left = cancellableUntil.Value - AppController.GetCurrentTimeWithOffset();
            if (left <= TimeSpan.Zero)
            {
                Close();
                return;
            }

            TimeLeftText.Text = left.ToString(@"mm\:ss", CultureInfo.InvariantCulture);
        }

        private void CancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            CancelButton.IsEnabled = false;
            var request = new CancelTradeActionRequest
            {
                tradeActionID = tradeActionID,
                cancellationFee = cancellationFee,
                clientDateTime = DateTime.UtcNow.ToString(TimeMask, CultureInfo.InvariantCulture),
                sessionID = ApplicationContext.Current.Session.UserIdentification.SessionID
            };

            Task.Factory.StartNew(() => IoC.Resolve<IServicesConnector>().CancelTradeAction(request)).DispatcherContinueWith(t =>
            {
                timer.Stop();
                var isCancelled = !t.IsFaulted && t.Result.ErrorCode == (int)ECancelTradeActionError.NoError;
                if (t.IsFaulted)
                {
                    Log.DefaultLogger.LogError("Failed to cancel trade action " + tradeActionID, t.Exception);
                }

                CancelButton.Visibility = Visibility.Collapsed;
                TimeLeftText.Text = Utils.Localization.GetUIString(isCancelled ? "CancelTradeAction_TACanceled" : "SmthWrong");
            });
        }

        private void CloseButton_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Close()
        {
            timer.Stop();
            var parent = Parent as Panel;
            if (parent != null)
            {
                parent.Children.Remove(this);
            }
        }
    }
}
