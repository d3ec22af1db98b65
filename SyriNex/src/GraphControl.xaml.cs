/*
 * Hosts one trading chart: the user picks an option type, asset and duration, and the chosen trade
 * box drives candle loading, option decorations, the invest control and trade action markers.
 * Setting Model.TradeBox raises ModelPropertyChanged, which runs BeginLoadOptionInstance; that
 * clears the chart, swaps the decorator and invest control, refills the combo boxes and selects a
 * candle width, and the width's SelectionChanged handler binds a candle repository. The
 * repository's initialized event then draws candles, markers, start/stop/expiry lines and
 * indicators between Freeze and Melt. UpdateComboBoxesAction detaches the combo handlers around
 * programmatic changes, and several repository handlers hop to the dispatcher before touching
 * controls.
 */
#pragma warning disable 1591

namespace SyriNex
{
	using ModulusFE;
	using ModulusFE.Indicators;
	using ModulusFE.LineStudies;
	using Model;
	using SyriNex.BusinessLogic;
	using SyriNex.BusinessLogic.DataFlow.Repository;
	using SyriNex.BusinessLogic.Services;
	using SyriNex.Controls;
	using SyriNex.Controls.GraphHelpers;
    using SyriNex.Models;
	using SyriNex.Utils;
	using Localization = SyriNex.Utils.Localization;
    using WPFLocalizeExtension.Engine;
    using WPFLocalizeExtension.Providers;
    using IndicatorParameters = ModulusFE.StockChartX_IndicatorsParameters.IndicatorParameters;

	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Text;
	using System.Threading;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Windows.Documents;
	using System.Windows.Ink;
	using System.Windows.Input;
	using System.Windows.Media;
	using System.Windows.Media.Effects;
	using System.Windows.Shapes;
    using System.Linq;
    using System.Globalization;

    /// <summary>
    /// Interaction logic for GraphControl.xaml
    /// </summary>
    public partial class GraphControl : UserControl
    {
        #region Events Handlers

        /// <summary>
        /// Raised with the graph's location and a maximized flag; the host decides what to do with
        /// the pair. The maximize button passes the model's current flag, and an NHL row pick
        /// passes false.
        /// </summary>
        public delegate void MaximizeStateChange(EWindowViewMode viewMode, bool isMaximized);
        public event MaximizeStateChange OnMaximizeChange;

        /// <summary>
        /// Raised on mouse-up anywhere in the control so the host can treat this graph as the
        /// focused one.
        /// </summary>
        public event EventHandler OnFocusReceived;

        #endregion

        #region Fields 

        /// <summary>
        /// True only when the last candle width change came from the open drop-down;
        /// BeginLoadOptionInstance then keeps that width while the asset stays the same, and clears
        /// the flag after deriving a width from the duration.
        /// </summary>
        private bool candleWidthsIsUserSelected = false;
        
        // Expiration Timer
        private readonly System.Windows.Threading.DispatcherTimer expirationTimer
            = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Background);
        /// <summary>
        /// How many trailing candles SetGraphVisibleRange shows when no usable earlier scroll
        /// position is stored; set by InitCandlesProperties.
        /// </summary>
        private int NumberOfCandlesOnGraph;
        /// <summary>
        /// Repository currently feeding candles; BindCandlesToGraph unsubscribes and drops it
        /// before asking for one for the new box and width, so at most one repository is wired to
        /// this chart.
        /// </summary>
        private CandleRepository candlesRepository;
        private readonly TradeBoxRepository tradeBoxRepository;
        /// <summary>
        /// Box whose candles last finished loading. CandlesRepositoryOnInitialized compares its
        /// asset to decide whether user trend lines survive, and the trade box repository's
        /// initialized handler restores it when the graph has lost its box.
        /// </summary>
        private TradeBoxBasic previousTradeBox = null;
        /// <summary>
        /// Mirrors whether the four selection handlers are attached, so UpdateComboBoxesAction
        /// never attaches or detaches them twice.
        /// </summary>
        private bool comboBoxesBinded = false;
        /// <summary>
        /// Next indicator panel, 1 or 2, that AddIndicator reuses once the chart already has two
        /// indicator panels.
        /// </summary>
        private int ForNewIndicatorPanelIndex;

        //Data required for TradeBox selection
        private Dictionary<int, string> CandleWidths;
        private bool IsCandlesHistoryFetchEnabled;

        //Indicator Drawing Data
        private bool IsIndicatorInProgress;

        /// <summary>
        /// Shared trade action store; its add, update and remove events drive the markers and the
        /// payout shown on this graph.
        /// </summary>
        private readonly TradeActionRepository tradeActions;

        // converter to apply on graphics
        IGraphOptionDecorator optionDecorator;
        //Store the last scrollers index positions for refreshing the graph after layout change
        private int scrollerFirstPosition = 0;
        /// <summary>
        /// First and last visible records saved by ClearData before a reload, so
        /// SetGraphVisibleRange can keep the user's view; both start at 0, which selects the
        /// default range instead.
        /// </summary>
        private int scrollerLastPosition = 0;
        /// <summary>
        /// Asset of the last loaded box, compared in BeginLoadOptionInstance to decide whether a
        /// user-chosen candle width is kept.
        /// </summary>
        private string previouslyLoadedAsset;

        /// <summary>
        ///     Whether we have shown the graph name or not
        /// </summary>
        private bool graphLabelIsHidden = false;

        /// <summary>
        /// This dictionary stores the current trade actions + the lineStudies belonging to those trade actions.
        /// </summary>
        private Dictionary<int, IList<LineStudy>> TradeActionDataMarkers;

        #endregion

        #region Public Properties

        /// <summary>
        /// Get and set the model for this graph instance
        /// </summary>
        public GraphModel Model
        {
            // Returns whatever DataContext holds cast to GraphModel, so it is null until a model
            // is assigned.
            get { return (GraphModel)DataContext; }

            set
            {
                this.DataContext = value;
                // Subscribing here is what makes TradeBox, IsMountainMode and CandleWidth changes
                // on the model reach ModelPropertyChanged and reload or restyle the graph.
                value.PropertyChanged += ModelPropertyChanged;
            }
        }

        /// <summary>
        /// Current invest control; ReloadInvestControl replaces it when the option type needs
        /// another kind, and BuildInvestControl's view-mode handler reads this property at each
        /// event, so it always acts on the control now shown.
        /// </summary>
        public IOptionInvestControl OptionInvestControl { get; private set; }

        /// <summary>
        /// Tells us when the option instance is fully loaded into the graph
        /// </summary>
        public bool IsOptionInstanceLoaded
        {
            // Backed by a read-only dependency property: false while a box loads and true once its
            // candles are initialized. AddTradeAction, UpdateTradeAction, DeleteTradeAction and
            // the indicator combo box ignore their events while it is false.
            get { return (bool)GetValue(IsOptionInstanceLoadedKey.DependencyProperty); }
            private set { SetValue(IsOptionInstanceLoadedKey, value); }
        }

        // A dependency property, so that the invest control's buy rule follows it.
        private static readonly DependencyPropertyKey IsOptionInstanceLoadedKey = DependencyProperty.RegisterReadOnly(
            "IsOptionInstanceLoaded", typeof(bool), typeof(GraphControl), new PropertyMetadata(false));

        #endregion

        /// <summary>
        /// Series returned by AddOHLCSeries, created once in InitGraph; in this class index 3 is
        /// the series that carries the tick box and the up and down colours.
        /// </summary>
        private Series[] GraphOhlcSeries { get; set; }

        /// <summary>
        /// Vertical start line; DrawStartStopExpiry replaces it and the culture handler relabels
        /// it. The stop and expiry lines below follow the same pattern.
        /// </summary>
        private VerticalLine TrendLineStart { get; set; }

        private VerticalLine TrendLineStop { get; set; }

        private VerticalLine TrendLineExpiry { get; set; }

        private bool IsDrawingToolUsed { get; set; }

        // All the graph controls look to this collection for current indicator information
        private List<Indicator> CurrentIndicators;

        // This lock object will make our StockChartX updates thread safe
        private object GraphUpdateLock;

