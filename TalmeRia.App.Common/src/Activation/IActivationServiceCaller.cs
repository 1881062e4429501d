/*
 * Server calls behind activation; the implementation here returns null from each of them when the
 * request or its parsing fails.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TalmeRia.App.Common.Activation
{
    public interface IActivationServiceCaller
    {
        Task<IEnumerable<AuthenticationSource>> GetAuthenticationSources();
        Task<ActivationResponse> UseCode(string code);
        Task<AuthenticationResponse> UseLogin(string authorizer, string username, string password);
    }
}
