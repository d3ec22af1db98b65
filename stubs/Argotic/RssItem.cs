// Stand-in for the Argotic syndication library: one item of an RSS channel.
using System;
using System.Linq;
using System.ServiceModel.Syndication;

namespace Argotic.Syndication
{
    public class RssItem
    {
        internal RssItem(SyndicationItem item)
        {
            Title = item.Title != null ? item.Title.Text : string.Empty;
            // RSS <description> is read as the item's summary.
            Description = item.Summary != null ? item.Summary.Text : string.Empty;
            // RSS <link> is read as the item's "alternate" link.
            var link = item.Links.FirstOrDefault(l => l.RelationshipType == "alternate") ?? item.Links.FirstOrDefault();
            Link = link != null ? link.GetAbsoluteUri() : null;
        }

        public string Title { get; set; }

        public string Description { get; set; }

        public Uri Link { get; private set; }
    }
}
