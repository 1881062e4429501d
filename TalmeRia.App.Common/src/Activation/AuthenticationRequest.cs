/*
 * Login payload that UseLogin posts as JSON, with lowercase keys for the username, the password
 * and the chosen source's authorizer.
 */
using Newtonsoft.Json;

namespace TalmeRia.App.Common.Activation
{
    [Preserve(AllMembers = true)]
    public class AuthenticationRequest
    {
        [JsonProperty("username")]
        public string Username { get; set; }
        
        [JsonProperty("password")]
        public string Password { get; set; }

        [JsonProperty("authorizer")]
        public string Authorizer { get; set; }
    }
}
