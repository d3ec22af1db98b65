// Stand-in for the Argotic syndication library: an RSS feed read from an address.
using System;
using Argotic.Common;

namespace Argotic.Syndication
{
    public class RssFeed
    {
        private RssFeed(RssChannel channel)
        {
            Channel = channel;
        }

        public RssChannel Channel { get; private set; }

        /// <summary>
        /// Downloads the feed at the address and reads its channel; throws when the address cannot be
        /// read or holds no feed.
        /// </summary>
        public static RssFeed Create(Uri source)
        {
            return new RssFeed(new RssChannel(SyndicationResourceLoader.Load(source)));
        }
    }
}
