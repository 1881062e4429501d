/*
 * Calls the activation server through IWebClient to list the authentication sources, to activate
 * by code and to activate by login. Each call catches any exception, logs a warning when a logger
 * was supplied, and returns null. Callers therefore see a failed request or an unparsable reply as
 * a null result, not as an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalmeRia.App.Common.Net;

namespace TalmeRia.App.Common.Activation
{
    public class ActivationServiceCaller : IActivationServiceCaller
    {
        private readonly ILogger _logger;
        private readonly IWebClient _webClient;

        public ActivationServiceCaller(ILogger logger, IWebClient webClient)
        {
            _logger = logger;
            _webClient = webClient;
        }

        public async Task<IEnumerable<AuthenticationSource>> GetAuthenticationSources()
        {
            try
            {
                return await _webClient.GetJsonAsync<IEnumerable<AuthenticationSource>>("handlers/app/AuthenticationSources.ashx");
            }
            catch (Exception exception)
            {
                _logger?.Warn($"Error getting authentication sources: {exception}");
                return null;
            }
        }

        public async Task<ActivationResponse> UseCode(string code)
        {
            var uri = "handlers/activateapp.ashx?a=" + code;
            try
            {
                // The handler replies with a JSON array and only its first element is used, so an
                // empty array gives null, as a failure does. A null body makes FirstOrDefault
                // throw, and the catch turns that into null as well.
                return (await _webClient.GetJsonAsync<IEnumerable<ActivationResponse>>(uri)).FirstOrDefault();
            }
            catch (Exception exception)
            {
                _logger?.Warn($"Error authenticating using code: {exception}");
                return null;
            }
        }

        public async Task<AuthenticationResponse> UseLogin(string authorizer, string username, string password)
        {
            var request = new AuthenticationRequest
            {
                Authorizer = authorizer,
                Username = username,
                Password = password
            };

            try
            {
                // Only exceptions become null here; a reply with IsAuthorized false is returned as
                // it is, and the controller reports it.
                return await _webClient.PostJsonAsync<AuthenticationRequest, AuthenticationResponse>("handlers/app/Authenticate.ashx", request);
            }
            catch (Exception exception)
            {
                _logger?.Warn($"Error authenticating using login: {exception}");
                return null;
            }
        }
    }
}
