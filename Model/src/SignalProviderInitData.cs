/*
 * Initial settings of a signal provider, with string dictionaries for configs and maps. The
 * required-key readers throw KeyNotFoundException when Configs is null or lacks the key, but they
 * accept empty values. The OrDefault readers fall back whenever the key is absent or its value is
 * null or empty. The typed variants convert the stored string with Convert.ChangeType.
 */
using System;
using System.Collections.Generic;

namespace Model
{
    public class SignalProviderInitData
    {
        public Guid Id { get; set; }
        public Guid SubscriptionId { get; set; }
        public DateTime? ExpirationDate { get; set; }
        public IDictionary<string, string> Configs { get; set; }
        public IDictionary<string, string> Maps { get; set; }

        public string GetConfig(string configKey)
        {
            AssertConfigKeyDefined(configKey);

            return Configs[configKey];
        }

        /// <summary>
        /// Unlike GetConfig, an empty stored value also yields the default; for example, Configs
        /// {"a": ""} returns defaultValue for "a".
        /// </summary>
        public string GetConfigOrDefault(string configKey, string defaultValue = "")
        {
            if (!ConfigKeyExistsAndNotEmpty(configKey))
            {
                return defaultValue;
            }

            return Configs[configKey];
        }

        public T GetConfig<T>(string configKey)
        {
            AssertConfigKeyDefined(configKey);

            var value = Configs[configKey];

            // Convert.ChangeType parses with the current culture, so reading "1.5" as a decimal
            // depends on it; a string that cannot be converted throws.
            return (T)Convert.ChangeType(value, typeof(T));
        }

        public T GetConfigOrDefault<T>(string configKey, T defaultValue = default(T))
        {
            if (!ConfigKeyExistsAndNotEmpty(configKey))
            {
                return defaultValue;
            }

            return (T)Convert.ChangeType(Configs[configKey], typeof(T));
        }

        private bool ConfigKeyExistsAndNotEmpty(string configKey)
        {
            // Checks Configs for null first, so a missing dictionary counts as an absent key
            // instead of throwing.
            return Configs != null && Configs.ContainsKey(configKey) && !string.IsNullOrEmpty(Configs[configKey]);
        }

        private void AssertConfigKeyDefined(string configKey)
        {
            if(Configs == null || !Configs.ContainsKey(configKey))
            {
                // The "N" format writes the id as 32 hex digits without hyphens.
                throw new KeyNotFoundException($"The required config key {configKey} is missing for provider {Id.ToString("N")}");
            }
        }
    }
}
