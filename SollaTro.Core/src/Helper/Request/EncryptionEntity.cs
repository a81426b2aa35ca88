/*
 * Holds the server's raw reply envelope; Data and Error stay untyped JTokens, so each caller
 * parses them for its endpoint.
 */
using Newtonsoft.Json.Linq;

namespace SollaTro.Core.Helper.Request
{
    /// <summary>
    /// The server's v2 reply: {"success","data","error":{"code","message"},"apiVersion"}.
    /// </summary>
    public class EncryptionEntity
    {
        public bool Success { get; set; }
        public JToken Data { get; set; }
        public JToken Error { get; set; }
        public string ApiVersion { get; set; }
    }
}
