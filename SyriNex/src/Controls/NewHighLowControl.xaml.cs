using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Model;
using Model.ClientModels;

namespace SyriNex.Controls
{
    /// <summary>
    /// Raised when the user asks to buy: the sub-option, the side, the amount and the lots.
    /// </summary>
    public delegate void NewHighLowBuyHandler(object sender, int soiId, EInvestType investType, double amount, int lotAmount);

    /// <summary>
    /// The invest control of the ladder (New High/Low) trade boxes: the box's sub-options, each a
    /// strike with a call and a put price, the number of lots and the buy button. One side of one
    /// sub-option is chosen at a time; the amount bought is its price times the lots and must lie
    /// within the session's smallest and largest amount. The buy button and the totals (premium and
    /// payout) follow the project's NHL converters. The compact mode leaves out the ratios and the
    /// totals.
    /// </summary>
    public partial class NewHighLowControl : UserControl, IOptionInvestControl
    {
        private TradeBoxBasic tradeBox;
        private SoiModel selectedSoi;
        private int minAmount;
        private int maxAmount;

        private static readonly DependencyPropertyKey IsBuyingKey = DependencyProperty.RegisterReadOnly(
            "IsBuying", typeof(bool), typeof(NewHighLowControl), new PropertyMetadata(false));

        public NewHighLowControl()
        {
            InitializeComponent();
            LotsBox.Text = "1";
        }

        public event NewHighLowBuyHandler OnBuyClicked;

        public event OptionSelectedHandler OnOptionSelected;

        /// <summary>
        /// Raised when the user picks a sub-option.
        /// </summary>
        public event EventHandler RowSelected;

        /// <summary>
        /// True while the buy the control asked for waits for its outcome.
        /// </summary>
        public bool IsBuying
        {
            get { return (bool)GetValue(IsBuyingKey.DependencyProperty); }
            private set { SetValue(IsBuyingKey, value); }
        }

        /// <summary>
        /// The box's sub-options come from the data service, which follows them while the box is
        /// shown.
        /// </summary>
        public TradeBoxBasic TradeBox
        {
            set
            {
                Select(null, false);
                tradeBox = value;
                SoiList.ItemsSource = value == null ? null : AppController.Services.Data.GetSoiRepository(this, value).Items;
            }
        }

        public void ClearData()
        {
            IsBuying = false;
            Select(null, false);
            MessageText.Text = string.Empty;
        }

        public void SetInvestmentValues(int minInvestmentValue, int maxInvestmentValue, int investInterval)
        {
            minAmount = minInvestmentValue;
            maxAmount = maxInvestmentValue;
        }

        public void FinishInvest(bool isSuccess, string message)
        {
            IsBuying = false;
            ShowMessage(message, isSuccess);
        }

        public void ShowCompactMode()
        {
            ShowDetails(false);
        }

        public void ShowDetailedMode()
        {
            ShowDetails(true);
        }

        private void ShowDetails(bool visible)
        {
            CallRatioColumn.Width = visible ? double.NaN : 0;
            PutRatioColumn.Width = visible ? double.NaN : 0;
            DetailsBox.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
        }

        private void CallButton_OnClick(object sender, RoutedEventArgs e)
        {
            Select((SoiModel)((FrameworkElement)sender).DataContext, true);
        }

        private void PutButton_OnClick(object sender, RoutedEventArgs e)
        {
            Select((SoiModel)((FrameworkElement)sender).DataContext, false);
        }

        /// <summary>
        /// Makes the side of the sub-option the only one chosen (null chooses none) and hands its
        /// strike to the chart.
        /// </summary>
        private void Select(SoiModel soi, bool isCall)
        {
            if (selectedSoi != null && selectedSoi != soi)
            {
                selectedSoi.HighSelected = false;
                selectedSoi.LowSelected = false;
            }

            selectedSoi = soi;
            if (soi != null)
            {
                soi.HighSelected = isCall;
                soi.LowSelected = !isCall;
                SoiList.SelectedItem = soi;
                MessageText.Text = string.Empty;

                var handler = OnOptionSelected;
                if (handler != null)
                {
                    handler(this, soi.Strike, isCall);
                }
            }
        }

        private void SoiList_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var handler = RowSelected;
            if (SoiList.SelectedItem != null && handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void BuyButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (tradeBox == null || IsBuying)
            {
                return;
            }

            if (!IsSideChosen())
            {
                ShowMessage(Utils.Localization.GetUIString("PleaseChooseCallOrPut"), false);
                return;
            }

            int lots;
            if (!TryGetLots(out lots))
            {
                ShowMessage(Utils.Localization.GetUIString("PleaseChooseAmount"), false);
                return;
            }

            var amount = selectedSoi.SelectedPrice * lots;
            if (amount < minAmount || amount > maxAmount)
            {
                ShowMessage(Utils.Localization.GetUIString("InvestmentOutOfRange"), false);
                return;
            }

            IsBuying = true;
            MessageText.Text = string.Empty;
            var handler = OnBuyClicked;
            if (handler != null)
            {
                handler(this, selectedSoi.SoiId, selectedSoi.HighSelected ? EInvestType.Up : EInvestType.Down, amount, lots);
            }
        }

        private bool IsSideChosen()
        {
            return selectedSoi != null && (selectedSoi.HighSelected || selectedSoi.LowSelected);
        }

        private bool TryGetLots(out int lots)
        {
            return int.TryParse(LotsBox.Text, NumberStyles.Integer, CultureInfo.CurrentCulture, out lots) && lots > 0;
        }

        private void ShowMessage(string message, bool isSuccess)
        {
            MessageText.Foreground = isSuccess ? Brushes.Green : Brushes.Red;
            MessageText.Text = message;
        }
    }
}
