// A stand-in for the BPI back-end (an outside server, not rebuilt). It serves on loopback what the
// kiosk web app's BPIService calls, from the data in data.json: persons by identification code with
// their addresses and e-mails, debtors by application type, the nomenclatures of a request, the
// kiosk user's roles and the counties. A saved request gets the next registration number and is kept
// in memory (listed at GET requests). Every call needs a bearer token (of the internal Keycloak).
using System.Collections.Concurrent;
using System.Text.Json.Nodes;

// Each list answer is an envelope holding metadata.totalCount and a data array of deep copies of
// the items, and a list looked up by an application type with no entry comes back as an empty
// envelope rather than 404. The token check looks only for an Authorization header that starts
// with "Bearer " and has non-blank text after it. Numbering starts from lastInputNumber in
// data.json, so the first saved request gets that value plus 1, and Interlocked.Increment keeps
// concurrent saves from sharing a number.
var builder = WebApplication.CreateBuilder(args);
var app = builder.Build();
var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, app.Configuration["DataFile"] ?? "data.json")))!;
var requests = new ConcurrentDictionary<string, JsonObject>();
var inputNumber = data["lastInputNumber"]!.GetValue<int>();

app.Use(async (context, next) =>
{
    var authorization = context.Request.Headers.Authorization.ToString();
    if (!authorization.StartsWith("Bearer ") || string.IsNullOrWhiteSpace(authorization["Bearer ".Length..]))
    {
        context.Response.StatusCode = StatusCodes.Status401Unauthorized;
        return;
    }
    await next();
});

JsonArray List(string name) => data[name]!.AsArray();
IEnumerable<JsonNode> Persons(string code) => List("persons").Where(p => p!["identificationCode"]!.GetValue<string>() == code)!;
JsonNode? Person(string id) => List("persons").FirstOrDefault(p => p!["id"]!.GetValue<string>() == id);
IResult Envelope(IEnumerable<JsonNode?> items) =>
    Results.Text(new JsonObject { ["metadata"] = new JsonObject { ["totalCount"] = items.Count() }, ["data"] = new JsonArray(items.Select(i => i?.DeepClone()).ToArray()) }.ToJsonString(), "application/json");
IResult ByApplicationType(string name, string applicationTypeId) => Envelope(data[name]![applicationTypeId]?.AsArray() ?? new JsonArray());

app.MapGet("persons", (string identificationCode) => Envelope(Persons(identificationCode).Select(p =>
    (JsonNode)new JsonObject { ["id"] = p["id"]!.DeepClone(), ["firstName"] = p["firstName"]!.DeepClone(), ["lastName"] = p["lastName"]!.DeepClone(), ["identificationCode"] = p["identificationCode"]!.DeepClone() })));
app.MapGet("persons/{id}/addresses", (string id) => Person(id) is JsonNode p ? Envelope(p["addresses"]!.AsArray()) : Results.NotFound());
app.MapGet("persons/{id}/emails", (string id) => Person(id) is JsonNode p ? Envelope(p["emails"]!.AsArray()) : Results.NotFound());
app.MapGet("debtors", (string identificationCode, string applicationTypeId) => Envelope(List("debtors").Where(d =>
    d!["identificationCode"]!.GetValue<string>() == identificationCode && d["applicationTypeId"]!.GetValue<string>() == applicationTypeId)));
app.MapGet("eligible-applicants", (string identificationCode, string applicantTypeId, string countryId) => Envelope(Persons(identificationCode).Select(p =>
    (JsonNode)new JsonObject { ["referencePartId"] = p["referencePartId"]!.DeepClone(), ["partId"] = p["id"]!.DeepClone(), ["name"] = $"{p["lastName"]} {p["firstName"]}", ["identificationCode"] = identificationCode, ["personType"] = "PF" })));
foreach (var (route, name) in new[] { ("application-types", "applicationTypes"), ("virtual-address-types", "virtualAddressTypes"), ("languages", "languages"), ("document-types", "documentTypes"), ("regime-supplies", "regimeSupplies"), ("countries", "countries") })
    app.MapGet(route, () => Envelope(List(name)));
app.MapGet("application-types/{id}/upload-document-types", (string id) => ByApplicationType("uploadDocumentTypes", id));
app.MapGet("application-types/{id}/applicant-types", (string id) => ByApplicationType("applicantTypes", id));
app.MapGet("application-types/{id}/response-methods", (string id) => ByApplicationType("responseMethods", id));
app.MapGet("user-role", () => Results.Text(data["userRole"]!.ToJsonString(), "application/json"));
app.MapGet("counties", () => Results.Text(List("counties").ToJsonString(), "application/json"));

// A request is saved when its applicant, address, role and transmission types are known; the answer
// is the new request's id.
app.MapPost("requests", async (HttpRequest http) =>
{
    var body = (await JsonNode.ParseAsync(http.Body))!;
    var request = body["request"]!;
    var applicant = List("persons").FirstOrDefault(p => p!["referencePartId"]!.GetValue<string>() == request["applicant"]?["referencePartId"]?.GetValue<string>());
    var modes = data["responseMethods"]![request["applicationTypeId"]?.GetValue<string>() ?? ""]?.AsArray().Select(m => m!["receivingMode"]!).ToList() ?? new();
    var transmissionTypes = request["transmissionTypeIds"]?.AsArray().Select(id => modes.FirstOrDefault(m => m["id"]!.GetValue<string>() == id?.GetValue<string>())).ToList() ?? new();
    if (applicant == null
        || !applicant["addresses"]!.AsArray().Any(a => a!["partAddressId"]!.GetValue<string>() == request["applicant"]!["addresses"]?[0]?.GetValue<string>())
        || !data["userRole"]!["roles"]!.AsArray().Any(r => r!["idRole"]!.GetValue<string>() == request["userRole"]?["id"]?.GetValue<string>())
        || transmissionTypes.Count == 0 || transmissionTypes.Contains(null))
    {
        return Results.BadRequest("Unknown applicant, address, role or transmission type");
    }

    var id = Guid.NewGuid().ToString();
    requests[id] = new JsonObject
    {
        ["applicationId"] = id,
        ["inputNumberIxridex"] = Interlocked.Increment(ref inputNumber),
        ["inputDateIxridex"] = DateTime.Now,
        ["state"] = "INREGISTRATA",
        ["transmissionTypes"] = new JsonArray(transmissionTypes.Select(t => t!.DeepClone()).ToArray()),
        ["languageId"] = request["language"]?.DeepClone(),
        ["documentTypeId"] = body["documentTypeId"]?.DeepClone(),
        ["receiveFormId"] = request["receiveFormId"]?.DeepClone(),
        ["supplyRegime"] = request["supplyRegime"]?.DeepClone(),
        ["applicantDetails"] = $"{applicant["lastName"]} {applicant["firstName"]}",
        ["applicantEmailId"] = request["applicantEmailId"]?.DeepClone(),
        ["documents"] = body["documents"]?.AsArray().Count ?? 0
    };
    app.Logger.LogInformation("Request {Id} saved with number {Number}", id, requests[id]["inputNumberIxridex"]);
    return Results.Text(id);
});
app.MapGet("requests", () => requests.Values);
app.MapGet("requests/{id}", (string id) => requests.TryGetValue(id, out var request) ? Results.Text(request.ToJsonString(), "application/json") : Results.NotFound());

app.Run();
