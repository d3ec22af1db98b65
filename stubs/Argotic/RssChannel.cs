// Stand-in for the Argotic syndication library: the channel of an RSS feed and its items.
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel.Syndication;

namespace Argotic.Syndication
{
    public class RssChannel
    {
        internal RssChannel(SyndicationFeed feed)
        {
            Items = feed.Items.Select(item => new RssItem(item)).ToList();
        }

        public IEnumerable<RssItem> Items { get; private set; }
    }
}
