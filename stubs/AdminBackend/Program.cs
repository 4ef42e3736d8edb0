// A stand-in for the kiosk's admin back-end (an outside server, not rebuilt). It serves on loopback
// what the kiosk web app's AdminService and ResponseMessageService call, from the data in data.json:
// a machine's configuration (its own entry, else "*"), the static pages by type, the message
// templates and the forms of each register (their PDF files are in forms/). Pings are kept in memory
// and listed at GET machines.
using System.Collections.Concurrent;
using System.Text.Json;
using System.Text.Json.Nodes;

var builder = WebApplication.CreateBuilder(args);
var app = builder.Build();
var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, app.Configuration["DataFile"] ?? "data.json")))!;
var pings = new ConcurrentDictionary<string, DateTime>();

app.MapPost("machines/ping", (string machineCode) =>
{
    pings[machineCode] = DateTime.Now;
    app.Logger.LogInformation("Ping from machine {MachineCode}", machineCode);
    return Results.Ok();
});
app.MapGet("machines", () => pings);
app.MapGet("machines/config", (string machineCode) =>
{
    var machine = data["machines"]![machineCode] ?? data["machines"]!["*"]!;
    // The settings travel as a JSON string inside the configuration.
    return Results.Ok(new { County = machine["County"]!.GetValue<string>(), MachineSettings = machine["MachineSettings"]!.ToJsonString() });
});
app.MapGet("static-pages/{type}", (string type) => data["staticPages"]![type] is JsonNode pages ? Results.Text(pages.ToJsonString(), "application/json") : Results.NotFound());
app.MapGet("templates/{code}", (string code) => data["templates"]![code] is JsonNode template ? Results.Text(template.GetValue<string>()) : Results.NotFound());
app.MapGet("forms", ([Microsoft.AspNetCore.Mvc.FromQuery(Name = "app")] string register) =>
    Results.Text(new JsonArray(data["forms"]!.AsArray().Where(form => form!["App"]!.GetValue<string>() == register).Select(form => form!.DeepClone()).ToArray()).ToJsonString(), "application/json"));
app.MapGet("forms/{formId}/file", (string formId) => data["forms"]!.AsArray().FirstOrDefault(form => form!["FormId"]!.GetValue<string>() == formId) is JsonNode form
    ? Results.File(Path.Combine(AppContext.BaseDirectory, "forms", form["File"]!.GetValue<string>()), "application/pdf")
    : Results.NotFound());

app.Run();

