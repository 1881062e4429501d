/*
 * One way to activate, as listed by the server: a name, the authorizer sent back on login, a type
 * string and a sort order.
 */
using Newtonsoft.Json;

namespace TalmeRia.App.Common.Activation
{
    [Preserve(AllMembers = true)]
    public class AuthenticationSource
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Only the exact, case-sensitive "login" maps to Login; any other value, null included,
        /// falls back to Code.
        /// </summary>
        [JsonIgnore]
        public AuthenticationSourceType Type => TypeName == @"login"
            ? AuthenticationSourceType.Login
            : AuthenticationSourceType.Code;

        [JsonProperty("authorizer")]
        public string Authorizer { get; set; }

        [JsonProperty("type")]
        public string TypeName { get; set; }

        [JsonProperty("order")]
        public int Order { get; set; }
    }
}
