/*
 * Receives each activation result from ActivationController, including null when a code attempt
 * could not reach the server.
 */
using System.Threading.Tasks;
using TalmeRia.App.Common.Activation;

namespace TalmeRia.App.Common.Interaction
{
    public interface IActivationResponseHandler
    {
        Task HandleActivationResponse(ActivationResponse response);
    }
}
