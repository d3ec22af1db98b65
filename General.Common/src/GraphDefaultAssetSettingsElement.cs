/*
 * Binds one configuration element with two required string attributes, location and assetName, to
 * typed properties kept in the base element's indexer; the two-argument constructor fills both
 * when building an element in code.
 */
using System.Configuration;

namespace General.Common
{
    public class GraphDefaultAssetSettingsElement : ConfigurationElement
    {
        public GraphDefaultAssetSettingsElement()
        {
        }

        public GraphDefaultAssetSettingsElement(string location, string assetName)
        {
            this.Location = location;
            this.AssetName = assetName;
        }

        [ConfigurationProperty("location", IsRequired = true)]
        public string Location
        {
            // Values are stored under the attribute name itself, so this key must match the
            // ConfigurationProperty name above.
            get { return (string)base["location"]; }
            set { base["location"] = value; }
        }

        [ConfigurationProperty("assetName", IsRequired = true)]
        public string AssetName
        {
            get { return (string)base["assetName"]; }
            set { base["assetName"] = value; }
        }
    }
}