		/// <summary>
		/// Builds the invest control, indicator list and countdown timer and subscribes to the
		/// shared repositories; chart setup itself is deferred to the Loaded event through
		/// InitGraph.
		/// </summary>
		public GraphControl()
		{
			InitializeComponent();

			var currentLanguage = ApplicationContext.Current.Settings.Translations;
			try
			{
				// Points the control's resx lookups at the dictionary named after the current
				// translation setting; a failure is only logged and construction carries on.
				ResxLocalizationProvider.SetDefaultDictionary(this, string.Format("{0}StringResources", currentLanguage));
			}
			catch(Exception)
			{
				Log.DefaultLogger.LogError("Missing resources for translations: " + currentLanguage);
			}

			// The invest control exists before anything can load a box, because ClearData and
			// BeginLoadOptionInstance call it without a null check.
			BuildInvestControl();

			IsOptionInstanceLoaded = false;
			IsIndicatorInProgress = false;
			// Status and expiration texts stay unbound until BeginLoadOptionInstance gives them
			// the loaded box.
			txtStatus.DataContext = null;
			txtExpiration.DataContext = null;

			InitIndicators();

			// Until a box is loaded the null decorator absorbs option selections and strike
			// updates.
			Loaded += GraphControl_Loaded;
			optionDecorator = new NullOptionDecorator();

			LocalizeDictionary lz = LocalizeDictionary.Instance;
			// On a culture change the duration text, the three vertical line labels and the candle
			// width captions are rebuilt in the new language.
			lz.PropertyChanged += (sender, args) =>
			{
				if (args.PropertyName == "Culture")
				{
					if (!string.IsNullOrEmpty(DurationTextBlock.Text))
						DurationTextBlock.Text = new ExpirationTimeTranslatedConverter().Convert(this.Model.TradeBox, typeof(string), null, CultureInfo.CurrentCulture).ToString();

					if (TrendLineStart != null)
					{
						// ExtraArgs is the four-element array DrawStartStopExpiry passed in;
						// elements 2 and 3 hold the label texts, and only a line that has both is
						// relabelled. The stop and expiry blocks below repeat this.
						var data = TrendLineStart.LineStudy.ExtraArgs as object[];
						if (data != null && data[2] != null && !string.IsNullOrEmpty(data[2].ToString())
							&& data[3] != null && !string.IsNullOrEmpty(data[3].ToString()))
						{
							TrendLineStart.SetArgs(new object[] { false, true, Localization.GetUIString("START"), Localization.GetUIString("START") });
							TrendLineStart.Element.UpdateLayout();
						}
					}
					if (TrendLineStop != null)
					{
						var data = TrendLineStop.LineStudy.ExtraArgs as object[];
						if (data != null && data[2] != null && !string.IsNullOrEmpty(data[2].ToString())
							&& data[3] != null && !string.IsNullOrEmpty(data[3].ToString()))
						{
							TrendLineStop.SetArgs(new object[] { false, true, Localization.GetUIString("STOP"), Localization.GetUIString("STOP") });
							TrendLineStop.Element.UpdateLayout();
						}
					}
					if (TrendLineExpiry != null)
					{
						var data = TrendLineExpiry.LineStudy.ExtraArgs as object[];
						if (data != null && data[2] != null && !string.IsNullOrEmpty(data[2].ToString())
							&& data[3] != null && !string.IsNullOrEmpty(data[3].ToString()))
						{
							TrendLineExpiry.SetArgs(new object[] { false, true, Localization.GetUIString("EXPIRY"), Localization.GetUIString("EXPIRY") });
							TrendLineExpiry.Element.UpdateLayout();
						}
					}

					if (CandleWidths != null)
					{
						// The localized dictionary keeps the key order of CandleWidths, so
						// restoring the old SelectedIndex reselects the same width;
						// UpdateComboBoxesAction keeps the width handler from rebinding candles
						// while ItemsSource is swapped.
						Action refreshComboContent = delegate
						{
							var index = cboCandleWidths.SelectedIndex;
							cboCandleWidths.ItemsSource = GetLocalizedTimeFramesForCandleWidths(CandleWidths);
							cboCandleWidths.SelectedIndex = index;
						};

						UpdateComboBoxesAction(refreshComboContent);
					}
				}
			};

			// create timer for actual update
			expirationTimer.Interval = TimeSpan.FromMilliseconds(1000.0);
			// Ticks once a second at Background priority on the UI dispatcher, so
			// ExpirationTimerOnTick can write the text blocks directly.
			expirationTimer.Tick += ExpirationTimerOnTick;
			expirationTimer.Start();

			// The option type picker is shown only in multi-option mode; otherwise its column
			// collapses to zero width and the single allowed type is set by the repository
			// initialized handler.
			if (ApplicationContext.Current.Settings.MultiOptionModeEnabled)
			{
				OptionTypeBox.Visibility = Visibility.Visible;
			}
			else
			{
				optionTypeColumn.Width = new GridLength(0);
			}

			tradeActions = (TradeActionRepository)AppController.Services.Data.GetTradeActionRepository();
			// AddTradeAction and UpdateTradeAction dispatch to the UI thread themselves;
			// DeleteTradeAction does its work on the thread that raises the event.
			tradeActions.OnItemAdded += (source, item) => AddTradeAction(item);
			tradeActions.OnItemUpdated += (source, item) => UpdateTradeAction(item);
			tradeActions.OnItemRemoved += (source, item) => DeleteTradeAction(item);

			tradeBoxRepository = (TradeBoxRepository)AppController.Services.Data.GetTradeBoxRepository();
			// Runs when trade boxes are loaded: a graph with a box keeps it, a graph that lost its
			// box gets back the last loaded one, and an empty graph gets fresh pickers with
			// nothing selected.
			tradeBoxRepository.OnInitialized += delegate(Object source, bool success)
			{
				if (this.Model.TradeBox != null)
				{
					//trying to refresh combo content, object has been already set
					return;
				}

				if (this.Model.TradeBox == null && previousTradeBox != null) //May be used after reconnection is done
				{
					TradeBoxBasic tempBox = previousTradeBox;
					previousTradeBox = null;
					// Assigning the box raises ModelPropertyChanged, which loads it exactly as if
					// the user had picked it.
					this.Model.TradeBox = tempBox;
				}
				else
				{
	                Action refreshComboContent = delegate
	                    {
							if (ApplicationContext.Current.Settings.MultiOptionModeEnabled)
							{
								cboOptionType.ItemsSource = tradeBoxRepository.GetTypesGroupedView();
								cboOptionType.SelectedItem = null;
							}
							else
							{
								// In single mode the type list holds one entry, NewHighLow or
								// HighLow by the NHL setting, preselected so the user only chooses
								// an asset.
								var tradeBoxTypesCollection = ApplicationContext.Current.Settings.IsNhlModeEnabled
									? new List<ETradeBoxType> { ETradeBoxType.NewHighLow } : new List<ETradeBoxType> { ETradeBoxType.HighLow };
								cboOptionType.ItemsSource = tradeBoxTypesCollection;
								cboOptionType.SelectedItem = tradeBoxTypesCollection[0];
							}

							cboAssets.ItemsSource = tradeBoxRepository.GetAssetNamesGroupedView();
							cboAssets.SelectedItem = null;
		                };

					UpdateComboBoxesAction(refreshComboContent);
				}
			};
			// Marshalled to the dispatcher. When a box of the shown type becomes unavailable, any
			// open drop-down is closed, the filtered asset view is refreshed and the current asset
			// reselected; for the same asset the duration view is refreshed and the current box
			// reselected.
			tradeBoxRepository.OnBecameUnavailable += delegate(Object sender, TradeBoxBasic box)
			{
				this.Dispatcher.BeginInvoke(new Action(() =>
				{
					if (this.Model.TradeBox != null && this.Model.TradeBox.TradeBoxType.Equals(box.TradeBoxType))
					{
						if (cboAssets.IsDropDownOpen)
							cboAssets.IsDropDownOpen = false;

						UpdateComboBoxesAction(delegate
						{
							((ICollectionView)cboAssets.ItemsSource).Refresh();
							cboAssets.SelectedItem = Model.TradeBox.AssetName;

							if (Model.TradeBox.AssetName.Equals(box.AssetName))
							{
								if (cboDurations.IsDropDownOpen)
									cboDurations.IsDropDownOpen = false;

								((ICollectionView)cboDurations.ItemsSource).Refresh();
								cboDurations.SelectedItem = Model.TradeBox;
							}
						});
					}

					// If the unavailable box is the one shown, the graph switches to the preferred
					// box for the same type and asset; with none left while the view is focused on
					// one graph, the view moves to the next open graph.
					if (this.Model.OptionInstanceId == box.OptionInstanceID)
					{
						this.Model.TradeBox = tradeBoxRepository.GetPreferredTradeBox(box.TradeBoxType, box.AssetName, AppController.AppModel.UsedOptionInstances);

						if (this.Model.TradeBox == null && AppController.AppModel.CurrentViewMode.IsFocusedOnACertainGraph())
						{
							AppController.AppModel.SwitchToNextOpenGraph(Model.GraphLocation);
						}
					}
				}));
			};
			// A box shown after its trading stopped raises no notice when it closes: the graph
			// gives it up when the feed deletes it.
			tradeBoxRepository.OnItemRemoved += (sender, box) =>
			{
				// No dispatcher hop is made here, unlike the availability handlers; the
				// replacement box, possibly null, loads through ModelPropertyChanged.
				if (this.Model.OptionInstanceId == box.OptionInstanceID)
					this.Model.TradeBox = tradeBoxRepository.GetPreferredTradeBox(box.TradeBoxType, box.AssetName, AppController.AppModel.UsedOptionInstances);
			};
			// Mirrors the unavailable handler for the pickers only; the shown box is never swapped
			// when another one becomes available.
			tradeBoxRepository.OnBecameAvailable += delegate(Object sender, TradeBoxBasic box)
			{
				this.Dispatcher.BeginInvoke(new Action(() =>
				{
					if (this.Model.TradeBox != null && this.Model.TradeBox.TradeBoxType.Equals(box.TradeBoxType))
					{
						if (cboAssets.IsDropDownOpen)
							cboAssets.IsDropDownOpen = false;
						UpdateComboBoxesAction(delegate
						{
							((ICollectionView)cboAssets.ItemsSource).Refresh();
							cboAssets.SelectedItem = Model.TradeBox.AssetName;

							if (Model.TradeBox.AssetName.Equals(box.AssetName))
							{
								if (cboDurations.IsDropDownOpen)
									cboDurations.IsDropDownOpen = false;

								((ICollectionView)cboDurations.ItemsSource).Refresh();
								cboDurations.SelectedItem = Model.TradeBox;
							}
						});
					}
				}));
			};

			// Ask and bid labels exist only under the CySec-regulated setting;
			// BeginLoadOptionInstance then chooses between them and the single strike label.
			AskAndBidContainer.Visibility = ApplicationContext.Current.Settings.IsCySecRegulated
				? Visibility.Visible
				: Visibility.Collapsed;
		}

        /// <summary>
        /// Picks the starting invest control from the NHL setting and keeps an NHL control's layout
        /// in step with the view mode: 130 wide and compact in AllFour, 290 wide and detailed
        /// otherwise. Any other kind of control is ignored by the handler.
        /// </summary>
        private void BuildInvestControl()
        {
            OptionInvestControl = ApplicationContext.Current.Settings.IsNhlModeEnabled ? CreateNewHighLowControl() : CreateHighLowControl();
            InvestControlBox.Children.Add((UIElement)OptionInvestControl);
            
            AppController.AppModel.GraphModeChanged += (sender, args) =>
            {
                var control = OptionInvestControl as NewHighLowControl;
                if (control == null)
                    return;

                // The compact layout of the NHL control is used only in the AllFour view mode. Other
                // modes use the detailed layout and a wider control.
                if (AppController.AppModel.CurrentViewMode == EWindowViewMode.AllFour)
                {
                    control.Width = 130; 
                    control.ShowCompactMode();
                }
                else
                {
                    control.Width = 290;
                    control.ShowDetailedMode();
                }
            };
        }

        /// <summary>
        /// HighLow control, also used for OnDemand, OneTouch, RangeHighLow and unknown types; its
        /// buy button goes through HighLowOnBuy.
        /// </summary>
        private IOptionInvestControl CreateHighLowControl()
        {
                var control = new HighLowControl
                {
                    Width = 150,
                    Margin = new Thickness(5, 0, 0, 0),
                };
            control.OnButtonInvestPressed += HighLowOnBuy;
            control.OnOptionSelected += OnOptionSelected;

            return control;
        }

        /// <summary>
        /// Used for Spread and SpreadOOD; it shares HighLowOnBuy, so a press raises the same amount
        /// and direction pair.
        /// </summary>
        private IOptionInvestControl CreateSpreadControl()
        {
            var control = new SpreadControl
            {
                Width = 150,
                Margin = new Thickness(5, 0, 0, 0),
            };

            control.OnButtonInvestPressed += HighLowOnBuy;
            control.OnOptionSelected += OnOptionSelected;

            return control;
        }

        /// <summary>
        /// Buys on the shown box and reports the outcome back to the invest control. Without a box
        /// the press is ignored and the control is not finished.
        /// </summary>
        private void HighLowOnBuy(object sender, double amount, EInvestType investType)
        {
            if (Model.TradeBox == null)
                return;

            // The continuation runs on a pool thread. UI work is therefore dispatched, and a
            // faulted task finishes the invest control with the general error.
            AppController.Services.Trading.BuyAsync(Model.TradeBox, investType, amount).ContinueWith(t =>
            {
                if(!t.IsFaulted)
                {
                    // ErrorCode is an int mapped onto EErrorBuy; NoError finishes with success and
                    // the localized success text, any other code with its own localized message.
                    var taskState = (EErrorBuy)t.Result.ErrorCode;
                    Dispatcher.BeginInvoke(new Action(() => FinishInvest(taskState == EErrorBuy.NoError, TranslateBuyError(taskState))));

                    //show popup for trade action cancellation
                    if(ApplicationContext.Current.Settings.IsCySecRegulated && taskState == EErrorBuy.NoError)
                    {
                        // Under CySec regulation a successful buy asks the services connector,
                        // still on the pool thread, whether the trade can be cancelled; only a
                        // response with ErrorCode other than -1 and IsCancellable adds a popup
                        // with the fee, trade action ID and deadline to RootGrid.
                        var tradeActionCancelationInfo = CA.Framework.IoC.Resolve<IServicesConnector>().GetTradeActionCancelationInformation(
                            new global::Model.Requests.GetTradeActionCancelationInformationRequest
                            {
                                tradeActionID = t.Result.TradeActionID,
                                sessionID = ApplicationContext.Current.Session.UserIdentification.SessionID
                            });
                        if(tradeActionCancelationInfo.ErrorCode != -1 && tradeActionCancelationInfo.IsCancellable)
                        {
                            Dispatcher.BeginInvoke(new Action(() =>
                            {
                                var cancelButton = new CancelTradeActionPopup(tradeActionCancelationInfo.CancellationFee, t.Result.TradeActionID, tradeActionCancelationInfo.CancellableUntil);
                                RootGrid.Children.Add(cancelButton);
                            }));
                        }
                    }
                }
                else
                    Dispatcher.BeginInvoke(new Action(() => FinishInvest(false, TranslateBuyError(EErrorBuy.GeneralError))));
            });
        }

        /// <summary>
        /// NHL control starts 280 wide and switches to the compact layout at once when created in
        /// the AllFour view; its buy event carries row values that NewHighLowOnBuy forwards.
        /// </summary>
        private IOptionInvestControl CreateNewHighLowControl()
        {
            var control = new NewHighLowControl
            {
                Width = 280,
                Margin = new Thickness(0, 0, -10, 0),
            };
            control.OnBuyClicked += NewHighLowOnBuy;
            control.OnOptionSelected += OnOptionSelected;
            control.RowSelected += NewHighLowOnRowSelected;
            if (AppController.AppModel.CurrentViewMode == EWindowViewMode.AllFour)
            {
                control.ShowCompactMode();
            }
            return control;
        }

        /// <summary>
        /// The soiId and lotAmount from the picked row go to BuyAsync alongside the amount;
        /// HighLowOnBuy's cancellation popup is not offered on this path.
        /// </summary>
        private void NewHighLowOnBuy(object sender, int soiId, EInvestType investType, double amount, int lotAmount)
        {
            if (Model.TradeBox == null)
                return;

			// DispatcherContinueWith runs FinishInvest on the UI thread. Again, a faulted task
			// finishes with the general error.
			AppController.Services.Trading.BuyAsync(Model.TradeBox, investType, amount, soiId, lotAmount)
				.DispatcherContinueWith(t =>
				{
					if (!t.IsFaulted)
						FinishInvest(t.Result.ErrorCode == (int)EErrorBuy.NoError, TranslateBuyError((EErrorBuy)t.Result.ErrorCode));
					else
						FinishInvest(false, TranslateBuyError(EErrorBuy.GeneralError));
				});
        }

        /// <summary>
        /// Routes a strike picked in the invest control to the decorator, which marks it on the
        /// chart as a call or a put.
        /// </summary>
        private void OnOptionSelected(object sender, double strike, bool isCall)
        {
            if (isCall)
            {
                optionDecorator.OnCallSelected(strike);
            }
            else
            {
                optionDecorator.OnPutSelected(strike);
            }
        }

        private void NewHighLowOnRowSelected(object sender, EventArgs args)
        {
            // Picking a row in the AllFour view asks the host to show this graph alone.
            if (AppController.AppModel.CurrentViewMode == EWindowViewMode.AllFour)
            {
                if (this.OnMaximizeChange != null)
                    this.OnMaximizeChange(Model.GraphLocation, false);
            }
        }

        /// <summary>
        /// Decorator first, then invest control; a null type gives the null decorator but leaves
        /// the current invest control in place.
        /// </summary>
        private void SetCurrentOptionType(ETradeBoxType? tradeBoxType)
        {
            UpdateOptionDecorator(tradeBoxType);
            ReloadInvestControl(tradeBoxType);
        }

