/*
 * Holds the four position-specific GraphSettings along with favourite assets, a view mode, a
 * one-click flag, a settings path and a product id. The constructor creates the list and all four
 * graphs, so UserSettingsPath is the only reference member that starts null, and it reads the
 * initial GraphsMode from the application's config settings. GetSettings lets callers reach a
 * single position's GraphSettings by its EWindowViewMode value.
 */
using System;
using System.Collections.Generic;
using System.Configuration;

namespace Model
{
    public class GraphsSettings
    {
        public GraphsSettings()
        {
            this.FavoriteAssets = new List<string>();
            this.LeftUpperGraph = new GraphSettings();
            this.RightUpperGraph = new GraphSettings();
            this.LeftLowerGraph = new GraphSettings();
            this.RightLowerGraph = new GraphSettings();
            // Falls back to AllFour when the DefaultGraphsViewMode setting is missing or does not
            // parse as an EWindowViewMode name.
            EWindowViewMode graphsMode;
            // This Enum.TryParse overload is case-sensitive, so a setting that differs from an
            // enum name only in letter case also falls back.
            this.GraphsMode = Enum.TryParse(ConfigurationManager.AppSettings.Get("DefaultGraphsViewMode"), out graphsMode) ? graphsMode : EWindowViewMode.AllFour;
            this.IsOneClick = false;
            // A new random Guid is made on every construction, so each instance has its own
            // ProductId until the property is assigned.
            this.ProductId = Guid.NewGuid();
        }

        public List<string> FavoriteAssets { get; set; }
        public EWindowViewMode GraphsMode { get; set; }
        public GraphSettings LeftUpperGraph { get; set; }
        public GraphSettings RightUpperGraph { get; set; }
        public GraphSettings LeftLowerGraph { get; set; }
        public GraphSettings RightLowerGraph { get; set; }
        public bool IsOneClick { get; set; }
        public string UserSettingsPath { get; set; }
        public Guid ProductId { get; set; }

        /// <summary>
        /// Maps a single window position to its settings object; AllFour or any other non-position
        /// value throws NotSupportedException.
        /// </summary>
        public GraphSettings GetSettings(EWindowViewMode window)
        {
            switch (window)
            {
                case EWindowViewMode.LeftLower:
                    return this.LeftLowerGraph;
                case EWindowViewMode.LeftUpper:
                    return this.LeftUpperGraph;
                case EWindowViewMode.RightLower:
                    return this.RightLowerGraph;
                case EWindowViewMode.RightUpper:
                    return this.RightUpperGraph;
                default:
                    throw new NotSupportedException("The EWindowViewMode enum value is not supported by GetSettings method.");
            }
        }
    }
}
