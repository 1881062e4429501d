/*
 * Reports user selections to App Center Analytics, with one event per kind of item: range, family,
 * sub-range, region, manufacturer and machine. Each method sends the numeric id as a string and
 * the name as given, under event and property names fixed for that method.
 */
using System.Collections.Generic;
using Microsoft.AppCenter.Analytics;

namespace TalmeRia.App.Common.Tracking
{
    /// <summary>
    /// Holds no state, so any instance gives the same events.
    /// </summary>
    public class ActivityTracker
    {
        public void RangeSelected(int rangeId, string rangeName)
        {
            Analytics.TrackEvent("RangeSelected", new Dictionary<string, string>
            {
                {"RangeId", rangeId.ToString()},
                {"RangeName", rangeName}
            });
        }

        public void FamilySelected(int familyId, string familyName)
        {
            Analytics.TrackEvent("FamilySelected", new Dictionary<string, string>
            {
                {"FamilyId", familyId.ToString()},
                {"FamilyName", familyName}
            });
        }

        public void SubRangeSelected(int subRangeId, string subRangeName)
        {
            Analytics.TrackEvent("SubRangeSelected", new Dictionary<string, string>
            {
                {"SubRangeId", subRangeId.ToString()},
                {"SubRangeName", subRangeName}
            });
        }

        public void RegionSelected(int regionId, string regionName)
        {
            Analytics.TrackEvent("RegionSelected", new Dictionary<string, string>
            {
                {"RegionId", regionId.ToString()},
                {"RegionName", regionName}
            });
        }

        public void ManufacturerSelected(int manufacturerId, string manufacturerName)
        {
            Analytics.TrackEvent("ManufacturerSelected", new Dictionary<string, string>
            {
                {"ManufacturerId", manufacturerId.ToString()},
                {"ManufacturerName", manufacturerName}
            });
        }

        public void MachineSelected(int machineId, string modelName)
        {
            // Unlike the other methods, the name property here is ModelName, not one named after
            // the event.
            Analytics.TrackEvent("MachineSelected", new Dictionary<string, string>
            {
                {"MachineId", machineId.ToString()},
                {"ModelName", modelName}
            });
        }
    }
}
