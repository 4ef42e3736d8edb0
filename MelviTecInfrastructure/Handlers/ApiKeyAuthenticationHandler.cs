/*
 * ASP.NET Core authentication handler that admits a request only when a configured header holds
 * exactly the configured token value. On success it issues a ticket under the ApiKey scheme whose
 * identity carries no claims.
 */
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Logging;
using System.Security.Claims;
using System.Text.Encodings.Web;
using Microsoft.Extensions.Options;
using MelviTec.Domain.Entities;

namespace MelviTec.Infrastructure.Handlers;

public class ApiKeyAuthenticationHandler : AuthenticationHandler<ApiKeyOptions>
{
    public const string AUTHENTICATION_SCHEME = "ApiKey";

    public ApiKeyAuthenticationHandler(
        IOptionsMonitor<ApiKeyOptions> options,
        ILoggerFactory logger,
        UrlEncoder encoder,
        ISystemClock clock)
        : base(options, logger, encoder, clock)
    {

    }

    protected override async Task<AuthenticateResult> HandleAuthenticateAsync()
    {
        await Task.CompletedTask;
        var header = Request.Headers[Options.HeaderName];
        // The comparison is an ordinal, case-sensitive match. Any mismatch returns Fail rather
        // than NoResult.
        if (header.ToString() != Options.TokenValue)
        {
            return AuthenticateResult.Fail("Invalid ApiKey or missing header.");
        }
        var principal = new ClaimsPrincipal();
        // Passing an authentication type makes the identity count as authenticated even though it
        // has no claims.
        principal.AddIdentity(new ClaimsIdentity("crap"));
        return AuthenticateResult.Success(new AuthenticationTicket(principal, AUTHENTICATION_SCHEME));
    }
}
