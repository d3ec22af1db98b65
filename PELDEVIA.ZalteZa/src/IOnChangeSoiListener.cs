/*
 * Callback contracts for SoiData and SoiListValue changes. The list listener inherits the specific
 * listener, so one implementer handles single-item updates, the first batch and per-item changes.
 */
using System.Collections.Generic;
using Lightstreamer.DotNet.Client;

namespace PELDEVIA.ZalteZa
{
    public interface IOnChangeSoiListener
    {
        void OnSoiChange(SoiData soi, LSAction action);
    }

    public interface IOnChangeSoiSpecificListener
    {
        void OnSoiSpecificChange(SoiData sd);
        int getOptionInstanceID();
    }

    public interface IOnChangeSoiListListener : IOnChangeSoiSpecificListener
    {
        void OnSoiFirstAdded(IEnumerable<SoiListValue> soi);
        void OnSoiChange(SoiListValue soi, LSAction action);
    }
}
