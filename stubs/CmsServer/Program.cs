// A stand-in for the CMS back-end that the machine API server reports to (CmsSettings:ApiBaseUrl).
// It records every status and notification it receives and answers the stapler reset query from
// the reset it holds. Start: dotnet run --project stubs/CmsServer -- --urls http://127.0.0.1:5090
using System.Collections.Concurrent;
using System.Text.Json.Nodes;

var builder = WebApplication.CreateBuilder(args);
var app = builder.Build();

var received = new ConcurrentQueue<JsonObject>();
Guid? staplerReset = null;

// Each received body is kept with its route and time, and printed.
async Task<IResult> Record(HttpRequest request, string route)
{
    var body = await JsonNode.ParseAsync(request.Body) as JsonObject ?? new JsonObject();
    var entry = new JsonObject { ["route"] = route, ["receivedAt"] = DateTime.UtcNow, ["body"] = body };
    received.Enqueue(entry);
    app.Logger.LogInformation("Received {Entry}", entry.ToJsonString());
    return Results.Ok();
}

app.MapPost("/machine-code", (HttpRequest request) => Record(request, "machine-code"));
app.MapPost("/notifications", (HttpRequest request) => Record(request, "notifications"));
app.MapGet("/received", () => Results.Ok(received.ToArray()));

// The id of the last stapler reset (no content while none was made); a POST makes a new reset, as
// an operator does after refilling the stapler.
app.MapGet("/stapler-reset", () => staplerReset is Guid reset ? Results.Ok(reset) : Results.NoContent());
app.MapPost("/stapler-reset", () => Results.Ok(staplerReset = Guid.NewGuid()));

app.Run();
