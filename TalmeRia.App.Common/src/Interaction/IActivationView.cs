/*
 * The activation page as ActivationController sees it: binding the sources, choosing which code or
 * login form to show, reporting errors, and locking input during a request.
 */
using System.Collections.Generic;
using TalmeRia.App.Common.Activation;

namespace TalmeRia.App.Common.Interaction
{
    public interface IActivationView
    {
        void HideActivation();
        void BindSources(IEnumerable<AuthenticationSource> sources);
        void ShowCodeOnly();
        void ShowCodeWithLogin();
        void ShowLoginWithCode();
        void ReportLoginError(string message);
        void SetActivationLocked(bool isLocked);
    }
}
