// A stand-in for the Keycloak token servers (an outside sign-in service, not rebuilt). Each realm's
// token endpoint answers a client-credentials request from a client listed under "Clients:<realm>"
// in appsettings.json with a fresh bearer token; any other request gets 401.
var builder = WebApplication.CreateBuilder(args);
var app = builder.Build();

app.MapPost("realms/{realm}/protocol/openid-connect/token", async (string realm, HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    var secret = app.Configuration[$"Clients:{realm}:{form["client_id"]}"];
    if (form["grant_type"] != "client_credentials" || secret == null || secret != form["client_secret"])
    {
        return Results.Json(new { error = "unauthorized_client" }, statusCode: StatusCodes.Status401Unauthorized);
    }

    return Results.Json(new { access_token = Convert.ToBase64String(Guid.NewGuid().ToByteArray()), token_type = "Bearer", expires_in = 300 });
});

app.Run();