        /// <summary>
        /// Clears what the old decorator drew before building one for the type. OnDemand and
        /// HighLow share the HL decorator, Spread and SpreadOOD the spread decorator, and unknown
        /// types fall back to the null decorator; the new one receives Model.TradeBox, which may be
        /// null.
        /// </summary>
        private void UpdateOptionDecorator(ETradeBoxType? tradeBoxType)
        {
            optionDecorator.Clear();

            if (tradeBoxType == null)
            {
                optionDecorator = new NullOptionDecorator();
            }
            else
            {
                switch (tradeBoxType)
                {
                    case ETradeBoxType.OnDemand:
                        optionDecorator = new HLGraphOptionsDecorator(_stockChartX);
                        break;
                    case ETradeBoxType.HighLow:
                        optionDecorator = new HLGraphOptionsDecorator(_stockChartX);
                        break;
                    case ETradeBoxType.NewHighLow:
                        optionDecorator = new NHLGraphOptionDecorator(_stockChartX);
                        break;
                    case ETradeBoxType.OneTouch:
                        optionDecorator = new OTGraphOptionDecorator(_stockChartX);
                        break;
                    case ETradeBoxType.RangeHighLow:
                        optionDecorator = new RangeOptionDecorator(_stockChartX);
                        break;
                    case ETradeBoxType.Spread:
                        optionDecorator = new SpreadGraphOptionsDecorator(_stockChartX);
                        break;
                    case ETradeBoxType.SpreadOOD:
                        optionDecorator = new SpreadGraphOptionsDecorator(_stockChartX);;
                        break;
                    default:
                        optionDecorator = new NullOptionDecorator();
                        break;
                }
            }
            optionDecorator.TradeBox = Model.TradeBox;
        }

        /// <summary>
        /// Keeps the control only when a HighLowControl is shown for HighLow or a NewHighLowControl
        /// for NewHighLow. Any other pairing, for example OneTouch while a HighLowControl is shown,
        /// builds a new control, and the old one's event handlers are detached first.
        /// </summary>
        private void ReloadInvestControl(ETradeBoxType? tradeBoxType)
        {
            if (tradeBoxType == null) return;
            if (tradeBoxType == ETradeBoxType.HighLow && OptionInvestControl is HighLowControl)
                return;
			if ((tradeBoxType == ETradeBoxType.NewHighLow) && (OptionInvestControl is NewHighLowControl))
				return;

            if (OptionInvestControl != null)
            {
                if (OptionInvestControl is HighLowControl)
				{
					((HighLowControl) OptionInvestControl).OnButtonInvestPressed -= HighLowOnBuy;
				}
				else if (OptionInvestControl is NewHighLowControl)
				{
					var newHighLowOptionControl = (NewHighLowControl) OptionInvestControl;
					newHighLowOptionControl.OnBuyClicked -= NewHighLowOnBuy;
					newHighLowOptionControl.RowSelected -= NewHighLowOnRowSelected;
				}
				OptionInvestControl.OnOptionSelected -= OnOptionSelected;
            }

            // Removal and reinsertion go through InvestControlBox, so only one invest control sits
            // in the visual tree at a time.
            InvestControlBox.Children.Remove((UIElement)OptionInvestControl);
            OptionInvestControl = null;

            switch (tradeBoxType)
            {
                case ETradeBoxType.NewHighLow:
                    OptionInvestControl = CreateNewHighLowControl();
                    break;
                case ETradeBoxType.HighLow:
                case ETradeBoxType.RangeHighLow:
                case ETradeBoxType.OneTouch:
                case ETradeBoxType.OnDemand:
                    OptionInvestControl = CreateHighLowControl();
                    break;
                case ETradeBoxType.Spread:
                case ETradeBoxType.SpreadOOD:
                    OptionInvestControl = CreateSpreadControl();
                    break;
                // Unsupported types still get a working HighLowControl and leave a warning in the
                // log.
                default:
                    OptionInvestControl = CreateHighLowControl();
                    Log.DefaultLogger.Warn("Option type is not supported: " + tradeBoxType);
                    break;
            }
            InvestControlBox.Children.Add((UIElement)OptionInvestControl);
        }

        /// <summary>
        /// Refreshes the two countdown texts once a second from the server-offset clock.
        /// </summary>
        private void ExpirationTimerOnTick(object sender, EventArgs eventArgs)
        {
            if (this.Model == null)
                return;

            // Countdowns apply only to FixedExpiration options. Any other box clears both
            // texts.
            if (this.Model.TradeBox == null || this.Model.TradeBox.DurationType != EDurationType.FixedExpiration)
            {
                txtExpirationTimer.Text = string.Empty;

                txtStopTimer.Text = string.Empty;
            }
            else
            {
                DateTime now = AppController.GetCurrentTimeWithOffset();

                // The stop countdown shows only while the option is Opened and StopTime is ahead;
                // a StopTime 2 minutes 30 seconds away reads as the TradingStopsIn text followed
                // by 00:02:30, all in parentheses.
                if (this.Model.TradeBox.OptionStatus == EOptionStatus.Opened)
                    txtStopTimer.Text = this.Model.TradeBox.StopTime > now
                                               ? string.Format("(" + Localization.GetUIString("TradingStopsIn") + " {0})",
                                                               (this.Model.TradeBox.StopTime - now).ToString(
                                                                   @"hh\:mm\:ss"))
                                               : string.Empty;

                else
                    txtStopTimer.Text = string.Empty;

                // The expiry countdown takes over once trading has Stopped and clears when
                // ExpirationTime passes.
                if (this.Model.TradeBox.OptionStatus == EOptionStatus.Stopped)
                    txtExpirationTimer.Text = this.Model.TradeBox.ExpirationTime > now
                                                  ? "(" + (this.Model.TradeBox.ExpirationTime - now).ToString(@"hh\:mm\:ss") + ")"
                                                  : string.Empty;

                else
                    txtExpirationTimer.Text = string.Empty;
            }
        }

        /// <summary>
        /// Ini Candles parameters
        /// </summary>
        /// <param name="isHistoryEnabled"></param>
        /// <param name="candleWidths"></param>
        /// <param name="defaultCandleWidth"></param>
        /// <param name="graphNumberOfCandles"></param>
        public void InitCandlesProperties(bool isHistoryEnabled, Dictionary<int, string> candleWidths, int defaultCandleWidth, int graphNumberOfCandles)
        {
            // Must run after Model is set, since it reads and may write Model.CandleWidth. The
            // dictionary keys are the widths; DrawTradeActionDM uses the selected key as a number
            // of seconds.
            IsCandlesHistoryFetchEnabled = isHistoryEnabled;
            this.NumberOfCandlesOnGraph = graphNumberOfCandles;
            CandleWidths = candleWidths;

            // Items are KeyValuePair<int, string> from the localized copy, so DisplayMemberPath
            // shows the text and the handlers read the key.
            cboCandleWidths.ItemsSource = GetLocalizedTimeFramesForCandleWidths(CandleWidths);
            cboCandleWidths.DisplayMemberPath = "Value";
            // The default width's position among the keys; a width not in the dictionary gives -1
            // and leaves nothing selected.
            cboCandleWidths.SelectedIndex = CandleWidths.Keys.ToList().IndexOf(defaultCandleWidth);

            // A model with no width yet takes the first key of the dictionary.
            if (this.Model.CandleWidth == 0)
            {
                this.Model.CandleWidth = CandleWidths.First().Key;
            }
        }

        /// <summary>
        /// Treats the last character of each caption as a unit code to localize and the rest as the
        /// number: a value such as 15X becomes 15, a space and the UI string for X. Each value
        /// needs at least one character, and the key order of the source is kept.
        /// </summary>
        private Dictionary<int, string> GetLocalizedTimeFramesForCandleWidths(Dictionary<int, string> dataCollection)
        {
            var localizedDataCollection = new Dictionary<int, string>();
            string localized;
            foreach (KeyValuePair<int, string> item in dataCollection)
            {
                localized = Localization.GetUIString(item.Value.Substring(item.Value.Length - 1, 1));
                localizedDataCollection.Add(item.Key, item.Value.Substring(0, item.Value.Length - 1) + " " + localized);
            }
            return localizedDataCollection;
        }

        private void GraphControl_Loaded(object sender, RoutedEventArgs e)
        {
            InitGraph();
        }

        /// <summary>
        /// Saves the visible range for SetGraphVisibleRange, marks the instance not loaded so
        /// buying and marker events pause, and empties the invest control and chart scale before a
        /// new box loads.
        /// </summary>
        private void ClearData()
        {
            scrollerFirstPosition = _stockChartX.FirstVisibleRecord;
            scrollerLastPosition = _stockChartX.LastVisibleRecord;

            IsOptionInstanceLoaded = false;

            txtStatus.DataContext = null;
            txtExpiration.DataContext = null;

            OptionInvestControl.ClearData();
            
            ClearGraph();
        }

        /// <summary>
        /// Passes limits straight to the current invest control; BeginLoadOptionInstance also sends
        /// the session user's limits on each load.
        /// </summary>
        public void SetInvestmentValues(int minInvestmentValue, int maxInvestmentValue, int investInterval)
        {
            OptionInvestControl.SetInvestmentValues(minInvestmentValue, maxInvestmentValue, investInterval);
        }

        /// <summary>
        /// Selects the combo entry for a width taken from the model, which rebinds candles through
        /// the selection handler when it is attached; a width not among the keys is ignored.
        /// </summary>
        private void SetCandleWidth(int candleWidth)
        {
            if (CandleWidths.Keys.Contains(candleWidth))
            {
                cboCandleWidths.SelectedIndex = CandleWidths.Keys.ToList().IndexOf(candleWidth);
            }
        }

        /// <summary>
        /// Map received asset name to predefined for this application
        /// </summary>
        /// <param name="assetName"></param>
        /// <returns></returns>
        private string MapAssetoToHistoryAsset(string assetName)
        {
            // Uppercases and strips backslashes, slashes and spaces before looking up the provider
            // mapping; for example ab/c d becomes ABCD, returned as is when no mapping exists.
            assetName = assetName.ToUpper().Replace("\\", string.Empty).Replace("/", string.Empty).Replace(" ",string.Empty);
            if (ApplicationContext.Current.Settings.ProviderAssetMappings.ContainsKey(assetName))
            {
                return ApplicationContext.Current.Settings.ProviderAssetMappings[assetName];
            }
            return assetName;
        }

        /// <summary>
        /// Exectue after main Option Instance has been received from server
        /// </summary>
        private void BeginLoadOptionInstance()
        {
            // Loads when there is no box or the box is available and not closed; a box failing
            // that test is swapped for the preferred box of the same type and asset.
            if (this.Model.TradeBox == null || this.Model.TradeBox.IsAvailableNotClosed())
            {
                // To avoid binding control creately while program is loading
                if (ApplicationContext.Current.Session == null)
                    return;

                // Hides the first-run drop hint and shows the chart, with the Y axis cover in
                // place until candles are initialized.
                PanelDragDrop.Visibility = Visibility.Collapsed;
                chartGrid.Visibility = Visibility.Visible;
                HideYAxis.Visibility = Visibility.Visible;

                DurationTextBlock.Text = new ExpirationTimeTranslatedConverter().Convert(this.Model.TradeBox, typeof(string), null, CultureInfo.CurrentCulture).ToString();

                // Without a box both price label groups are hidden; with one, HaveBidAndAskValues
                // decides between the ask/bid labels and the strike label.
                if (this.Model.TradeBox == null)
                {
                    AskAndBidLabels.Visibility = Visibility.Hidden;
                    CurrentStrikeLabel.Visibility = Visibility.Hidden;
                }
                else
                {
                    if (Model.TradeBox.HaveBidAndAskValues)
                        AskAndBidLabels.Visibility = Visibility.Visible;
                    else
                        CurrentStrikeLabel.Visibility = Visibility.Visible;
                }
                
                // ClearData acts on the old invest control before SetCurrentOptionType may replace
                // it; the box and limits then go to whichever control is current.
                ClearData();

                SetCurrentOptionType(this.Model.TradeBox == null ? (ETradeBoxType?)null : this.Model.TradeBox.TradeBoxType);

                OptionInvestControl.TradeBox = Model.TradeBox;
                OptionInvestControl.SetInvestmentValues(ApplicationContext.Current.Session.UserDetails.MinInvestmentAmount,
                                                        ApplicationContext.Current.Session.UserDetails.MaxInvestmentAmount,
                                                        ApplicationContext.Current.Session.UserDetails.InvestmentIntervalAmount);
                StrikeBox.DataContext = this.Model.TradeBox;
                txtStatus.DataContext = this.Model.TradeBox;
                txtExpiration.DataContext = this.Model.TradeBox;

                // Pickers are refilled before candles bind, and UpdateComboBoxesAction leaves
                // their handlers attached, which the candle width selection below depends on.
                SetComboBoxes();

                // The user's candle width is kept only when it was chosen from the open drop-down
                // and the asset is unchanged. In every other case the width is derived again from
                // the option duration. A null box is bound at once, which drops the old candles.
                if (Model.TradeBox == null || (candleWidthsIsUserSelected && Model.TradeBox.AssetName == previouslyLoadedAsset))
                    BindCandlesToGraph();
                else
                {
                    SetCandleWidthsAndBindCandlesToGraph();
                    candleWidthsIsUserSelected = false;
                }

                // Remembered for the next load's decision between keeping and deriving the candle
                // width.
                previouslyLoadedAsset = Model.TradeBox == null ? null : Model.TradeBox.AssetName;
            }
            else
            {
                // The replacement may be null, in which case the call below loads the empty graph.
                Model.TradeBox = tradeBoxRepository.GetPreferredTradeBox(Model.TradeBox.TradeBoxType, Model.TradeBox.AssetName, AppController.AppModel.UsedOptionInstances);
                // ModelPropertyChanged, which runs this, does not hear its own change, so the
                // replacement is loaded here; one no better than the box it replaces is not.
                if (Model.TradeBox == null || Model.TradeBox.IsAvailableNotClosed())
                    BeginLoadOptionInstance();
            }
        }

