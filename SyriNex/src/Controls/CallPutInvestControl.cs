using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Model;
using SyriNex.Converters;
using WPFLocalizeExtension.Engine;

namespace SyriNex.Controls
{
    /// <summary>
    /// Raised when the user asks to buy the trade box: the amount and the side.
    /// </summary>
    public delegate void InvestPressedHandler(object sender, double amount, EInvestType investType);

    /// <summary>
    /// The invest control of the trade boxes bought as a call or a put for an amount
    /// (HighLowControl, SpreadControl): the amount, which the user steps or types within the
    /// session's smallest and largest amount and on its steps, a call and a put button, and the
    /// invest button. HLBuyAllowedConverter enables Invest; after a buy is asked for, it waits for
    /// FinishInvest.
    /// </summary>
    public abstract class CallPutInvestControl : UserControl, IOptionInvestControl
    {
        private readonly TextBlock amountLabel = new TextBlock();
        private readonly TextBox amountBox = new TextBox { TextAlignment = TextAlignment.Right, VerticalContentAlignment = VerticalAlignment.Center };
        private readonly ToggleButton callButton = new ToggleButton { Margin = new Thickness(0, 4, 2, 0) };
        private readonly ToggleButton putButton = new ToggleButton { Margin = new Thickness(2, 4, 0, 0) };
        private readonly Button investButton = new Button { Margin = new Thickness(0, 4, 0, 0) };
        // Holds the invest button, and disables it while a buy waits for its outcome.
        private readonly Border investBox = new Border();
        private readonly TextBlock messageText = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 4, 0, 0) };

        private TradeBoxBasic tradeBox;
        private EInvestType? investType;
        private int minAmount;
        private int maxAmount;
        private int amountStep = 1;
        private double amount;
        private bool isInvesting;

        protected CallPutInvestControl()
        {
            var lessButton = new RepeatButton { Content = "-", Width = 22 };
            var moreButton = new RepeatButton { Content = "+", Width = 22 };
            lessButton.Click += (sender, args) => SetAmount(amount - amountStep);
            moreButton.Click += (sender, args) => SetAmount(amount + amountStep);
            amountBox.LostFocus += (sender, args) => ReadAmount();
            amountBox.KeyDown += (sender, args) =>
            {
                if (args.Key == Key.Enter)
                {
                    ReadAmount();
                }
            };

            var amountRow = new DockPanel();
            DockPanel.SetDock(lessButton, Dock.Left);
            DockPanel.SetDock(moreButton, Dock.Right);
            amountRow.Children.Add(lessButton);
            amountRow.Children.Add(moreButton);
            amountRow.Children.Add(amountBox);

            var sides = new UniformGrid { Rows = 1 };
            sides.Children.Add(callButton);
            sides.Children.Add(putButton);
            callButton.Click += (sender, args) => SelectSide(EInvestType.Up);
            putButton.Click += (sender, args) => SelectSide(EInvestType.Down);
            investButton.Click += (sender, args) => Invest();
            investBox.Child = investButton;

            // The graph's trade box (its model is the DataContext the graph hands down) must be
            // open and the amount positive; then the feed's connection and the graph's loaded box
            // allow the buy, which a demo session does not wait for.
            var buyAllowed = new MultiBinding
            {
                Converter = new HLBuyAllowedConverter(),
                ConverterParameter = ApplicationContext.Current.Session.IsDemo.ToString()
            };
            buyAllowed.Bindings.Add(new Binding("TradeBox.OptionStatus"));
            buyAllowed.Bindings.Add(new Binding("Text") { Source = amountBox });
            buyAllowed.Bindings.Add(new Binding("IsConnected") { Source = AppController.AppModel });
            buyAllowed.Bindings.Add(new Binding("IsOptionInstanceLoaded") { RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(GraphControl), 1) });
            investButton.SetBinding(IsEnabledProperty, buyAllowed);

            var panel = new StackPanel();
            panel.Children.Add(amountLabel);
            panel.Children.Add(amountRow);
            panel.Children.Add(sides);
            panel.Children.Add(investBox);
            panel.Children.Add(messageText);
            Content = panel;

            Translate();
            PropertyChangedEventManager.AddHandler(LocalizeDictionary.Instance, (sender, args) => Translate(), "Culture");
            SetAmount(0);
        }

        public event InvestPressedHandler OnButtonInvestPressed;

        public event OptionSelectedHandler OnOptionSelected;

        public TradeBoxBasic TradeBox
        {
            set
            {
                tradeBox = value;
            }
        }

        public void ClearData()
        {
            isInvesting = false;
            investType = null;
            callButton.IsChecked = false;
            putButton.IsChecked = false;
            messageText.Text = string.Empty;
            investBox.IsEnabled = true;
        }

        public void SetInvestmentValues(int minInvestmentValue, int maxInvestmentValue, int investInterval)
        {
            minAmount = minInvestmentValue;
            maxAmount = Math.Max(minInvestmentValue, maxInvestmentValue);
            amountStep = Math.Max(1, investInterval);
            SetAmount(amount);
        }

        public void FinishInvest(bool isSuccess, string message)
        {
            isInvesting = false;
            investBox.IsEnabled = true;
            ShowMessage(message, isSuccess);
        }

        /// <summary>
        /// The strike a side of the trade box is bought at, as the box gives it.
        /// </summary>
        protected abstract string GetStrike(TradeBoxBasic box, bool isCall);

        private void Translate()
        {
            amountLabel.Text = Utils.Localization.GetUIString("Amount");
            callButton.Content = Utils.Localization.GetUIString("Call");
            putButton.Content = Utils.Localization.GetUIString("Put");
            investButton.Content = Utils.Localization.GetUIString("Invest");
        }

        private void SelectSide(EInvestType side)
        {
            investType = side;
            callButton.IsChecked = side == EInvestType.Up;
            putButton.IsChecked = side == EInvestType.Down;
            messageText.Text = string.Empty;

            double strike;
            var handler = OnOptionSelected;
            if (tradeBox != null && handler != null
                && double.TryParse(GetStrike(tradeBox, side == EInvestType.Up), NumberStyles.Any, CultureInfo.InvariantCulture, out strike))
            {
                handler(this, strike, side == EInvestType.Up);
            }
        }

        private void Invest()
        {
            if (tradeBox == null || isInvesting)
            {
                return;
            }

            if (investType == null)
            {
                ShowMessage(Utils.Localization.GetUIString("PleaseChooseCallOrPut"), false);
                return;
            }

            if (amount <= 0)
            {
                ShowMessage(Utils.Localization.GetUIString("PleaseChooseAmount"), false);
                return;
            }

            isInvesting = true;
            investBox.IsEnabled = false;
            messageText.Text = string.Empty;
            var handler = OnButtonInvestPressed;
            if (handler != null)
            {
                handler(this, amount, investType.Value);
            }
        }

        private void ReadAmount()
        {
            double typed;
            SetAmount(double.TryParse(amountBox.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out typed) ? typed : amount);
        }

        /// <summary>
        /// Takes the amount on the session's steps (from its smallest amount) nearest to the value,
        /// kept within the smallest and the largest amount; e.g. 5 to 5000 in steps of 5 make 12 a
        /// 10 and 7000 a 5000.
        /// </summary>
        private void SetAmount(double value)
        {
            var onStep = minAmount + Math.Round((value - minAmount) / amountStep) * amountStep;
            amount = Math.Max(minAmount, Math.Min(maxAmount, onStep));
            amountBox.Text = amount.ToString("N0", CultureInfo.CurrentCulture);
        }

        private void ShowMessage(string message, bool isSuccess)
        {
            messageText.Foreground = isSuccess ? Brushes.Green : Brushes.Red;
            messageText.Text = message;
        }
    }
}
