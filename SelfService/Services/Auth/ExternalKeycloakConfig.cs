/*
 * Immutable settings for one Keycloak client; AuthService posts these fields.
 */
namespace SelfService.Services.Auth;

public record ExternalKeycloakConfig(
    string Url,
    string ClientId,
    string Secret,
    string GrantType,
    string TokenUrl) : IAuthConfig
{
}
