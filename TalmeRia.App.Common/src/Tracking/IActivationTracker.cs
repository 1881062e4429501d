/*
 * Tracking contract for ActivationController, which passes "login" or "code" as the type and fills
 * username or code to match; the other values default to null.
 */
namespace TalmeRia.App.Common.Tracking
{
    public interface IActivationTracker
    {
        void TrackAttemptingActivation(string type, string username = null, string code = null);
        void TrackFailedActivation(string type, string username = null, string code = null, string message = null, bool? isBan = null, bool? isNotFound = null);
        void TrackSuccessfulActivation(string type, string username = null, string code = null);
    }
}
