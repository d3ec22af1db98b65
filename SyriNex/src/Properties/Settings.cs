/*
 * Keeps the user's settings between runs; each property reads and writes its value through
 * ApplicationSettingsBase under its own name, casting it back to its type. A property's default
 * attribute supplies its value until another is stored, and stored values reach the configuration
 * file only when Save is called on Default, as MainWindow does when it closes.
 */
using System.Configuration;

namespace SyriNex.Properties
{
    /// <summary>
    /// The user's settings, kept between runs in the user's configuration file.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the one shared instance so that it can be read and written from more
        /// than one thread; all callers reach it through Default.
        /// </summary>
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// The name of the last user who logged in.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string Username
        {
            get { return (string)this["Username"]; }
            set { this["Username"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool AfterFirstLoad
        {
            get { return (bool)this["AfterFirstLoad"]; }
            set { this["AfterFirstLoad"] = value; }
        }

        /// <summary>
        /// Whether closing the main window asks first.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ShowDialogBoxBeforeClosingApplication
        {
            // With the default True, closing the main window asks for confirmation until this is
            // set to false.
            get { return (bool)this["ShowDialogBoxBeforeClosingApplication"]; }
            set { this["ShowDialogBoxBeforeClosingApplication"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string TrackingAccount
        {
            get { return (string)this["TrackingAccount"]; }
            set { this["TrackingAccount"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string TrackingDomain
        {
            get { return (string)this["TrackingDomain"]; }
            set { this["TrackingDomain"] = value; }
        }
    }
}
