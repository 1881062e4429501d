/*
 * Device-side activation state the schema activator reads and changes: status flags, app codes per
 * corporate, expiry and an upgrade-attempt count.
 */
namespace TalmeRia.App.Common.Activation.Schema
{
    public interface IActivationContext
    {
        bool IsActivated { get; }
        bool IsOnline { get; }
        AppCodes GetAppCodes(int corporateId);
        void ForceExpire();
        void BumpUpgradeAttemptUp();
        bool HasUpgradeLimitBeenReached();
        bool IsNewDataAvailable();
    }
}
