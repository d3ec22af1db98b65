/*
 * Shows a draggable popup for selling one trade action and keeps its payout, investment and profit
 * amounts in step with the trade. The sell button sends an asynchronous sell for the trade's id at
 * its current sell price. The result switches the window to a success or an error panel and sets
 * the trade's sell flags. Five seconds later the success and failure flags are cleared, unless
 * another sell has started by then.
 */
using System.Globalization;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using General.Common;
using SyriNex.BusinessLogic.Services;
using Model;

namespace SyriNex
{
    /// <summary>
    /// Interaction logic for SellPopupWindow.xaml
    /// </summary>
    public partial class SellPopupWindow : Window
    {
        #region Properties

        public ICommand SellCommand { get; set; }
        public TradeActionBasic TradeActionBasic;

        #endregion

        #region Constructor

        public SellPopupWindow(TradeActionBasic tradeActionBasic)
        {
            // DataContext is set before InitializeComponent so that bindings in the markup resolve
            // against this window as they are created.
            DataContext = this;
            TradeActionBasic = tradeActionBasic;

            InitializeComponent();

            tradeActionBasic.PropertyChanged += tradeActionBasic_PropertyChanged;
            // The amounts show from the start, not only once the trade changes.
            tradeActionBasic_PropertyChanged(tradeActionBasic, null);
        }

        #endregion

        #region Events

        /// <summary>
        /// Any property change refreshes all three amounts on the window's thread, as the trade's
        /// updates arrive on the feed's thread, formatted with the invariant culture so the decimal
        /// separator ignores the user's locale.
        /// </summary>
        private void tradeActionBasic_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            CommonServices.BeginSafeInvoke(this.Dispatcher, () =>
            {
                sellPayoutAmount.Text = TradeActionBasic.SellPayout.ToString(CultureInfo.InvariantCulture);
                investmentAmount.Text = TradeActionBasic.Amount.ToString(CultureInfo.InvariantCulture);
                pandLAmount.Text = TradeActionBasic.IncomeAmount.ToString(CultureInfo.InvariantCulture);
            });
        }

        #endregion

        #region Methods

        private void UIElement_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #endregion

        #region Buttons Actions

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            // Marking the sell as in progress before the request lets the delayed reset below tell
            // whether a newer sell is running.
            TradeActionBasic.SellInProgress = true;
            TradeActionBasic.IsSellFailed = false;

            // The id and price are captured at click time, so the request uses the price the user
            // saw even if the trade updates while it runs.
            var tradeActionId = TradeActionBasic.TradeActionID;
            double price = TradeActionBasic.SellPrice;

            SellButton.Visibility = Visibility.Collapsed;
            loadingImage.Visibility = Visibility.Visible;

            // A sell counts as successful only when the task didn't fault and returned true.
            // Checking IsFaulted first avoids reading Result on a faulted task, which would throw,
            // so a fault and a false result both end in the error branch.
            AppController.Services.Trading.SellAsync(tradeActionId, price).DispatcherContinueWith(t =>
            {
                if (t.IsFaulted == false && t.Result == true)
                {
                    AppController.Services.Tracker.TrackTradeActionSuccessfullSell(tradeActionId.ToString());
                    
                    TradeActionBasic.IsSellSuccess = true;
                    TradeActionBasic.CanSell = false;

                    SuccessMessage.Visibility = Visibility.Visible;
                    contentGrid.Visibility = Visibility.Collapsed;
                    loadingImage.Visibility = Visibility.Collapsed;

                    AppController.Services.Media.PlaySellSuccessSound();
                }
                else
                {
                    AppController.Services.Tracker.TrackTradeActionUnsuccessfullSell(tradeActionId.ToString());

                    TradeActionBasic.IsSellFailed = true;

                    contentGrid.Visibility = Visibility.Collapsed;
                    ErrorMessage.Visibility = Visibility.Visible;
                }

                // Cleared in both branches, so the delayed reset that follows treats this sell as
                // finished.
                TradeActionBasic.SellInProgress = false;

                // timer to close the progress icon if the user doesn't click before it collapses himself
                Task.Factory.StartNew(() =>
                {
                    System.Threading.Thread.Sleep(5 * 1000);
                    CommonServices.BeginSafeInvoke(sellWindow.Dispatcher, () =>
                                                                   {
                                                                       // If the user started another sell within the five
                                                                       // seconds, SellInProgress is true again, and that
                                                                       // sell's flags are left untouched.
                                                                       if (!TradeActionBasic.SellInProgress)
                                                                       {
                                                                           TradeActionBasic.IsSellFailed = false;
                                                                           TradeActionBasic.IsSellSuccess = false;
                                                                       }
                                                                   });
                });
            });
        }
        #endregion
    }
}
