/*
 * Describes a plugin by name, version and enabled flag, with string key-value pairs in Configs.
 */
using System.Collections.Generic;

namespace Model
{
    public class PluginData
    {
        public string Name { get; set; }
        public string Version { get; set; }
        public bool IsEnabled { get; set; }
        public IDictionary<string, string> Configs = new Dictionary<string, string>();

        /// <summary>
        /// Read-only lookup that returns null for an absent key instead of throwing; a null key
        /// still throws from the dictionary, as does reading after Configs is set to null.
        /// </summary>
        public string this[string key]
        {
            get
            {
                if (!this.Configs.ContainsKey(key))
                {
                    return null;
                }

                return this.Configs[key];
            }
        }
    }
}
