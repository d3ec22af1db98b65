// Stand-in for the Argotic syndication library: reads a feed through System.ServiceModel.Syndication.
using System;
using System.ServiceModel.Syndication;
using System.Xml;

namespace Argotic.Common
{
    /// <summary>
    /// Downloads and parses a syndication feed (RSS or Atom) from its address.
    /// </summary>
    internal static class SyndicationResourceLoader
    {
        public static SyndicationFeed Load(Uri source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            // Older RSS versions declare a DTD; it is skipped rather than refused.
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore };
            using (var reader = XmlReader.Create(source.AbsoluteUri, settings))
            {
                return SyndicationFeed.Load(reader);
            }
        }
    }
}
