/*
 * The screen the schema activator drives: one method per message it can show, switches that enable
 * retry and manual activation, and three exits, which are going home, Install or Update with the
 * server's response.
 */
namespace TalmeRia.App.Common.Activation.Schema
{
    public interface ISchemaActivationView
    {
        void DisplayOfflineMessage();
        void DisplayInvalidAppCodeMessage();
        void DisplayBannedMessage();
        void DisplayNotFoundMessage();
        void DisplayAttemptLimitBreachedMessage();
        void DisplayAppCodeNotFoundMessage();
        void DisplayUnableToContactServerMessage();
        void EnableRetry();
        void EnableManualActivation();
        void GoToHome();
        void Install(ActivationResponse activationResponse);
        void Update(ActivationResponse activationResponse);
    }
}
