/*
 * Sends activation attempts, successes and failures to App Center Analytics as named events. Their
 * properties are the activation type, username and code, plus, for failures, a message and the ban
 * and not-found flags. Arguments left out become null property values.
 */
using System.Collections.Generic;
using Microsoft.AppCenter.Analytics;

namespace TalmeRia.App.Common.Tracking
{
    public class ActivationTracker : IActivationTracker
    {
        public void TrackFailedActivation(string type, string username = null, string code = null, string message = null,
            bool? isBan = null, bool? isNotFound = null)
        {
            Analytics.TrackEvent("FailedActivation", new Dictionary<string, string>
            {
                {"ActivationType", type},
                {"Username", username},
                {"Code", code},
                {"Message", message},
                {"IsBan", isBan?.ToString()},
                {"IsNotFound", isNotFound?.ToString()}
            });
        }

        public void TrackAttemptingActivation(string type, string username = null, string code = null)
        {
            Analytics.TrackEvent("AttemptingActivation", new Dictionary<string, string>
            {
                {"ActivationType", type},
                {"Username", username},
                {"Code", code}
            });
        }

        public void TrackSuccessfulActivation(string type, string username = null, string code = null)
        {
            Analytics.TrackEvent("SuccessfulActivation", new Dictionary<string, string>
            {
                {"ActivationType", type},
                {"Username", username},
                {"Code", code}
            });
        }
    }
}
