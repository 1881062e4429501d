/*
 * Reply to a login post: whether it was authorized, a status, a message for display, and the
 * activation result that the controller passes on when authorized.
 */
using Newtonsoft.Json;

namespace TalmeRia.App.Common.Activation
{
    [Preserve(AllMembers = true)]
    public class AuthenticationResponse
    {
        [JsonProperty("isAuthorized")]
        public bool IsAuthorized { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("activation")]
        public ActivationResponse Activation { get; set; }
    }
}
