/*
 * Maps the access_token field of a token reply to AccessToken.
 */
using Newtonsoft.Json;

namespace SelfService.Services.Auth;

public class Token
{
    [JsonProperty("access_token")]
    public string? AccessToken { get; set; }
}
