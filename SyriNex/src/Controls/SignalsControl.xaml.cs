/*
 * Builds one provider model per configured signal provider, loads the user's signal subscriptions
 * asynchronously, and starts the signal service only for subscriptions that have not expired.
 * Incoming signals are passed to the UI thread and inserted at the top of an observable list bound
 * to the list view. A one-second timer, started after the first subscription load, removes signals
 * more than a minute past expiration and shows a warning image when any subscription is close to
 * ending. Later change notifications reload only the changed subscription and start or stop its
 * provider.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

using CA.Framework;
using CA.Framework.Signals;

using General.Common;

using Model;

using SyriNex.BusinessLogic;

using WPFLocalizeExtension.Providers;

namespace SyriNex.Controls
{
    /// <summary> Loads signal subscriptions and shows signals in list </summary>
    public partial class SignalsControl : UserControl
    {
        public delegate bool ButtonSelectPressed(string assetName, DateTime expirationTime);

        public event ButtonSelectPressed OnButtonSelectPressed;

        /// <summary>
        /// Assigned only outside design mode. Incoming subscriptions are matched to these models by
        /// Id.
        /// </summary>
        public readonly ObservableCollection<SignalProviderModel> SignalProviders;
        public readonly ObservableCollection<SignalModel> Signals = new ObservableCollection<SignalModel>();
        /// <summary>
        /// A DispatcherTimer raises Tick on the dispatcher thread, so the Tick handler can change
        /// Signals and warningImage directly.
        /// </summary>
        readonly DispatcherTimer signalListUpdateTimer = new DispatcherTimer(DispatcherPriority.DataBind);
        readonly ISignalProviderService signalsClient;

        public SignalsControl()
        {
            InitializeComponent();

            var translations = ApplicationContext.Current.Settings.Translations;
            // The dictionary name is the configured translations prefix followed by
            // "StringResources". A failure is logged and the control continues with its default
            // resources.
            try { ResxLocalizationProvider.SetDefaultDictionary(this, $"{translations}StringResources"); }
            catch (Exception) { Log.DefaultLogger.LogError($"Missing resources for translations: {translations}"); }

            signalsList.ItemsSource = Signals;
            signalListUpdateTimer.Interval = TimeSpan.FromSeconds(1);
            signalListUpdateTimer.Tick += SignalListUpdateTimerOnTick;

            // In the designer, construction stops here, so SignalProviders stays null and no
            // service is resolved.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            // Select is lazy. The ObservableCollection constructor below runs it, and each
            // provider gets its own copied list of subscription models.
            var r = ApplicationContext.Current.Settings.SignalProviders.Select(
                x => new SignalProviderModel
                {
                    Id = x.Id,
                    Name = x.Name,

                    Subscriptions = x.Subscriptions.Select(y => new SignalSubscriptionModel
                        {
                            Name = y.Name,
                            Price = y.Price,
                            Days = y.Days,
                            SubscribeUrl = y.SubscribeUrl
                        }).ToList(),
                }
                );

            SignalProviders = new ObservableCollection<SignalProviderModel>(r);

            // The session's signal providers; the subscriptions' first load starts them.
            signalsClient = IoC.Resolve<ISignalProviderService>();
            // Handlers are attached before any Start call, so no signal or provider error is
            // raised before the control listens.
            signalsClient.NewSignalsReceived += SignalsClientOnNewSignalsReceived;
            signalsClient.SignalProviderException += SignalsClientOnSignalProviderException;
        }

        private void SignalsControl_OnInitialized(object sender, EventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this)) { return; }

            // The continuation runs on a thread-pool thread. A faulted load passes null, so the
            // service is still initialized, with no providers, and the timer still starts.
            AppController.Services.Trading.LoadSignalSubscriptionsAsync().ContinueWith(t => OnSubscriptionsFirstLoad(t.IsFaulted ? null : t.Result));
        }

        void OnSignalSubscriptionChangeNotification(SignalSubscriptionChanged args)
        {
            AppController.Services.Trading.LoadSignalSubscriptionsAsync(args.ChangedSubscriptionId).ContinueWith(t =>
            {
                if (!t.IsFaulted)
                    OnSubscriptionsUpdate(t.Result);
            });
        }

        private void OnSubscriptionsFirstLoad(SignalSubscriptionResponse signalSubscriptionResponse)
        {
            // Change notifications are hooked only after the first load, so every update runs
            // against providers that Initialize has already set up.
            AppController.Services.Notifications.OnSignalSubscriptionChange += OnSignalSubscriptionChangeNotification;

            var runningSubscriptions = new List<SignalProviderInitData>();
            if (signalSubscriptionResponse != null && signalSubscriptionResponse.Subscriptions != null)
            {
                foreach (var subscription in signalSubscriptionResponse.Subscriptions)
                {
                    // A subscription whose provider Id is not among the configured providers is
                    // ignored.
                    var signalProvider = SignalProviders.FirstOrDefault(x => x.Id == subscription.SignalProvider.Id);

                    if (signalProvider != null)
                    {
                        signalProvider.HasSubscription = true;
                        signalProvider.SubscriptionExpirationDate = subscription.ExpirationDate.ToLocalTime();
                        // An expired subscription still sets HasSubscription true here, so the
                        // expiring check flags it, but its provider is not started.
                        // OnSubscriptionsUpdate instead sets HasSubscription from the expiry.
                        if (subscription.ExpirationDate > DateTime.UtcNow)
                        {
                            runningSubscriptions.Add(ToInitData(subscription));
                        }
                    }
                }
            }

            // Signals flow only for the providers of subscriptions that have not expired.
            signalsClient.Initialize(runningSubscriptions);
            signalsClient.Start();

            // This method runs on a thread-pool thread, so starting the timer is queued to the
            // control's dispatcher.
            CommonServices.BeginSafeInvoke(Dispatcher, () => signalListUpdateTimer.Start());
        }

        private void OnSubscriptionsUpdate(SignalSubscriptionResponse signalSubscriptionResponse)
        {
            if (signalSubscriptionResponse == null || signalSubscriptionResponse.Subscriptions == null) { return; }

            foreach (var subscription in signalSubscriptionResponse.Subscriptions)
            {
                var signalProvider = SignalProviders.FirstOrDefault(x => x.Id == subscription.SignalProvider.Id);

                if (signalProvider != null)
                {
                    // Example: a renewed subscription with a future UTC expiration becomes true
                    // and its provider is started. One already past is set false and stopped.
                    signalProvider.HasSubscription = subscription.ExpirationDate > DateTime.UtcNow;
                    signalProvider.SubscriptionExpirationDate = subscription.ExpirationDate.ToLocalTime();

                    // The provider receives the new settings before it is started or stopped.
                    signalsClient.Update(ToInitData(subscription));
                    if (signalProvider.HasSubscription)
                    {
                        signalsClient.Start(subscription.SignalProvider.Id);
                    }
                    else
                    {
                        signalsClient.Stop(subscription.SignalProvider.Id);
                    }
                }
            }
        }

        /// <summary>
        /// The settings of a subscription's signal provider, as the signal providers take them.
        /// </summary>
        static SignalProviderInitData ToInitData(UserSignalSubscriptionData subscription)
        {
            return new SignalProviderInitData
            {
                Id = subscription.SignalProvider.Id,
                SubscriptionId = subscription.SubscriptionId,
                ExpirationDate = subscription.ExpirationDate,
                Configs = subscription.SignalProvider.Configs,
                Maps = subscription.SignalProvider.Maps
            };
        }

        void SignalListUpdateTimerOnTick(object sender, EventArgs eventArgs)
        {
            // Example: a signal expiring at 10:00:00 stays until the first tick after 10:01:00.
            // ToList collects the matches first, so removing them does not change the collection
            // during its own enumeration.
            var expiredSignals = Signals.Where(signalModel => signalModel.Expiration.AddMinutes(1) < DateTime.Now).ToList();

            foreach (var expiredSignal in expiredSignals)
            {
                Signals.Remove(expiredSignal);
            }

            // Example: with the expiration-days setting at 3, a subscription ending two days from
            // now sets IsExpiring. One ending in ten days clears it.
            foreach (var signalProvider in SignalProviders.Where(x => x.HasSubscription))
            {
                // SubscriptionExpirationDate holds local time (set via ToLocalTime).
                signalProvider.IsExpiring = signalProvider.SubscriptionExpirationDate <= DateTime.Now.AddDays(ApplicationContext.Current.Settings.SignalSubscriptionExpirationDays);
            }

            // A single expiring provider is enough to show the warning.
            warningImage.Visibility = SignalProviders.Any(x => x.IsExpiring) ? Visibility.Visible : Visibility.Collapsed;
        }

        void SignalsClientOnNewSignalsReceived(object sender, NewSignalsEventArgs args)
        {
            CommonServices.BeginSafeInvoke(Dispatcher, () =>
            {
                // Walking the batch backwards while inserting each item at index 0 keeps the
                // batch's own order at the top of the list. Example: A, B, C are inserted as C,
                // then B, then A, and read A, B, C above the older signals.
                foreach (var signal in Enumerable.Reverse(args.Signals))
                {
                    // First requires the signal's provider Id to exist in settings; otherwise it
                    // throws inside the dispatched action.
                    var signalModel = new SignalModel
                    {
                        AssetName = signal.AssetName,
                        Type = signal.Type == TrendSignalType.Up ? EInvestType.Up : EInvestType.Down,
                        Length = FormatSignalLength(signal.SignalLength),
                        Expiration = signal.ExpirationTime,
                        ProviderName = ApplicationContext.Current.Settings.SignalProviders.First(x => x.Id == args.SignalProvider.ProviderId).Name,
                    };

                    Signals.Insert(0, signalModel);
                }
            });
        }

        void SignalsClientOnSignalProviderException(object sender, SignalProviderExceptionEventArgs args)
        {
            Log.DefaultLogger.LogError(args.Message, args.Exception);
        }
        /// <summary>
        /// Example: 45 gives "45 SECONDS", 90 gives "1 MINUTE" because integer division drops the
        /// remainder, 7200 gives "2 HOURS", and 172800 gives "2 DAYS".
        /// </summary>
        static string FormatSignalLength(int seconds)
        {
            if (seconds < 60)
            {
                return seconds + " SECONDS";
            }

            if (seconds < 3600)
            {
                return Pluralize(seconds / 60, "{0} MINUTE", "{0} MINUTES");
            }

            if (seconds < 24 * 3600)
            {
                return Pluralize(seconds / 3600, "{0} HOUR", "{0} HOURS");
            }

            return Pluralize(seconds / (24 * 3600), "{0} DAY", "{0} DAYS");
        }

        /// <summary>
        /// Only a value of exactly 1 takes the singular form; 0 and all other values take the
        /// plural.
        /// </summary>
        static string Pluralize(int value, string singular, string plural)
        {
            return value == 1 ? string.Format(singular, value) : string.Format(plural, value);
        }
        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            // Marking the click handled keeps it from bubbling to the list's own handlers. The
            // removed item then disappears from the bound view.
            e.Handled = true;

            var signalModel = ((FrameworkElement)sender).DataContext as SignalModel;

            if (signalModel != null)
            {
                Signals.Remove(signalModel);
            }
        }

        private void signalsList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The element under the mouse inherits the item's DataContext. Clicks outside an item
            // do not yield a SignalModel and are ignored.
            var signalModel = ((FrameworkElement)e.OriginalSource).DataContext as SignalModel;

            if (signalModel != null)
            {
                // The double-click is recorded by the tracker before listeners of
                // OnButtonSelectPressed get the asset name and expiration.
                AppController.Services.Tracker.SignalsBoxDoubleClick(signalModel.AssetName);

                if (OnButtonSelectPressed != null)
                {
                    OnButtonSelectPressed(signalModel.AssetName, signalModel.Expiration);
                }
            }
        }

        /// <summary>
        /// The button is checked again as soon as it is unchecked, so it cannot stay unchecked.
        /// </summary>
        private void ToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            var toggleButton = sender as ToggleButton;

            toggleButton.IsChecked = true;
        }
    }
}
