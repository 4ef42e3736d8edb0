/*
 * Exposes read-only settings for getting a token: URLs, client credentials and grant type.
 */
using Quartz;

namespace SelfService.Services.Auth
{
    public interface IAuthConfig
    {
        string Url { get; }
        string ClientId { get; }
        string Secret { get; }
        string GrantType { get; }
        string TokenUrl { get; }

    }
}
