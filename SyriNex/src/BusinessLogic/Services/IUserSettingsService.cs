using System.Collections.Generic;
using Model;
using Model.Responses;

namespace SyriNex.BusinessLogic.Services
{
    /// <summary>
    /// The user's graph settings, kept between runs.
    /// </summary>
    public interface IUserSettingsService
    {
        /// <summary>
        /// Never null once Load has run.
        /// </summary>
        GraphsSettings Graph { get; }

        void Load();

        void Save();

        /// <summary>
        /// Gives each graph position the operator's default asset where the user has none yet.
        /// </summary>
        void MergeForFirstRun(List<AssetsGraphLocation> defaultLocations);
    }
}