        /// <summary>
        /// Chooses a candle width from the option duration by setting the combo index; the binding
        /// itself happens in cboCandleWidths_SelectionChanged, which that change raises.
        /// </summary>
        private void SetCandleWidthsAndBindCandlesToGraph()
        {
            if (Model != null && Model.TradeBox != null && Model.TradeBox.Duration != null)
            {
                // Resetting to -1 first makes the next assignment a real change even when the same
                // index is chosen again, so candles are always rebound.
                cboCandleWidths.SelectedIndex = -1;

                // On-demand option types are measured by FixedDuration rather than Duration.
                var optionDuration = Model.TradeBox.TradeBoxType == ETradeBoxType.OnDemand || Model.TradeBox.TradeBoxType == ETradeBoxType.SpreadOOD
                    ? Model.TradeBox.FixedDuration
                    : Model.TradeBox.Duration;

                // Thresholds in minutes: under 5 gives index 0, 5 to 30 index 1, over 30 to 60
                // index 2, over 60 to 240 index 3, over 240 to 360 index 4, above 360 index 5. A
                // 45 minute option, or exactly 60, lands on index 2. The combo needs at least six
                // entries in this order.
                if (optionDuration < TimeSpan.FromMinutes(5.0D))
                {
                    cboCandleWidths.SelectedIndex = 0;
                }
                else if (optionDuration >= TimeSpan.FromMinutes(5.0D) && optionDuration <= TimeSpan.FromMinutes(30.0D))
                {
                    cboCandleWidths.SelectedIndex = 1;
                }
                else if (optionDuration > TimeSpan.FromMinutes(30.0D) && optionDuration <= TimeSpan.FromMinutes(60.0D))
                {
                    cboCandleWidths.SelectedIndex = 2;
                }
                else if (optionDuration > TimeSpan.FromMinutes(60.0D) && optionDuration <= TimeSpan.FromMinutes(240.0D))
                {
                    cboCandleWidths.SelectedIndex = 3;
                }
                else if (optionDuration > TimeSpan.FromMinutes(240.0D) && optionDuration <= TimeSpan.FromMinutes(360.0D))
                {
                    cboCandleWidths.SelectedIndex = 4;
                }
                else if (optionDuration > TimeSpan.FromMinutes(360.0D))
                {
                    cboCandleWidths.SelectedIndex = 5;
                }
            }
            else
            {
                // Without a duration the third entry is used and the gap is logged.
                cboCandleWidths.SelectedIndex = 2;

                Log.DefaultLogger.LogError("Trade box duration null reference");
            }
        }

        /// <summary>
        /// Binds candles to graph and sets graph visible range.
        /// </summary>
        private void BindCandlesToGraph()
        {
            // Tears down everything tied to the previous repository first: start/stop/expiry
            // lines, trade action markers and event subscriptions.
            imgLoading.Visibility = Visibility.Collapsed;
            MsgError.Visibility = Visibility.Collapsed;

            DeleteStartStopExpiry();

            if (this.TradeActionDataMarkers != null)
            {
                foreach (var dm in TradeActionDataMarkers.SelectMany(x => x.Value))
                    RemoveTradeActionDM(dm);
                TradeActionDataMarkers.Clear();
            }

            // Detaching before dropping the reference keeps a repository for the old box or width
            // from appending candles to this chart.
            if (candlesRepository != null)
            {
                candlesRepository.OnItemAdded -= CandlesRepositoryOnItemAdded;
                candlesRepository.OnItemUpdated -= CandlesRepositoryOnItemUpdated;
                candlesRepository.OnItemRemoved -= CandlesRepositoryOnItemRemoved;
                candlesRepository.OnInitialized -= CandlesRepositoryOnInitialized;
                candlesRepository = null;
            }

            // With no box the chart is emptied and given one empty OHLC record at the current time
            // so it still renders; the tick box goes horizontal and the default type's decorator
            // and invest control are set.
            if (this.Model.TradeBox == null)
            {
                // clear graph so no garbage candles will be shown
                _stockChartX.Freeze();
                _stockChartX.ClearAllSeries();
                _stockChartX.Melt();

                GraphOhlcSeries[3].TickBox = TickBoxPosition.Horizontal;
                _stockChartX.ScalePrecision = 6;

                SetCurrentOptionType(ApplicationContext.Current.Settings.IsNhlModeEnabled ? ETradeBoxType.NewHighLow : ETradeBoxType.HighLow);

                _stockChartX.AppendOHLCValues(_stockChartX.Symbol, DateTime.Now, null, null, null, null);
                _stockChartX.Update();
            }
            else
            {
                // candles are to be loaded in repository thread
                // clear graph so no garbage candles will be shown
                _stockChartX.Freeze();
                _stockChartX.ClearAllSeries();
                // The repository is requested per graph, box and width; the chart stays frozen
                // until CandlesRepositoryOnInitialized melts it.
                candlesRepository = (CandleRepository)AppController.Services.Data.GetCandleRepository(this, this.Model.TradeBox, this.Model.CandleWidth);

                candlesRepository.OnItemAdded += CandlesRepositoryOnItemAdded;
                candlesRepository.OnItemUpdated += CandlesRepositoryOnItemUpdated;
                candlesRepository.OnItemRemoved += CandlesRepositoryOnItemRemoved;
                candlesRepository.OnInitialized += CandlesRepositoryOnInitialized;
                // A repository still loading shows the spinner and finishes later through
                // OnInitialized.
                if (!candlesRepository.IsInitialized)
                {
                    imgLoading.Visibility = Visibility.Visible;
                }
                else // Draw all candles already added to candle repo, as OnInitialize event isn't fired again after candles loaded
                {
                    // An initialized repository raises no further OnInitialized, so the handler is
                    // called here directly; it melts the chart, which is frozen again while the
                    // stored candles are appended.
                    CandlesRepositoryOnInitialized(candlesRepository, true);

                    _stockChartX.Freeze();

                    foreach (var candle in candlesRepository.Items)
                    {
                        AddCandleValueToGraph(candle);
                    }

                    // The range is set again now that the candles exist, since the call inside the
                    // handler ran before any of this repository's candles were appended.
                    SetGraphVisibleRange();

                    //Draw Start-Stop-Expiry Lines
                    if (this.Model.TradeBox != null && this.Model.TradeBox.DurationType == EDurationType.FixedExpiration)
                    {
                        DrawStartStopExpiry(this.Model.TradeBox.OpenTime, this.Model.TradeBox.StopTime, this.Model.TradeBox.ExpirationTime);
                    }

                    _stockChartX.Melt();
                    _stockChartX.Update();
                }
            }
        }

        /// <summary>
        /// Triggered when candle repo is ready for display all loade candles on graph
        /// </summary>
        /// <param name="source"></param>
        /// <param name="success"></param>
        private void CandlesRepositoryOnInitialized(object source, bool success)
        {
            // On failure the box is dropped and the error shown; setting Model.TradeBox to null
            // can start a reload through ModelPropertyChanged that hides MsgError, so it is made
            // visible only after that assignment.
            if (success)
            {
                MsgError.Visibility = Visibility.Collapsed;
                imgLoading.Visibility = Visibility.Collapsed;
                HideYAxis.Visibility = Visibility.Collapsed;

                // Marks the instance loaded, which enables buying through the dependency property
                // and lets trade action events draw markers.
                IsOptionInstanceLoaded = true;
            }
            else
            {
                Model.TradeBox = null;

                MsgError.Visibility = Visibility.Visible;
                imgLoading.Visibility = Visibility.Collapsed;

                return;
            }
            
            // User trend lines survive only when the new box has the same asset as the previous
            // load; both boxes must exist for that.
            bool assetIsSame = ((previousTradeBox != null)
                && (this.Model.TradeBox != null)
                && previousTradeBox.AssetName.Equals(Model.TradeBox.AssetName));

            if (!assetIsSame)
            {
                RemoveDrawingToolLines();
            }

            previousTradeBox = Model.TradeBox;

            // Draws markers for trade actions already present for this option instance;
            // AddTradeAction queues the drawing on the dispatcher and skips IDs already drawn.
            foreach (var tradeAction in from tradeAction in tradeActions.Items where tradeAction.OptionInstanceID == this.Model.OptionInstanceId select tradeAction)
            {
                AddTradeAction(tradeAction);
            }

            // Re-assigns the box so the decorator matches the box whose candles just loaded.
            optionDecorator.TradeBox = this.Model.TradeBox;

            SetGraphVisibleRange();

            _stockChartX.IsChartScrollerVisible = true;

            if (this.Model.IsMountainMode)
                SetMountainMode();
            else
                SetCandlesMode();

            //Draw Start-Stop-Expiry Lines
            if (this.Model.TradeBox != null && this.Model.TradeBox.DurationType == EDurationType.FixedExpiration)
            {
                DrawStartStopExpiry(this.Model.TradeBox.OpenTime, this.Model.TradeBox.StopTime, this.Model.TradeBox.ExpirationTime);
            }

            // Indicators are recalculated over the new candles and shown; the tick box goes
            // vertical, and Melt pairs with the Freeze made in BindCandlesToGraph.
            _stockChartX.RecalculateIndicators();
            SetIndicatorsVisibility(true);
            GraphOhlcSeries[3].TickBox = TickBoxPosition.Vertical;
            _stockChartX.Melt();
            _stockChartX.Update();
        }

        /// <summary>
        /// Runs once per control: on the dispatcher it removes the first series title label from
        /// the chart template and sets the chart background brush.
        /// </summary>
        private void HideGraphLabel()
        {
            if (graphLabelIsHidden) return;
            
            graphLabelIsHidden = true;
            General.Common.CommonServices.BeginSafeInvoke(this.Dispatcher, () =>
                {
                    // Remove / hide graph's titletext
                    ItemsControl titleLabel = General.Common.CommonServices.FindChild<ItemsControl>(_stockChartX, "PART_TitleLabels");
                    if (titleLabel != null)
                    {
                       ObservableCollection<SeriesTitleLabel> titleoptions = titleLabel.ItemsSource as ObservableCollection<SeriesTitleLabel>;
                       if (titleoptions != null)
                       {
                           if (titleoptions.Count > 0)
                           {
                             // Only the first title label is removed.
                             titleoptions.RemoveAt(0);
                           }
                       }
                    }

                    // Also remove background
                    PanelsContainer graphBackground = General.Common.CommonServices.FindChild<PanelsContainer>(_stockChartX, "rootCanvas");
                    if (graphBackground != null)
                    {
                        graphBackground.Background = (Brush)FindResource("ChartBackgroundBrush");
                    }
                });
        }

        /// <summary>
        /// Appends a streamed candle and keeps the view on the newest record if it was there. A
        /// candle dated at the box's StopTime draws the stop line, because that timestamp only now
        /// exists on the chart; Model.TradeBox must be set.
        /// </summary>
        private void CandlesRepositoryOnItemAdded(object source, Candle item)
        {
            AddCandleValueToGraph(item);
            ScrollAfterNewCandle();

            if(Model.TradeBox.StopTime == item.Date) DrawStartStopExpiry(null, item.Date);

            _stockChartX.Update();
        }

        /// <summary>
        /// Updates go through the same append call, keyed by the candle's own date.
        /// </summary>
        private void CandlesRepositoryOnItemUpdated(object source, Candle item)
        {
            AddCandleValueToGraph(item);
            _stockChartX.Update();
        }

        /// <summary>
        /// Removes the record whose timestamp equals the candle's date.
        /// </summary>
        private void CandlesRepositoryOnItemRemoved(object source, Candle item)
        {
            _stockChartX.DeleteTimestamps(new DateTime[] { item.Date });
            _stockChartX.Update();
        }

