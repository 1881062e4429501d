/*
 * Models one activation result read from JSON with short keys. It marks two special outcomes, a
 * banned code and a code that was not found, by the value of Filename. The two factory methods
 * build those marker responses and leave every other field at its default.
 */
using Newtonsoft.Json;

namespace TalmeRia.App.Common.Activation
{
    /// <summary>
    /// Class defining the response from the handlers/activateapp.ashx handler
    /// </summary>
    [Preserve(AllMembers = true)]
    public class ActivationResponse
    {
        [JsonProperty("fn")] public string Filename { get; set; }
        [JsonProperty("vn")] public string Version { get; set; }
        [JsonProperty("c")] public string Corporate { get; set; }
        [JsonProperty("cd")] public int CorporateId { get; set; }

        /// <summary>
        /// True only when Filename equals the banned marker exactly, so a null Filename gives
        /// false.
        /// </summary>
        public bool IsBan => Filename == BannedFilename;

        public bool IsNotFound => Filename == NotFoundFilename;

        private const string BannedFilename = "ban";
        private const string NotFoundFilename = "nf";

        public static ActivationResponse CreateBanned()
        {
            return new ActivationResponse { Filename = BannedFilename };
        }

        public static ActivationResponse CreateNotFound()
        {
            return new ActivationResponse
            {
                Filename = NotFoundFilename
            };
        }
    }
}
