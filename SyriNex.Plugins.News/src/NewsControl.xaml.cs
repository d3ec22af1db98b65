/*
 * Shows the items of an RSS feed in a list, reloads them every three minutes and opens an item's
 * link when it is clicked. The feed address comes from the host's "RssUrl" config when the control
 * is built with a plugin. Otherwise it comes from the RssUrl property, which takes either one
 * address or "culture|address" pairs split by ';' and picks the pair for the current culture. Each
 * load runs LoadRss on a task, strips HTML from titles and descriptions, and queues the list
 * changes back to the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Argotic.Common;
using Argotic.Syndication;
using System.Diagnostics;
using WPFLocalizeExtension.Engine;
using System.Threading.Tasks;

namespace SyriNex.Plugins.News
{
    /// <summary>
    /// Interaction logic for NewsControl.xaml
    /// </summary>
    public partial class NewsControl : UserControl
    {
        /// <summary>
        /// Bound through DataContext = this, so rows appear as the dispatcher runs each queued Add.
        /// </summary>
        public ObservableCollection<RssItem> News
        {
            get { return news; }
        }

        /// <summary>
        /// Null when the parameterless constructor is used, which the code treats as testing mode:
        /// no config, no error logging, and links open through NavigateToUrl.
        /// </summary>
        private readonly SyriNex.Plugin.View.PluginBase plugin;
        private DispatcherTimer rssUpdaterTimer;
        private string _rssUrl;
        private string _configRssUrl;
        private ObservableCollection<RssItem> news = new ObservableCollection<RssItem>();

        public string RssUrl
        {
            get { return _rssUrl; }
            set
            {
                // The raw string is kept before parsing so that a culture change can run this
                // setter again with the full list.
                _configRssUrl = value;
                var splited = value.Split(';');
                // A value without ';' is a plain address and triggers a load only when it differs
                // from the current one.
                if (splited.Length == 1 && !_rssUrl.Equals(value))
                {
                    _rssUrl = value;
                    Task.Factory.StartNew(() => LoadRss());
                    return;
                }

                var localeDictionary = new Dictionary<string, string>();
                foreach (var s in splited)
                {
                    var local = s.Split('|');
                    if (local.Length == 2)
                        localeDictionary.Add(local[0], local[1]);

                }

                // Matched against the full culture name such as "en-US", so a key of "en" does not
                // match it. With no match, the current address and items stay.
                var langAbbr = LocalizeDictionary.Instance.Culture.Name;
                if (localeDictionary.ContainsKey(langAbbr) && !_rssUrl.Equals(localeDictionary[langAbbr]))
                {
                    _rssUrl = localeDictionary[langAbbr];
                    Task.Factory.StartNew(() => LoadRss());
                }
            }
        }

        public NewsControl()
        {

            InitializeComponent();
            _rssUrl = string.Empty;

            // Only this constructor subscribes, so only a control built without a plugin follows
            // culture changes.
            LocalizeDictionary.Instance.PropertyChanged +=
                (sender, args) =>
                {
                    if (args.PropertyName == "Culture" && _configRssUrl != null)
                    {
                        RssUrl = _configRssUrl;
                    }
                };
        }

        public NewsControl(SyriNex.Plugin.View.PluginBase plugin)
        {
            this.plugin = plugin;
            InitializeComponent();
        }

        private void NewsControl_OnInitialized(object sender, EventArgs e)
        {
            DataContext = this;
            if (plugin == null) // Testing mode
            {
                Task.Factory.StartNew(() => LoadRss());
                StartFeedsUpdater();
                return;
            }

            // Without the config, nothing is loaded and no timer starts.
            if (!plugin.Host.Configs.ContainsKey("RssUrl"))
            {
                plugin.Host.LogErrorMessage("The plugin requires the RssUrl parameter in the configs.");
                return;
            }

            plugin.OnUnload += (o, args) =>
            {
                if (rssUpdaterTimer != null)
                {
                    rssUpdaterTimer.Stop();
                }
            };

            // Assigned to the field, not the property, so the config value is used as given and
            // not split by culture.
            _rssUrl = plugin.Host.Configs["RssUrl"];
            Task.Factory.StartNew(() => LoadRss());
            StartFeedsUpdater();

        }

        private void StartFeedsUpdater()
        {
            // Stopping the old timer first keeps a second call from leaving two timers ticking.
            if (rssUpdaterTimer != null)
            {
                rssUpdaterTimer.Stop();
            }

            rssUpdaterTimer = new DispatcherTimer();
            // Tick runs on the UI thread, so the periodic download is handed to a Task, like the
            // first load.
            rssUpdaterTimer.Tick += (sender, args) => { Task.Factory.StartNew(() => LoadRss()); };
            rssUpdaterTimer.Interval = TimeSpan.FromMinutes(3);
            rssUpdaterTimer.Start();

        }

        /// <summary>
        /// Runs on worker threads. The collection is changed only
        /// through Dispatcher.BeginInvoke, and the queued Clear runs before the queued Adds.
        /// </summary>
        private void LoadRss()
        {
            // Reads the resolved address; in testing mode it stays empty until RssUrl is set, so
            // nothing loads.
            if (String.IsNullOrEmpty(RssUrl))
            {
                return;
            }

            try
            {
                RssFeed feed = null;

                // The download and parse happen before the Clear is queued, so a failed fetch
                // jumps to the catch and leaves the old items shown.
                feed = RssFeed.Create(new Uri(RssUrl));

                Dispatcher
                    .BeginInvoke(new Action(() => news.Clear()), new object[] { });

                foreach (RssItem item in feed.Channel.Items)
                {
                    item.Title = HtmlToPlainText(item.Title);
                    item.Description = HtmlToPlainText(item.Description);
                    {
                        Dispatcher
                            .BeginInvoke(new Action(() => news.Add(item)), new object[] { });
                    }
                }
            }
            catch (Exception ex)
            {
                // Note:
                // - There is no internet connection.
                // - Rss feed url cannot be accessed.

                if (plugin != null)
                {
                    plugin.Host.LogErrorMessage(ex.Message);
                }
            }

        }

        /// <summary>
        /// The clicked element's DataContext is the RssItem of that row.
        /// </summary>
        private void News_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            var item = ((FrameworkElement)sender).DataContext as RssItem;
            if (item != null && item.Link != null)
            {
                var url = item.Link.ToString();
                if (!String.IsNullOrEmpty(url))
                {
                    if (plugin == null)
                    {
                        NavigateToUrl(url);
                    }
                    else
                    {
                        plugin.Host.NavigateToLink(url);
                    }
                }
            }
        }

        private string HtmlToPlainText(string html)
        {
            // The pattern is non-greedy, so each tag ends at its first '>'. Entities are decoded
            // after removal, so an encoded "&lt;b&gt;" comes out as literal text.
            var noHtml = Regex.Replace(html, "<(.|\\n)*?>", string.Empty);
            return WebUtility.HtmlDecode(noHtml);
        }

        private void ToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            var toggleButton = sender as System.Windows.Controls.Primitives.ToggleButton;
            // Any uncheck is reverted at once, so the button stays checked.
            toggleButton.IsChecked = true;
        }

        private void EventSetter_OnHandler(object sender, RequestBringIntoViewEventArgs e)
        {
            // Marking the request handled stops the enclosing scroll view from scrolling to the
            // element.
            e.Handled = true;
        }

        public static void NavigateToUrl(string url)
        {
            // Only absolute http and https addresses are opened; any other scheme returns without
            // action.
            if (!Uri.IsWellFormedUriString(url, UriKind.Absolute)) return;

            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri)
                || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)) return;

            try
            {
                // Opens the address with its default handler. If that throws, iexplore.exe is
                // tried, and a second failure is ignored.
                Process.Start(new ProcessStartInfo(url));
            }
            catch
            {
                try
                {
                    Process.Start("iexplore.exe", url);
                }
                catch
                { }
            }
        }
    }
}
