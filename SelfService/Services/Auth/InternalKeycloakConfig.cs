namespace SelfService.Services.Auth;

/// <summary>
/// Token endpoint settings of the internal identity server, used through the "internal-keycloak"
/// client.
/// </summary>
public record InternalKeycloakConfig(
    string Url,
    string ClientId,
    string Secret,
    string GrantType,
    string TokenUrl) : IAuthConfig
{
}