        /// <summary>
        /// Init graph control
        /// </summary>
        private void InitGraph()
        {
            // Resets marker, indicator and line state, then adds and styles the main panel,
            // configures the chart and registers the indicator dialog handlers.
            TradeActionDataMarkers = new Dictionary<int, IList<LineStudy>>();
            CurrentIndicators = new List<Indicator>();
            GraphUpdateLock = new object();
            TrendLineStart = null;
            TrendLineStop = null;
            TrendLineExpiry = null;

			var mainPanel = _stockChartX.AddChartPanel();
			mainPanel.Background = (Brush)FindResource("ChartPanelbackgroundBrush");
            _stockChartX.CalendarBackground = (Brush)FindResource("ChartPanelbackgroundBrush");
			_stockChartX.DisplayTitles = true;
			_stockChartX.XGrid = true;
			_stockChartX.YGrid = true;
			_stockChartX.GridStroke = (Brush)FindResource("ChartStrokeBrush");
			_stockChartX.CrossHairsStroke = (Brush)FindResource("ChartCrossHairsStrokeBrush");
			_stockChartX.CrossHairsPosition = new Point(-1.0, -1.0);
			_stockChartX.CrossHairs = false;
			_stockChartX.OptimizePainting = true;
			_stockChartX.RealTimeXLabels = true;
			_stockChartX.UseVolumeUpDownColors = true;
            _stockChartX.YGridStepType = YGridStepType.Auto;
			_stockChartX.ScalePrecision = 6;
			_stockChartX.ThreeDStyle = true;
			_stockChartX.IndicatorDialogLabelForeground = (Brush)FindResource("ChartIndicatorDialogLabelForegroundBrush");
			_stockChartX.IndicatorDialogBackground = (Brush)FindResource("IndicatorDialogBackgroundBrush");
			_stockChartX.InfoPanelPosition = InfoPanelPositionEnum.TopLeft;
			_stockChartX.DisableZoomArea = true;
			_stockChartX.RightChartSpace = 1.0;
			_stockChartX.KeepZoomLevel = true;

			// The scroller stays hidden until a repository finishes initializing.
			_stockChartX.IsChartScrollerVisible = false;
			_stockChartX.ChartScrollerProperties.Height = 20.0;
			_stockChartX.ChartScrollerProperties.HandleStroke = (Brush)FindResource("ChartScrollerHandleStroke");
			_stockChartX.ChartScrollerProperties.Background = (Brush)FindResource("ChartScrollerBackgroundBrush");
			_stockChartX.ChartScrollerProperties.HandleBackgroundProhibited = (Brush)FindResource("ChartScrollerHandleBackgroundProhibited");
			_stockChartX.ChartScrollerProperties.HandleBackground = (Brush)FindResource("ChartScrollerHandleBackground");
			_stockChartX.ChartScrollerProperties.TrendBackground = (Brush)FindResource("ChartScrollerTrendBackground");
			_stockChartX.ChartScrollerProperties.TrendStroke = (Brush)FindResource("ChartScrollerTrendStroke");
			_stockChartX.ChartScrollerProperties.ThumbBackground = (Brush)FindResource("ChartScrollerThumbBackground");
			_stockChartX.ChartScrollerProperties.ThumbStroke = (Brush)FindResource("ChartScrollerThumbStroke");

			_stockChartX.IndicatorDialogOk += new EventHandler(_stockChartX_IndicatorDialogOk);
			_stockChartX.IndicatorDialogCancel += new EventHandler(_stockChartX_IndicatorDialogCancel);

			InitPanel(mainPanel);
			_stockChartX.Symbol = "Symbol";

			// Series are created only when none exist yet; every one is made non-selectable so
			// clicks cannot pick them.
			if (GraphOhlcSeries == null)
			{
				GraphOhlcSeries = _stockChartX.AddOHLCSeries(_stockChartX.Symbol);
				GraphOhlcSeries[3].TickBox = TickBoxPosition.Vertical;

				if (this.Model.IsMountainMode)
					SetMountainMode();
				else
					SetCandlesMode();

				foreach (var series in GraphOhlcSeries)
				{
					series.Selectable = false;
				}
			}

			// Until the first load is recorded in settings, the drop hint replaces the chart.
			if(!Properties.Settings.Default.AfterFirstLoad)
			{
				PanelDragDrop.Visibility = Visibility.Visible;
				chartGrid.Visibility = Visibility.Collapsed;
			}
		}

        /// <summary>
        /// Init indicators
        /// </summary>
        private void InitIndicators()
        {
            // Offers only indicators whose type name appears in the ChartIndicators setting,
            // sorted by display name, each wrapped so the combo can show a selected state.
            ObservableCollection<SelectableObject<IndicatorParameters>> source = new ObservableCollection<SelectableObject<IndicatorParameters>>();

            StockChartX_IndicatorsParameters.Indicators.Where(indicator => ApplicationContext.Current.Settings.ChartIndicators.Any(indicatorToDisplay => indicatorToDisplay == indicator.IndicatorType.ToString()))
                .OrderBy(indicator => indicator.IndicatorRealName).ToList()
                .ForEach(indicator => source.Add(new SelectableObject<IndicatorParameters>(indicator)));

            cboIndicators.ItemsSource = source;
        }

		/// <summary>
		/// Init panel
		/// </summary>
		/// <param name="panel"></param>
		/// <param name="isIndicatorPanel"></param>
		/// <param name="closeBox"></param>
		/// <param name="minimizeBox"></param>
		/// <param name="maximizeBox"></param>
		/// <param name="showTitle"></param>
        private void InitPanel(ChartPanel panel, bool isIndicatorPanel = false, bool closeBox = false, bool minimizeBox = false, bool maximizeBox = false, bool showTitle = false)
        {
            // Styles a chart panel, with a separate title bar brush for indicator panels, and
            // gives its right Y axis a vertical resize cursor once the panel has loaded.
            panel.Background = (Brush)FindResource("ChartPanelbackgroundBrush");
            panel.TitleBarButtonForeground = (Brush) FindResource("GraphTitleBarButtonForegroundBrush");

			if (isIndicatorPanel)
				panel.TitleBarBackground = (Brush)FindResource("GraphIndicatorBarBackgroundBrush");
			else
				panel.TitleBarBackground = (Brush)FindResource("GraphTitleBarBackgroundBrush");

            panel.YAxesBackground = (Brush)FindResource("GraphTitleYAxesBackgroundBrush");
			panel.CloseBox = closeBox;
			panel.MinimizeBox = minimizeBox;
			panel.MaximizeBox = maximizeBox;

            panel.Loaded += delegate(Object sender, RoutedEventArgs args)
            {
                YAxisCanvas axis = General.Common.CommonServices.FindChild<YAxisCanvas>(panel, "rightYAxis");
                if (axis != null)
                {
                    axis.Cursor = Cursors.SizeNS;
                    // The cursor is set again after each mouse-up on the axis.
                    axis.MouseUp +=
                        delegate(Object o, MouseButtonEventArgs eventArgs) { axis.Cursor = Cursors.SizeNS; };
                }
            };
        }

        /// <summary>
        /// Clear graph
        /// </summary>
        private void ClearGraph()
        {
            // Resets the Y scale and zoom and hides the scroller between Freeze and Melt, then
            // updates the chart.
            _stockChartX.Freeze();

            _stockChartX.ResetYScale(0);
            _stockChartX.ResetZoom();
            _stockChartX.IsChartScrollerVisible = false;

            _stockChartX.Melt();
            _stockChartX.Update();
        }
        /// <summary>
        /// Add candle to graph
        /// </summary>
        /// <param name="candle"></param>
        private void AddCandleValueToGraph(Candle candle)
        {
            // Each candle also moves the decorator's strike to its close, so after a bulk load the
            // strike is the last candle's close.
            _stockChartX.AppendOHLCValues(_stockChartX.Symbol, candle.Date, candle.Open, candle.High, candle.Low, candle.Close);
            _stockChartX.ScalePrecision = 6;

            optionDecorator.SetStrike(candle.Close);
        }

        /// <summary>
        /// Shows graph according to last visible or last configured number of candles
        /// </summary>
        private void SetGraphVisibleRange()
        {
            // A saved range is reused when it ends past record 5, its end clamped to the record
            // count. Otherwise the last NumberOfCandlesOnGraph records show: records 140 to 200
            // for 200 candles and 60 on the graph, or 0 to 30 for 30 candles.
            if (scrollerFirstPosition >= 0 && scrollerLastPosition > 5)
            {
                _stockChartX.FirstVisibleRecord = scrollerFirstPosition;
                _stockChartX.LastVisibleRecord = Math.Min(scrollerLastPosition, _stockChartX.RecordCount);
            }
            else
            {
                _stockChartX.LastVisibleRecord = _stockChartX.RecordCount;
                _stockChartX.FirstVisibleRecord = Math.Max(0, (_stockChartX.RecordCount - NumberOfCandlesOnGraph));
            }
        }

        /// <summary>
        /// Scrolls the graph by one candle when the last record is visible
        /// </summary>
        private void ScrollAfterNewCandle()
        {
            // Follows new candles only while the newest record is visible; a user scrolled back
            // stays where they are.
            if (_stockChartX.LastVisibleRecord == _stockChartX.RecordCount)
            {
                _stockChartX.ScrollRight(1);
            }
        }

        #region Graph Options

		/// <summary>
		/// Sets graph's line mode
		/// </summary>
		private void SetGraphLineMode()
		{
			if (GraphOhlcSeries != null)
				foreach (var series in GraphOhlcSeries)
					series.SeriesType = SeriesTypeEnum.LINE;
		}

		/// <summary>
		/// Sets graph's candles mode
		/// </summary>
		private void SetGraphCandlesMode()
		{
			if (GraphOhlcSeries != null)
				foreach (var series in GraphOhlcSeries)
					series.SeriesType = SeriesTypeEnum.OHLC;
		}


        #endregion

        #region Draw Tools
		/// <summary>
		/// Inits draw tool
		/// </summary>
		private void InitDrawingTool()
		{
			// Adds a line study for the chosen tool, named after the tool with a count suffix: a
			// second trend line is named Trend Line1. An unknown item falls back to an unnamed
			// trend line.
			string drawLineName = string.Empty;
			LineStudy.StudyTypeEnum linestudyType = LineStudy.StudyTypeEnum.TRENDLINE;

			var comboboxItem = cboDrawingTools.SelectedItem as ComboBoxItem;
			if (comboboxItem != null)
			{
				if (comboboxItem == cbiTrendLine)
				{
					drawLineName = "Trend Line";
					linestudyType = LineStudy.StudyTypeEnum.TRENDLINE;
				}
				else if (comboboxItem == cbiHorizontalLine)
				{
					drawLineName = "Horizontal Line";
					linestudyType = LineStudy.StudyTypeEnum.HORIZONTALLINE;
				}
				else if (comboboxItem == cbiFibRetracement)
				{
					drawLineName = "Fibonacci Retracements";
					linestudyType = LineStudy.StudyTypeEnum.FIBRETRACEMENT;
				}

				int studyCount = _stockChartX.GetLineStudyCountByType(linestudyType);

				if (studyCount > 0)
				{
					drawLineName = drawLineName + studyCount;
				}

				LineStudy study = _stockChartX.AddLineStudy(linestudyType, drawLineName, Brushes.DarkCyan);
				study.StrokeThickness = 1;

				study.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(lineStudy_PropertyChanged);

				// Horizontal lines are drawn dotted.
				if (linestudyType == LineStudy.StudyTypeEnum.HORIZONTALLINE)
				{
					study.StrokeType = LinePattern.Dot;
				}

				IsDrawingToolUsed = true;
			}
		}

