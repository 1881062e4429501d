/*
 * Decides, for one app code, whether the app goes home, shows a failure, or installs or updates
 * from the server's activation response. Activate checks in order: already activated with no new
 * data, an invalid code, being offline, then a match against the corporate's old or new code. Only
 * after all of those does it ask the server, and always with the new code. Failures end in
 * HandleFailure, which sends an activated app home or offers retry and manual activation;
 * not-found results also count toward an attempt limit kept by the context.
 */
using System;
using System.Threading.Tasks;

namespace TalmeRia.App.Common.Activation.Schema
{
    public class SchemaAppCodeActivator
    {
        private readonly IActivationContext _context;
        private readonly ISchemaActivationView _view;
        private readonly IActivationServiceCaller _activationServiceCaller;

        private bool IsOffline => !_context.IsOnline;

        public SchemaAppCodeActivator(IActivationContext context, ISchemaActivationView view, IActivationServiceCaller activationServiceCaller)
        {
            _context = context;
            _view = view;
            _activationServiceCaller = activationServiceCaller;
        }

        public async Task Activate(ISchemaActivationAppCodeParams appCodeParams)
        {
            if (appCodeParams == null)
            {
                throw new ArgumentNullException(nameof(appCodeParams));
            }

            if (_context.IsActivated && !_context.IsNewDataAvailable())
            {
                _view.GoToHome();
                return;
            }

            var appCode = appCodeParams.AppCode;

            if (appCode.IsInvalid)
            {
                _view.DisplayInvalidAppCodeMessage();
                // An invalid code cannot succeed on retry, so an app that is not yet activated is
                // offered manual activation only.
                HandleFailure(false, true);
                return;
            }

            if (IsOffline)
            {
                _view.DisplayOfflineMessage();
                HandleFailure(true, true);
                return;
            }

            var newCode = CheckIfLastMonthsAppCodeAndGetThisMonths(appCodeParams, appCode);
            if (newCode != null)
            {
                await AttemptActivation(newCode);
            }
        }

        private AppCode CheckIfLastMonthsAppCodeAndGetThisMonths(ISchemaActivationAppCodeParams appCodeParams, AppCode appCode)
        {
            // check for this months code
            var appCodes = _context.GetAppCodes(appCodeParams.CorporateId);

            if (appCodes == null)
            {
                _view.DisplayUnableToContactServerMessage();
                HandleFailure(true, true);
                return null;
            }

            // AppCode's operators compare codes without regard to case; a code matching neither
            // the old nor the new one counts as not found.
            if (appCodes.New != appCode && appCodes.Old != appCode)
            {
                HandleAppCodeNotFound();
                return null;
            }

            // Even when the given code matched the old one, the server is asked about
            // appCodes.New; a caller holding the old code still activates with the new one.
            return appCodes.New;
        }

        private async Task AttemptActivation(AppCode appCode)
        {
            var activationResponse = await _activationServiceCaller.UseCode(appCode.ToString());
            HandleActivationResponse(activationResponse);
        }

        private void HandleActivationResponse(ActivationResponse activationResponse)
        {
            if (activationResponse == null)
            {
                _view.DisplayUnableToContactServerMessage();
                HandleFailure(true, true);
                return;
            }

            // A ban expires the local activation and shows its message, with no retry, no manual
            // activation and no way home.
            if (activationResponse.IsBan)
            {
                _context.ForceExpire();
                _view.DisplayBannedMessage();
                return;
            }

            if (activationResponse.IsNotFound)
            {
                HandleAppCodeNotFound();
                return;
            }

            // The view call depends on the state before this response: Update when the app was
            // already activated, Install otherwise.
            if (_context.IsActivated)
            {
                _view.Update(activationResponse);
            }
            else
            {
                _view.Install(activationResponse);
            }
        }

        private void HandleAppCodeNotFound()
        {
            // The count rises before the limit check, so the attempt that reaches the limit shows
            // the limit message instead of not found.
            _context.BumpUpgradeAttemptUp();

            if (_context.HasUpgradeLimitBeenReached())
            {
                _view.DisplayAttemptLimitBreachedMessage();
            }
            else
            {
                _view.DisplayNotFoundMessage();
                HandleFailure(false, false);
            }
        }

        /// <summary>
        /// Bypassable failures send an already activated app home. Otherwise retry is enabled only
        /// when canBeRetried is true, and manual activation always is; for example, offline on an
        /// app that is not activated, (true, true), enables both.
        /// </summary>
        private void HandleFailure(bool canBeRetried, bool isBypassable)
        {
            if (isBypassable && _context.IsActivated)
            {
                _view.GoToHome();
            }
            else
            {
                if (canBeRetried)
                {
                    _view.EnableRetry();
                }

                _view.EnableManualActivation();
            }
        }
    }
}
