/*
 * Drives the activation page: it loads the authentication sources, shows the code or login form to
 * suit the chosen source, and submits a login or a code. The chosen source is kept in a field, so
 * SourceSelected must run before UseLogin or UseCode, which throw otherwise, while the Switch
 * methods then do nothing. Each submission locks the view and records the attempt and its outcome
 * through the tracker. A failed login unlocks the view and shows an error, while every code result
 * goes to the response handler.
 */
using System;
using System.Threading.Tasks;
using TalmeRia.App.Common.Activation;
using TalmeRia.App.Common.Tracking;

namespace TalmeRia.App.Common.Interaction
{
    public class ActivationController
    {
        private readonly IActivationView _activationView;
        private readonly IActivationServiceCaller _activationServiceCaller;
        private readonly IActivationResponseHandler _activationResponseHandler;
        private readonly IActivationTracker _activationTracker;

        /// <summary>
        /// Only SourceSelected assigns this; it is null until a source is chosen.
        /// </summary>
        private AuthenticationSource _authenticationSource;

        public ActivationController(
            IActivationView activationView,
            IActivationServiceCaller activationServiceCaller,
            IActivationResponseHandler activationResponseHandler,
            IActivationTracker activationTracker = null)
        {
            _activationView = activationView;
            _activationServiceCaller = activationServiceCaller;
            _activationResponseHandler = activationResponseHandler;
            // Falls back to ActivationTracker, which sends events to App Center Analytics.
            _activationTracker = activationTracker ?? new ActivationTracker();
        }

        public async Task Load()
        {
            _activationView.HideActivation();
            var sources = await _activationServiceCaller.GetAuthenticationSources();
            
            if (sources == null)
            {
                // A failed load binds an empty list, so the view has nothing to choose, and the
                // error message explains why.
                _activationView.BindSources(new AuthenticationSource[] { });
                _activationView.ReportLoginError("Unable to connect to server. Please check youre internet connection.");
            }
            else
            {
                _activationView.BindSources(sources);
            }
        }

        public void SourceSelected(AuthenticationSource source)
        {
            _authenticationSource = source;
            // Login sources call ShowLoginWithCode and code sources call ShowCodeOnly; the default
            // branch cannot be reached, because Type only ever returns these two values.
            switch (source.Type)
            {
                case AuthenticationSourceType.Code:
                    _activationView.ShowCodeOnly();
                    break;
                case AuthenticationSourceType.Login:
                    _activationView.ShowLoginWithCode();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public void SwitchToCode()
        {
            if (_authenticationSource == null)
            {
                return;
            }

            switch (_authenticationSource.Type)
            {
                case AuthenticationSourceType.Code:
                    _activationView.ShowCodeOnly();
                    break;
                case AuthenticationSourceType.Login:
                    // Switching to code on a login source calls ShowCodeWithLogin, so login stays
                    // on offer; a code source has only the code form, which SwitchToLogin shows as
                    // well.
                    _activationView.ShowCodeWithLogin();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public void SwitchToLogin()
        {
            if (_authenticationSource == null)
            {
                return;
            }

            switch (_authenticationSource.Type)
            {
                case AuthenticationSourceType.Code:
                    _activationView.ShowCodeOnly();
                    break;
                case AuthenticationSourceType.Login:
                    _activationView.ShowLoginWithCode();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public async Task UseLogin(string username, string password)
        {
            if (_authenticationSource == null)
            {
                throw new InvalidOperationException("An authentication source must be selected before attempting to login");
            }

            if (_authenticationSource.Type != AuthenticationSourceType.Login)
            {
                throw new InvalidOperationException("Selected authentication source does not support login");                
            }

            // The view is locked before the call and unlocked only on failure; on success it stays
            // locked while the response handler takes over.
            _activationView.SetActivationLocked(true);
            _activationTracker.TrackAttemptingActivation("login", username);
            var response = await _activationServiceCaller.UseLogin(_authenticationSource.Authorizer, username, password);

            // Success needs both a reply and IsAuthorized true; response.Activation is passed on
            // as it is, even when null.
            if (response != null && response.IsAuthorized)
            {
                _activationTracker.TrackSuccessfulActivation("login", username);
                await _activationResponseHandler.HandleActivationResponse(response.Activation);
            }
            else
            {
                // The null-conditional chains record null for whatever the server did not send;
                // with no reply at all, message, isBan and isNotFound are all null.
                _activationTracker.TrackFailedActivation("login", username, message:response?.Message, isBan:response?.Activation?.IsBan, isNotFound:response?.Activation?.IsNotFound);
                _activationView.SetActivationLocked(false);
                _activationView.ReportLoginError(response?.Message ?? "Unknown error occured, please try again");
            }
        }

        public async Task UseCode(string code)
        {
            // Empty or whitespace-only codes are rejected before any tracking or server call.
            if (string.IsNullOrWhiteSpace(code))
            {
                throw new ArgumentNullException(nameof(code));
            }

            // Unlike UseLogin, this does not check the source type, so a code is also accepted
            // while a login source is selected.
            if (_authenticationSource == null)
            {
                throw new InvalidOperationException("An authentication source must be selected before attempting to activate");
            }

            _activationTracker.TrackAttemptingActivation("code", null, code);
            _activationView.SetActivationLocked(true);
            var response = await _activationServiceCaller.UseCode(code);

            // Failure is tracked with type "code", as the attempt and the success are.
            if (response == null || response.IsBan || response.IsNotFound)
            {
                _activationTracker.TrackFailedActivation("code", null, code, null, response?.IsBan, response?.IsNotFound);
            }
            else
            {
                _activationTracker.TrackSuccessfulActivation("code", null, code);
            }

            // The controller never unlocks the view after a code attempt; every result, including
            // null, ban and not found, goes to the handler.
            await _activationResponseHandler.HandleActivationResponse(response);
        }
    }
}