		/// <summary>
		/// When a line studie was changed
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void lineStudy_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
		}

		private void _stockChartX_UserDrawingComplete(object sender, StockChartX.UserDrawingCompleteEventArgs e)
		{
			// Clearing the selection lets the same tool be chosen again; with no item selected
			// InitDrawingTool adds nothing.
			IsDrawingToolUsed = false;
			cboDrawingTools.SelectedIndex = -1;
		}

		/// <summary>
		/// Deletes Start-Stop-Expiry Lines
		/// </summary>
		private void DeleteStartStopExpiry()
		{
			// Removes the lines from the chart; the properties keep their objects, which
			// DrawStartStopExpiry and the culture handler still read.
			if (TrendLineStart != null)
			{
				_stockChartX.RemoveObject(TrendLineStart);
			}
			if (TrendLineStop != null)
			{
				_stockChartX.RemoveObject(TrendLineStop);
			}
			if (TrendLineExpiry != null)
			{
				_stockChartX.RemoveObject(TrendLineExpiry);
			}
		}

		/// <summary>
		/// Draws Start-Stop-Expiry Lines
		/// </summary>
		/// <param name="dtStart"></param>
		/// <param name="dtStop"></param>
		/// <param name="dtExpiry"></param>
		private void DrawStartStopExpiry(DateTime? dtStart = null, DateTime? dtStop = null, DateTime? dtExpiry = null)
		{
			// Any exception, including a failed field lookup, is swallowed, leaving whatever lines
			// were drawn before it.
			try
			{
				// Draws the vertical start, stop and expiry lines for the times given; a null
				// time, or one with no timestamp on the chart (index -1), leaves that line
				// untouched. Each label array is false, true and the localized text twice, the
				// layout the culture handler expects.
				var cc = Brushes.DarkGray;
				var startTimestampIndex = -1;
				var stopTimestampIndex = -1;
				var expiryTimestampIndex = -1;

				if (dtStart.HasValue)
					startTimestampIndex = _stockChartX.GetTimeStampIndex(dtStart.Value);
				if (dtStop.HasValue)
					stopTimestampIndex = _stockChartX.GetTimeStampIndex(dtStop.Value);
				if (dtExpiry.HasValue)
					expiryTimestampIndex = _stockChartX.GetTimeStampIndex(dtExpiry.Value);

				object[] arrStart = { false, true, Localization.GetUIString("START"), Localization.GetUIString("START") };
				object[] arrStop = { false, true, Localization.GetUIString("STOP"), Localization.GetUIString("STOP") };
				object[] arrExpiry = { false, true, Localization.GetUIString("EXPIRY"), Localization.GetUIString("EXPIRY") };


				//Start
				if (startTimestampIndex != -1)
				{
					if (TrendLineStart != null)
					{
						_stockChartX.RemoveObject(TrendLineStart);
					}

					// Each line gets a fresh GUID name, is not selectable and replaces any earlier
					// line of its kind.
					TrendLineStart = (VerticalLine)(_stockChartX.CreateLineStudy(LineStudy.StudyTypeEnum.VERTICALLINE, Guid.NewGuid().ToString(), cc, 0, arrStart));
					TrendLineStart.Selectable = false;
					TrendLineStart.SetXYValues(0, 0, startTimestampIndex, 0.0);
				}

				//Stop
				if (stopTimestampIndex != -1)
				{
					if (TrendLineStop != null)
					{
						_stockChartX.RemoveObject(TrendLineStop);
					}

					TrendLineStop = (VerticalLine)(_stockChartX.CreateLineStudy(LineStudy.StudyTypeEnum.VERTICALLINE, Guid.NewGuid().ToString(), cc, 0, arrStop));
					TrendLineStop.Selectable = false;
					TrendLineStop.SetXYValues(0, 0, stopTimestampIndex, 0.0);
					// Reads a TextBlock field of VerticalLine by the name given and moves the stop
					// label 20 units down; the start and expiry labels keep their margins.
					var txt = (TextBlock)GetInstanceField(typeof(VerticalLine), TrendLineStop, "Ⴀ");
					txt.Margin = new Thickness(0, 20, 0, 0);
				}

				//Expiry
				if (expiryTimestampIndex != -1)
				{
					if (TrendLineExpiry != null)
					{
						_stockChartX.RemoveObject(TrendLineExpiry);
					}

					TrendLineExpiry = (VerticalLine)(_stockChartX.CreateLineStudy(LineStudy.StudyTypeEnum.VERTICALLINE, Guid.NewGuid().ToString(), cc, 0, arrExpiry));
					TrendLineExpiry.Selectable = false;
					TrendLineExpiry.SetXYValues(0, 0, expiryTimestampIndex, 0.0);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Returns the value of the single field on the type with that name and of type TextBlock,
		/// public or not, instance or static; no match or several matches make Single throw.
		/// </summary>
		private static object GetInstanceField(Type type, VerticalLine instance, string fieldName)
		{
			const System.Reflection.BindingFlags bindFlags = System.Reflection.BindingFlags.Instance |
				System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public |
				System.Reflection.BindingFlags.NonPublic;

			var field = from x in type.GetFields(bindFlags)
						where x.Name == fieldName && x.FieldType == typeof(TextBlock)
						select x;

			return field.Single().GetValue(instance);
		}

		/// <summary>
		/// Draw trade action data marker
		/// </summary>
		/// <param name="dateTime"></param>
		/// <param name="strike"></param>
		/// <param name="isCall"></param>
        /// <param name="brushResourceName"></param>
        /// 
        /// This function cannot be allowed to run parallel to itself due to the problems it causes with
        /// other graph operations such as switching assets before a trade is complete. Therefore it is locked.
		private List<LineStudy> DrawTradeActionDM(DateTime dateTime, float strike, bool isCall, string brushResourceName = "BlueFontBrush")
		{
			// Draws a dotted horizontal line at the strike and a call or put text marker at the
			// trade time, returning both so the caller can remove them together. The time and the
			// selected candle width in seconds go to CommonServices.Round to line the marker up
			// with a candle, so a width must be selected.
			lock (GraphUpdateLock)
			{
				_stockChartX.Update();

				var horizontalline = (HorizontalLine)_stockChartX.CreateLineStudy(LineStudy.StudyTypeEnum.HORIZONTALLINE, Guid.NewGuid().ToString(), (SolidColorBrush)this.FindResource(brushResourceName), 0);
				horizontalline.ValuePresenterAlignment = LineStudy.ValuePresenterAlignmentType.RightBottom;
				horizontalline.LineStudyValue = new CustomHorLineValueGetter();
				horizontalline.Selectable = false;
				horizontalline.StrokeType = LinePattern.Dot;
				horizontalline.StrokeThickness = 1;
				horizontalline.SetXYValues(strike, strike, strike, strike);			
                
				var linestudyType = LineStudy.StudyTypeEnum.USERTEXT;			
				string linestudylabel = linestudyType.ToString();			
				var linestudyArgs = new TradeActionDataMarker[]{new TradeActionDataMarker(isCall)};
				var userText = _stockChartX.CreateLineStudy(linestudyType, linestudylabel, Brushes.Red, 0, linestudyArgs);

				var timestampIndex = _stockChartX.GetTimeStampIndex(General.Common.CommonServices.Round(dateTime, TimeSpan.FromSeconds(
                        ((KeyValuePair<int, string>)cboCandleWidths.SelectedItem).Key)));
				var yStep = _stockChartX.GetPanelByIndex(0).CurrentYScaleStep;

				userText.SetXYValues(timestampIndex, strike, timestampIndex, strike);
				userText.Selectable = false;

				_stockChartX.Update();
                return new List<LineStudy>() { horizontalline, userText };
			}
		}

		/// <summary>
		/// Removes Tradeaction Data Marker (DrawTradeActionDM is drawn from 2 LineStudies
		/// The one, called 'horizontalline' is already gotten through the 'linestudy' var
		/// </summary>
		/// <param name="linestudy"></param>
		/// <remarks>		
		/// This function cannot be allowed to run parallel to itself due to the problems it causes with
        /// other graph operations such as switching assets before a trade is complete. Therefore it is locked.		
		/// </remarks>
		private void RemoveTradeActionDM(LineStudy linestudy)
        {
            // Null entries are skipped; the lock keeps removals from interleaving with marker
            // drawing.
            lock (GraphUpdateLock)
            {
                if (linestudy != null)
                {
                    _stockChartX.RemoveObject(linestudy);
                }
            }
        }

        /// <summary>
        /// Removes Drawing Tool Lines From Graph
        /// </summary>
        private void RemoveDrawingToolLines()
        {
            // Only TRENDLINE studies go; horizontal and Fibonacci tools, the vertical
            // start/stop/expiry lines and trade markers are other study types and stay. The list
            // is copied before removal so the collection is not changed while enumerated.
            var linePoints = _stockChartX.LineStudiesCollection.Where(lineStudy => lineStudy.StudyType == LineStudy.StudyTypeEnum.TRENDLINE).ToList();
            lock (GraphUpdateLock)
            {
                foreach (var linePoint in linePoints)
                {
                    _stockChartX.RemoveObject(linePoint);
                }
            }
        }

        #endregion

        #region UI Events

        /// <summary>
        /// Key up
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_KeyUp(object sender, KeyEventArgs e)
        {
            // Delete removes one line study, the last selected one found in the collection.
            if (e.Key == Key.Delete)
            {
                LineStudy lineToDelete;

                lock (GraphUpdateLock)
                {
                    lineToDelete = null;
                    foreach (var study in _stockChartX.LineStudiesCollection)
                    {
                        if (study.Selected)
                        {
                            lineToDelete = study;
                        }
                    }

                    if (lineToDelete != null)
                    {
                        _stockChartX.RemoveObject(lineToDelete);
                    }
                }
            }
        }
        
        /// <summary>
        /// When mouse scrolling on candle graph
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _stockChartX_OnMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            // Ctrl with the wheel zooms: wheel up scrolls one record left and zooms in only while
            // more than seven records span the view, wheel down zooms out. Without Ctrl nothing is
            // done here.
            if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)))
            {
                if (e.Delta > 0)
                {
                    _stockChartX.ScrollLeft(1);
					if (_stockChartX.LastVisibleRecord - _stockChartX.FirstVisibleRecord > 7)
						_stockChartX.ZoomIn(2);
                }
                else if (e.Delta < 0)
                {
                    _stockChartX.ZoomOut(2);
                }
            }
        }

        /// <summary>
        /// Combobox - Option Type Selection Changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cboOptionType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Used only when the option type is cleared: refills every picker and then the box is
            // dropped.
            Action updateComboBoxes = delegate
            {
                if (ApplicationContext.Current.Settings.MultiOptionModeEnabled)
                {
                    cboOptionType.ItemsSource = tradeBoxRepository.GetTypesGroupedView();
                    cboOptionType.SelectedItem = null;
                }
                else
                {
                    var tradeBoxTypesCollection = ApplicationContext.Current.Settings.IsNhlModeEnabled
                        ? new List<ETradeBoxType> { ETradeBoxType.NewHighLow } : new List<ETradeBoxType> { ETradeBoxType.HighLow };
                    cboOptionType.ItemsSource = tradeBoxTypesCollection;
                    cboOptionType.SelectedItem = tradeBoxTypesCollection[0];
                }

                object temp = cboAssets.SelectedItem;
                cboAssets.ItemsSource = tradeBoxRepository.GetAssetNamesGroupedView();
                cboAssets.SelectedItem = temp;

                cboDurations.ItemsSource = null;
            };

            // With type and asset chosen, the preferred box for them becomes the model's box and
            // loads through ModelPropertyChanged. If none exists, the type stays selected and
            // assets are filtered to that type. With no asset yet, only the asset list is
            // filtered.
            if (cboOptionType.SelectedItem != null)
                {
                    ETradeBoxType optionType = (ETradeBoxType)cboOptionType.SelectedItem;

                    if (cboAssets.SelectedItem != null)
                    {
                        var box = tradeBoxRepository.GetPreferredTradeBox(optionType, (string) cboAssets.SelectedItem,
                                                                          AppController.AppModel.UsedOptionInstances);

                        this.Model.TradeBox = box;

                        if (box == null)
                        {
                            //Try to restore
                            cboOptionType.SelectedItem = optionType;
                            cboAssets.ItemsSource = tradeBoxRepository.GetAssetNamesGroupedView(optionType);
                        }

                        AppController.Services.Tracker.TrackGraphDropDownUse("Assets");
                    }
                    else if (cboAssets.SelectedItem == null)
                    {
                        cboAssets.ItemsSource = tradeBoxRepository.GetAssetNamesGroupedView(optionType);
                    }
                }
                else
                {
                    UpdateComboBoxesAction(updateComboBoxes);
                    this.Model.TradeBox = null;
                }
            
        }

        /// <summary>
        /// Combo box - Select Currency Changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cboAssets_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Used when the asset is cleared: all pickers are refilled and cleared, and the box
            // then becomes null.
            Action updateComboBoxes = delegate
            {
                object temp = cboOptionType.SelectedItem;
                cboOptionType.ItemsSource = tradeBoxRepository.GetTypesGroupedView();
                cboOptionType.SelectedItem = temp;

                cboAssets.ItemsSource = tradeBoxRepository.GetAssetNamesGroupedView();

                cboDurations.ItemsSource = null;

                cboOptionType.SelectedItem = null;
                cboAssets.SelectedItem = null;
            };

            // A chosen asset with a chosen type loads the preferred box; an asset without a type
            // leaves the graph with no box.
            if (cboAssets.SelectedItem == null)
            {
                UpdateComboBoxesAction(updateComboBoxes);
            }
            else if (cboOptionType.SelectedItem != null)
            {
                ETradeBoxType selectedOptionType = (ETradeBoxType) cboOptionType.SelectedItem;
                this.Model.TradeBox = tradeBoxRepository.GetPreferredTradeBox(selectedOptionType,
                                                                              (string) cboAssets.SelectedItem,
                                                                              AppController.AppModel.
                                                                                  UsedOptionInstances);
                AppController.Services.Tracker.TrackGraphDropDownUse("Assets");
                return;
            }
            this.Model.TradeBox = null;
        }

        /// <summary>
        /// Combobox - Durations Selection Changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cboDurations_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Duration entries are the trade boxes themselves, so the selection becomes the
            // model's box as is.
            this.Model.TradeBox = (TradeBoxBasic)cboDurations.SelectedItem;
            AppController.Services.Tracker.TrackGraphDropDownUse("Durations");
        }

        /// <summary>
        /// update action with option boxes binded/unbinded
        /// </summary>
        /// <param name="action"></param>
        private void UpdateComboBoxesAction(Action action)
        {
            // Detaches the four selection handlers while the action rewrites items and selections,
            // so those changes load no box and rebind no candles, and reattaches them in finally
            // even if the action throws. The first call is what attaches them.
            try
            {
                if (comboBoxesBinded)
                    UnbindComboBoxes();
                comboBoxesBinded = false;

                action();
            }
            finally
            {
                if (!comboBoxesBinded)
                    BindComboBoxes();
                comboBoxesBinded = true;
            }
        }

        /// <summary>
        /// Set user selected values into combo boxes
        /// </summary>
        private void SetComboBoxes()
        {
            // Mirrors Model.TradeBox in the pickers: with no box the lists reset; in multi-option
            // mode type, asset and duration are all selected; in single mode only asset and
            // duration are, the type list being fixed.
            Action updateComboBoxes = delegate
                {
                    if (Model.TradeBox == null)
                    {
                        cboAssets.ItemsSource = tradeBoxRepository.GetAssetNamesGroupedView();
                        cboDurations.ItemsSource = null;
                        cboAssets.SelectedItem = null;

                        if (ApplicationContext.Current.Settings.MultiOptionModeEnabled)
                            cboOptionType.SelectedItem = null;
                    }
                    else
                    {
                        if (ApplicationContext.Current.Settings.MultiOptionModeEnabled)
                        {
                            var optionTypeGroups = tradeBoxRepository.GetTypesGroupedView(Model.TradeBox.AssetName);
                            cboOptionType.ItemsSource = optionTypeGroups;
                            cboOptionType.SelectedItem = Model.TradeBox.TradeBoxType;

                            var cboAssetsGroups = tradeBoxRepository.GetAssetNamesGroupedView(Model.TradeBox.TradeBoxType);
                            cboAssets.ItemsSource = cboAssetsGroups;
                            cboAssets.SelectedItem = Model.TradeBox.AssetName;

                            var durationsView = tradeBoxRepository.GetTradeBoxDurationsView(Model.TradeBox.TradeBoxType, Model.TradeBox.AssetName);
                            cboDurations.ItemsSource = durationsView;
                            cboDurations.SelectedItem = Model.TradeBox;
                        }
                        else
                        {
                            var cboAssetsGroups = tradeBoxRepository.GetAssetNamesGroupedView(Model.TradeBox.TradeBoxType);
                            cboAssets.ItemsSource = cboAssetsGroups;
                            cboAssets.SelectedItem = Model.TradeBox.AssetName;

                            var durationsView = tradeBoxRepository.GetTradeBoxDurationsView(Model.TradeBox.TradeBoxType, Model.TradeBox.AssetName);
                            cboDurations.ItemsSource = durationsView;
                            cboDurations.SelectedItem = Model.TradeBox;
                        }
                    }
                };

            UpdateComboBoxesAction(updateComboBoxes);
        }

        private void BindComboBoxes()
        {
            cboOptionType.SelectionChanged += cboOptionType_SelectionChanged;
            cboAssets.SelectionChanged += cboAssets_SelectionChanged;
            cboDurations.SelectionChanged += cboDurations_SelectionChanged;
            cboCandleWidths.SelectionChanged += cboCandleWidths_SelectionChanged;
        }

        private void UnbindComboBoxes()
        {
            cboOptionType.SelectionChanged -= cboOptionType_SelectionChanged;
            cboAssets.SelectionChanged -= cboAssets_SelectionChanged;
            cboDurations.SelectionChanged -= cboDurations_SelectionChanged;
            cboCandleWidths.SelectionChanged -= cboCandleWidths_SelectionChanged;
        }

        /// <summary>
        /// Combobox - Draw Selection Changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cboDrawingTools_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Starts drawing with the picked tool and reports the drop-down use.
            InitDrawingTool();
            AppController.Services.Tracker.TrackGraphDropDownUse("Drawing tools");
        }

        /// <summary>
        /// Combobox - Indicator Selection Changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cboIndicators_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Works as a toggle: picking an entry flips its selected state and adds or removes
            // that indicator, then clears the selection. IsIndicatorInProgress and the null check
            // stop that clearing from toggling again. Nothing happens until candles are loaded.
            if (!IsIndicatorInProgress && IsOptionInstanceLoaded && cboIndicators.SelectedItem != null)
            {
                IsIndicatorInProgress = true;
                
                try
                {
                    SelectableObject<IndicatorParameters> selectedIndicator = cboIndicators.SelectedItem as SelectableObject<IndicatorParameters>;
                    selectedIndicator.IsSelected = !selectedIndicator.IsSelected;

                    IndicatorParameters indicator = selectedIndicator.ObjectData;

                    if (selectedIndicator.IsSelected)
                    {
                        AddIndicator(indicator);
                    }
                    else
                    {
                        RemoveIndicator(indicator);
                    }
                }
                finally
                {
                    IsIndicatorInProgress = false;
                    cboIndicators.SelectedItem = null;
                }
            }
        }

        /// <summary>
        /// Event handler for candle width selection change
        /// </summary>
        private void cboCandleWidths_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A change made while the drop-down is open counts as the user's choice and survives a
            // reload of the same asset.
            var combobox = (ComboBox)sender;
            if (combobox.IsDropDownOpen)
                candleWidthsIsUserSelected = true;

            //To skip binding on options box load
            if (Model != null && Model.TradeBox != null && cboCandleWidths.SelectedItem != null)
            {
                // Stores the width in the model, resets the Y scale and rebinds candles at that
                // width. A null selection, such as the -1 reset, does nothing.
                Model.CandleWidth = ((KeyValuePair<int, string>)cboCandleWidths.SelectedItem).Key;
                
                _stockChartX.ResetYScale(0);                
                BindCandlesToGraph();

                AppController.Services.Tracker.TrackGraphDropDownUse("Candles width");
            }
        }

        /// <summary>
        /// Combobox - Graph Type Selection Changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cboGraphType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Sets IsMountainMode on the model; ModelPropertyChanged then restyles the series, and
            // its reselection of the same combo item is no further change.
            if (this.Model == null)
                return;

            var selectedComboboxItem = (ComboBoxItem)cboGraphType.SelectedItem;

            if (selectedComboboxItem == cbiCandles)
            {
                this.Model.IsMountainMode = false;
                AppController.Services.Tracker.TrackGraphDropDownUse("Type-Candles");
            }
            else if (selectedComboboxItem == cbiMountain)
            {
                this.Model.IsMountainMode = true;
                AppController.Services.Tracker.TrackGraphDropDownUse("Type-Mountain");
            }
        }

        /// <summary>
        /// Sets mountain mode
        /// </summary>
        private void SetMountainMode()
        {
            // Mountain mode draws every series in one colour as lines, sets the graph type combo
            // to match and scrolls one record right.
            if (GraphOhlcSeries != null)
            {
                var color = (Color)this.FindResource("ChartMountainSeriesColor");

                GraphOhlcSeries[0].StrokeColor = color;
                GraphOhlcSeries[1].StrokeColor = color;
                GraphOhlcSeries[2].StrokeColor = color;
                GraphOhlcSeries[3].StrokeColor = color;
                GraphOhlcSeries[3].UpColor = color;
                GraphOhlcSeries[3].DownColor = color;
            }

            cboGraphType.SelectedItem = cbiMountain;
            SetGraphLineMode();
            if (_stockChartX != null)
                _stockChartX.ScrollRight(1);
        }

        /// <summary>
        /// Sets candles mode
        /// </summary>
        private void SetCandlesMode()
        {
            // Candles mode uses the up colour for strokes and separate up and down colours on
            // series 3, drawn as OHLC.
            if (GraphOhlcSeries != null)
            {
                var color = (Color)this.FindResource("ChartCandlesUpSeriesColor");

                GraphOhlcSeries[0].StrokeColor = color;
                GraphOhlcSeries[1].StrokeColor = color;
                GraphOhlcSeries[2].StrokeColor = color;
                GraphOhlcSeries[3].StrokeColor = color;
                GraphOhlcSeries[3].UpColor = (Color)this.FindResource("ChartCandlesUpSeriesColor");
                GraphOhlcSeries[3].DownColor = (Color)this.FindResource("ChartCandlesDownSeriesColor");
            }

            cboGraphType.SelectedItem = cbiCandles;
            SetGraphCandlesMode();
            _stockChartX.ScrollRight(1);
        }
        #endregion 

        #region User Control Events

        /// <summary>
        /// User control - Update
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (OnFocusReceived != null)
            {
                OnFocusReceived(this, EventArgs.Empty);
            }
        }
       #endregion


        /// <summary>
        /// Hands the buy result and message to the current invest control; both buy paths call it
        /// on the UI thread.
        /// </summary>
        private void FinishInvest(bool isSuccess, string message)
        {
            OptionInvestControl.FinishInvest(isSuccess, message);
        }

        /// <summary>
        /// Maximize button click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnMaximizeGraph_Click(object sender, RoutedEventArgs e)
        {
            // Reports the model's current maximized state; the host decides what to toggle.
            AppController.Services.TBTracker.TrackGraphClick("Maximize");
            if (this.OnMaximizeChange != null)
            {
                this.OnMaximizeChange(this.Model.GraphLocation, this.Model.IsMaximized);
            }
        }

        /// <summary>
        /// Used to show or hide indicators on the graph
        /// </summary>
        /// <param name="isVisible"></param>
        private void SetIndicatorsVisibility(bool isVisible)
        {
            // Opacity 0 hides an indicator without removing it.
            foreach (var indicator in _stockChartX.IndicatorsCollection)
            {
                indicator.Opacity = isVisible ? 1 : 0;
            }
        }

        /// <summary>
        /// Indicator dialog - Cancel clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _stockChartX_IndicatorDialogCancel(object sender, EventArgs e)
        {
            // Cancelling the dialog of an indicator not yet tracked unchecks its entry in the
            // indicator combo.
            Indicator ind = sender as Indicator;

            if (!CurrentIndicators.Contains(ind))
            {
                ObservableCollection<SelectableObject<IndicatorParameters>> source =
                    (this.cboIndicators.ItemsSource as ObservableCollection<SelectableObject<IndicatorParameters>>);

                SelectableObject<IndicatorParameters> selected = source.FirstOrDefault(i => i.ObjectData.IndicatorType == ind.IndicatorType);
                selected.IsSelected = false;
            }
        }

        /// <summary>
        /// Indicator dialog - OK clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _stockChartX_IndicatorDialogOk(object sender, EventArgs e)
        {
            Indicator ind = sender as Indicator;

            // A newly confirmed indicator on its own panel replaces the tracked indicators there
            // and unchecks their entries; indicators on panel 0 are not replaced. MACD also gets a
            // tracked histogram on the same panel that copies each MACD parameter.
            if (!CurrentIndicators.Contains(ind))
            {
                if (ind.Panel.Index != 0)
                {
                    //remove prev. indicator!
                    lock (GraphUpdateLock)
                    {
                        foreach (Indicator i in CurrentIndicators.Where(i => i.Panel.Index == ind.Panel.Index).ToList())
                        {
                            if (i != ind)
                            {
                                _stockChartX.RemoveSeries(i);
                                RemoveIndicatorSelection(i);
                            }
                        }

                        CurrentIndicators.RemoveAll(i => i.Panel.Index == ind.Panel.Index);
                        _stockChartX.Update();
                    }
                }

                CurrentIndicators.Add(ind);

                //Add extra indicator for MACD
                if (ind.IndicatorType == IndicatorType.MACD)
                {
                    lock (GraphUpdateLock)
                    {
                        Indicator i = _stockChartX.AddIndicator(IndicatorType.MACD_Histogram, "MACD Histogram", ind.Panel, false);
                        i.Selectable = false;

                        for (int para = 0; para < ind.IndicatorParams.Count; para++)
                        {
                            object val = ind.GetParameterValue(para);
                            i.SetParameterValue(para, val);
                        }
                        i.StrokeColor = ((SolidColorBrush)this.FindResource("DarkGrayFontBrush")).Color;
                        CurrentIndicators.Add(i);


                        ind.LinkedSeries.First().StrokeColor = (Color)this.FindResource("ChartIndicatorMacdStrokeColor");
                        _stockChartX.Update();
                    }
                }
            }
        }

        /// <summary>
        /// Remove inductor
        /// </summary>
        /// <param name="indicator"></param>
        public void RemoveIndicator(IndicatorParameters indicator)
        {
            // Removes the first tracked indicator of the type; removing MACD also removes its
            // tracked histogram.
            if (CurrentIndicators.Exists(i => i.IndicatorType == indicator.IndicatorType))
            {
                Indicator ind = CurrentIndicators.First(i => i.IndicatorType == indicator.IndicatorType);

                if (ind != null)
                {
                    _stockChartX.RemoveSeries(ind);
                    CurrentIndicators.Remove(ind);

                    //Remove extra indicator from MACD
                    if (ind.IndicatorType == IndicatorType.MACD)
                    {
                        Indicator i = CurrentIndicators.First(j => j.IndicatorType == IndicatorType.MACD_Histogram);
                        if (i != null)
                        {
                            _stockChartX.RemoveSeries(i);
                            CurrentIndicators.Remove(i);
                        }
                    }

                    _stockChartX.Update();

                    AppController.Services.Tracker.TrackGraphIndicatorRemove(indicator.IndicatorType.ToString());
                }
            }
        }

        /// <summary>
        /// Unchecks every combo entry of the indicator's type.
        /// </summary>
        private void RemoveIndicatorSelection(Indicator ind)
        {
            ObservableCollection<SelectableObject<IndicatorParameters>> source =
                this.cboIndicators.ItemsSource as ObservableCollection<SelectableObject<IndicatorParameters>>;

            foreach (SelectableObject<IndicatorParameters> selected in source.Where(i => i.ObjectData.IndicatorType == ind.IndicatorType))
            {
                selected.IsSelected = false;
            }
        }
        
        /// <summary>
        /// Add indicator
        /// </summary>
        /// <param name="indicator"></param>
        public void AddIndicator(IndicatorParameters indicator)
        {
			// Needs a loaded option instance. Overlays go on the main panel; others get a new
			// panel until three panels exist, then alternate between panels 1 and 2. With only the
			// main panel present, the first two oscillators create panels 1 and 2, the third uses
			// panel 1 and the fourth panel 2. A type already on the chart gets its count appended,
			// so the second gets suffix 1.
			if (this.Model.OptionInstanceId > 0)
			{
				lock (GraphUpdateLock)
				{
					int cnt = _stockChartX.GetIndicatorCountByType(indicator.IndicatorType);
					string name = indicator.IndicatorRealName + (cnt > 0 ? cnt.ToString() : string.Empty);

					var panel = _stockChartX.GetPanelByIndex(0);
					if (!_stockChartX.IsOverlayIndicator(indicator.IndicatorType))
					{
						if (_stockChartX.PanelsCount > 2)
						{
							panel = _stockChartX.GetPanelByIndex(ForNewIndicatorPanelIndex);
							var a = _stockChartX.AddIndicator(indicator.IndicatorType, name, panel, true);
							a.Selectable = false;

							ForNewIndicatorPanelIndex++;
							if (ForNewIndicatorPanelIndex > 2)
							{
								ForNewIndicatorPanelIndex = 1;
							}
						}
						else
						{
							ForNewIndicatorPanelIndex = 1;
							panel = _stockChartX.AddChartPanel();
							InitPanel(panel, true);

							var a = _stockChartX.AddIndicator(indicator.IndicatorType, name, panel, true);
							a.Selectable = false;
						}
					}
					else
					{
						if (panel != null)
						{
							var a = _stockChartX.AddIndicator(indicator.IndicatorType, name, panel, false);
							a.Selectable = false;

							CurrentIndicators.RemoveAll(i => i.Name == name);
						}
					}

					_stockChartX.Update();

					AppController.Services.Tracker.TrackGraphIndicatorAdd(indicator.IndicatorType.ToString());
					AppController.Services.TBTracker.TrackGraphIndicatorAdd("Indicator: " + indicator.IndicatorType.ToString());
				}
			}
        }


        /// <summary>
        /// Add a trade action data marker to the graph.
        /// </summary>
        /// <param name="tradeAction"></param>
        private void AddTradeAction(TradeActionBasic tradeAction)
        {
            // Queued on the dispatcher and applied only to the shown instance after its candles
            // loaded; the payout is recomputed for every such event.
            General.Common.CommonServices.BeginSafeInvoke(this.Dispatcher, () =>
			{
				if (tradeAction.OptionInstanceID == this.Model.OptionInstanceId && this.IsOptionInstanceLoaded)
				{
					UpdateCurrentPayout();

					// A marker is drawn once per trade action ID and only for Opened actions.
					// Duplicate add events are ignored.
					if (!TradeActionDataMarkers.ContainsKey(tradeAction.TradeActionID)
						&& tradeAction.Status == ETradeOpenStatus.Opened)
					{
						TradeActionDataMarkers.Add(tradeAction.TradeActionID, DrawTradeActionDM(tradeAction.TradingTime, Convert.ToSingle(tradeAction.TradingStrike, CultureInfo.InvariantCulture), tradeAction.InvestType == EInvestType.Up, "BlueFontBrush"));

						// RangeHighLow actions get a second marker at the additional strike with
						// the opposite direction, stored under the same ID so both are removed
						// together.
						if (tradeAction.OptionType == ETradeBoxType.RangeHighLow)
						{
							List<LineStudy> additionalRangeUserTexts = DrawTradeActionDM(tradeAction.TradingTime, Convert.ToSingle(tradeAction.AdditionalStrike, CultureInfo.InvariantCulture), !(tradeAction.InvestType == EInvestType.Up));
							foreach (LineStudy userText in additionalRangeUserTexts)
							{
								TradeActionDataMarkers[tradeAction.TradeActionID].Add(userText);
							}
						}
					}
				}
			});
        }

		/// <summary>
		/// Update a specific trade action in the graph
		/// </summary>
		/// <param name="tradeAction"></param>
        private void UpdateTradeAction(TradeActionBasic tradeAction)
        {
			General.Common.CommonServices.BeginSafeInvoke(this.Dispatcher, () =>
			{
				if (tradeAction.OptionInstanceID == this.Model.OptionInstanceId && this.IsOptionInstanceLoaded)
				{
					UpdateCurrentPayout();

					if (TradeActionDataMarkers.ContainsKey(tradeAction.TradeActionID))
					{
						// A trade that is no longer Opened loses its markers, and its entry is
						// removed so that it could be drawn again later.
						if (tradeAction.Status != ETradeOpenStatus.Opened)
						{
							foreach(var dm in TradeActionDataMarkers[tradeAction.TradeActionID])
								RemoveTradeActionDM(dm);

							TradeActionDataMarkers.Remove(tradeAction.TradeActionID);
						}
					}
				}
			});
        }

        /// <summary>
        /// Deletes a specific tradeaction from the graph
        /// </summary>
        /// <param name="tradeAction"></param>
        private void DeleteTradeAction(TradeActionBasic tradeAction)
        {
            // Drops all markers of a deleted action; unlike add and update this runs without a
            // dispatcher hop.
            if (tradeAction.OptionInstanceID != Model.OptionInstanceId || !IsOptionInstanceLoaded)
                return;

            UpdateCurrentPayout();

            if (TradeActionDataMarkers.ContainsKey(tradeAction.TradeActionID))
            {
                foreach (var tradeActionDM in TradeActionDataMarkers[tradeAction.TradeActionID])
                    RemoveTradeActionDM(tradeActionDM);

                TradeActionDataMarkers.Remove(tradeAction.TradeActionID);
            }
        }

		/// <summary>
		/// Updates current payout
		/// </summary>
		private void UpdateCurrentPayout()
		{
            if (this.Model.TradeBox == null)
                return;

            var tradeActionUnclosedCollection = tradeActions.Items.Where(x => x.OptionInstanceID == this.Model.OptionInstanceId && x.Status == ETradeOpenStatus.Opened).ToArray();
            // The payout is shown only when exactly one Opened trade exists for this option
            // instance. With none or several, it is 0.
            this.Model.CurrentPayout = tradeActionUnclosedCollection.Length == 1 ? tradeActionUnclosedCollection[0].IncomeAmount : 0;
		}



        /// <summary>
        /// Event handler for mouse down
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Graph_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Event handler for mouse move
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Graph_MouseMove(object sender, MouseEventArgs e)
        {
        }


        /// <summary>
        /// Event handler - User control drag enter
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_DragEnter(object sender, DragEventArgs e)
        {
            // The drop hint shows only for the three known data formats; anything else restores
            // the chart and refuses the drop.
            if(e.Data.GetDataPresent("ListViewNodeDataFormat") == false
				&& e.Data.GetDataPresent("CurrentOptionInstanceID") == false
                && e.Data.GetDataPresent("TradeBoxData") == false)
            {
                PanelDragDrop.Visibility = Visibility.Collapsed;
                chartGrid.Visibility = Visibility.Visible;
                e.Effects = DragDropEffects.None;
            }
            else
            {
                bool actDragEnabled = true;

                if(e.Data.GetDataPresent("CurrentOptionInstanceID") == true)
                {
                    object data = e.Data.GetData("CurrentOptionInstanceID");
                    
                    // The option instance data is a semicolon-separated string whose first field
                    // is the ID, so 42;x gives 42. Dragging the instance already shown leaves the
                    // chart visible.
                    int optionInstanceId = Int32.Parse(data.ToString().Split(';')[0]);

                    if(optionInstanceId == this.Model.OptionInstanceId)
                    {
                        actDragEnabled = false;
                    }
                }

                if (actDragEnabled == true)
                {
                    PanelDragDrop.Visibility = Visibility.Visible;
                    chartGrid.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Event handler - User control drop
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Drop(object sender, DragEventArgs e)
        {
            // A list node drop loads the preferred box for the dropped type and asset, which can
            // differ from the dropped box; a TradeBoxData drop below uses the dropped box as is.
            if (e.Data.GetDataPresent("ListViewNodeDataFormat") == true)
            {
                PanelDragDrop.Visibility = Visibility.Collapsed;
                chartGrid.Visibility = Visibility.Visible;
                object data = e.Data.GetData("ListViewNodeDataFormat");
                var tradeBoxData = data as TradeBoxBasic;

                if (tradeBoxData == null)
                    return;

                var dataOption = tradeBoxRepository.GetPreferredTradeBox(tradeBoxData.TradeBoxType, tradeBoxData.AssetName, AppController.AppModel.UsedOptionInstances);
                if (dataOption == null)
                    return;

                this.Model.TradeBox = dataOption;
                AppController.Services.Tracker.TrackTradeBoxDragnDrop(dataOption.AssetName);
            }
            else if(e.Data.GetDataPresent("TradeBoxData") == true)
            {
                PanelDragDrop.Visibility = Visibility.Collapsed;
                chartGrid.Visibility = Visibility.Visible;
                object data = e.Data.GetData("TradeBoxData");
                var tradeBoxData = data as TradeBoxBasic;

                if (tradeBoxData == null)
                    return;

                this.Model.TradeBox = tradeBoxData;
                AppController.Services.Tracker.TrackTradeBoxDragnDrop(tradeBoxData.AssetName);
            }
        }

        /// <summary>
        /// Event handler - User control drag leave
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_DragLeave(object sender, DragEventArgs e)
        {
			// With no loaded instance and before the first load is recorded, the drop hint stays
			// up.
			if (this.Model.OptionInstanceId > 0 || Properties.Settings.Default.AfterFirstLoad)
			{
				PanelDragDrop.Visibility = Visibility.Collapsed;
				chartGrid.Visibility = Visibility.Visible;
			}
        }

        /// <summary>
        /// Each listed buy error maps to the UI string of the same name, NoError to the success
        /// text, and any other code to a generic error text.
        /// </summary>
        private string TranslateBuyError(EErrorBuy errorCode)
        {
            string ret;
			switch (errorCode)
			{
                case EErrorBuy.AccPlayerIsSuspended:
                    ret = Localization.GetUIString("AccPlayerIsSuspended");
                    break;
                case EErrorBuy.MaxLossPerDayExceeded:
                    ret = Localization.GetUIString("MaxLossPerDayExceeded");
                    break;
                case EErrorBuy.TradingNotAllowed:
                    ret = Localization.GetUIString("TradingNotAllowed");
                    break;
                case EErrorBuy.InvalidTradeActionID:
                    ret = Localization.GetUIString("InvalidTradeActionID");
                    break;
                case EErrorBuy.MinMarginTimeToAllowTrade:
                    ret = Localization.GetUIString("MinMarginTimeToAllowTrade");
                    break;
                case EErrorBuy.ExceedMaxMarginToAllowTrade:
                    ret = Localization.GetUIString("ExceedMaxMarginToAllowTrade");
                    break;
                case EErrorBuy.ExceedMaxTraderExposure:
                    ret = Localization.GetUIString("ExceedMaxTraderExposure");
                    break;
                case EErrorBuy.InvalidTradingStrike:
                    ret = Localization.GetUIString("InvalidTradingStrike");
                    break;
                case EErrorBuy.ExceedMaxTradeVolume:
                    ret = Localization.GetUIString("ExceedMaxTradeVolume");
                    break;
                case EErrorBuy.InvestAmountTooLow:
                    ret = Localization.GetUIString("InvestAmountTooLow");
                    break;
                case EErrorBuy.InvestAmountTooHigh:
                    ret = Localization.GetUIString("InvestAmountTooHigh");
                    break;
                case EErrorBuy.NotEnoughMoney:
                    ret = Localization.GetUIString("NotEnoughMoney");
                    break;
                case EErrorBuy.AddTradeActionFailed:
                    ret = Localization.GetUIString("AddTradeActionFailed");
                    break;
                case EErrorBuy.ExceedMaxLosses:
                    ret = Localization.GetUIString("ExceedMaxLosses");
                    break;
                case EErrorBuy.ExceedMaxProfits:
                    ret = Localization.GetUIString("ExceedMaxProfits");
                    break;
                case EErrorBuy.InvestmentOutOfRange:
                    ret = Localization.GetUIString("InvestmentOutOfRange");
                    break;
                case EErrorBuy.ExceedMaxTradeActions:
                    ret = Localization.GetUIString("ExceedMaxTradeActions");
                    break;
                case EErrorBuy.InvalidOptionInstance:
                    ret = Localization.GetUIString("InvalidOptionInstance");
                    break;
                case EErrorBuy.AutInvalidSessionID:
                    ret = Localization.GetUIString("AutInvalidSessionID");
                    break;
                case EErrorBuy.NoError:
                    ret = Localization.GetUIString("InvestWasSuccessful");
                    break;
                default:
                    ret = Localization.GetUIString("ErrorPerformingInvest");
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Main oprion has been changed by updating of connector
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void ModelPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Detached while handling so model changes made here, such as BeginLoadOptionInstance
            // replacing the box or the candle width handler storing a width, do not re-enter;
            // reattached in finally even on failure.
            this.Model.PropertyChanged -= this.ModelPropertyChanged;

            try
            {
                switch (args.PropertyName)
                {
                    case "TradeBox":
                        BeginLoadOptionInstance();
                        break;
                    case "IsMountainMode":
                        if (this.Model.IsMountainMode)
                            SetMountainMode();
                        else
                            SetCandlesMode();
                        break;
                    case "CandleWidth":
                        // A width set on the model selects its combo entry, which rebinds candles
                        // through the selection handler.
                        SetCandleWidth(this.Model.CandleWidth);
                        break;
                }
            }
            finally
            {
                this.Model.PropertyChanged += this.ModelPropertyChanged;
            }
        }

        /// <summary>
        /// Event handler - On chart has been loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _stockChartX_OnChartLoaded(object sender, EventArgs e)
        {
            HideGraphLabel();
        }

        /// <summary>
        /// Event handler - On graph has been scrolled - helper function to enable / disable ending ticker
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _stockChartX_OnChartScroll(object sender, EventArgs e)
        {
            // The tick box is vertical only while the newest record is visible and horizontal once
            // scrolled back; an empty chart is left alone.
            if (_stockChartX.RecordCount == 0)
                return;

            // if scrolled to last visible record, enable indicator
            // otherwise, disable indicator
            GraphOhlcSeries[3].TickBox = _stockChartX.LastVisibleRecord == _stockChartX.RecordCount
                                           ? TickBoxPosition.Vertical
                                           : TickBoxPosition.Horizontal;
        }

        /// <summary>
        /// The drop-down opened handlers report use to TBTracker, while the selection handlers
        /// report to Tracker.
        /// </summary>
        private void cboAssets_DropDownOpened(object sender, EventArgs e)
        {
            AppController.Services.TBTracker.TrackGraphDropDownUse("Assets");
        }

        private void cboOptionType_DropDownOpened(object sender, EventArgs e)
        {
            AppController.Services.TBTracker.TrackGraphDropDownUse("Game type");
        }

        private void cboDurations_DropDownOpened(object sender, EventArgs e)
        {
            AppController.Services.TBTracker.TrackGraphDropDownUse("Durations");
        }

        private void cboGraphType_DropDownOpened(object sender, EventArgs e)
        {
            AppController.Services.TBTracker.TrackGraphDropDownUse("Graph type");
        }

        private void cboCandleWidths_DropDownOpened(object sender, EventArgs e)
        {
            AppController.Services.TBTracker.TrackGraphDropDownUse("Candle resolution");
        }

        private void cboDrawingTools_DropDownOpened(object sender, EventArgs e)
        {
            AppController.Services.TBTracker.TrackGraphDropDownUse("Drawing tools");
        }

        private void cboIndicators_DropDownOpened(object sender, EventArgs e)
        {
            AppController.Services.TBTracker.TrackGraphDropDownUse("Indicators");
        }
    }
}
