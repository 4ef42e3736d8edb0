// A stand-in for the IXRIDEX portal (PortalUrl, 127.0.0.1:5082) and the IXRIDEX registry back-end
// (IXRIDEXUrl, 127.0.0.1:5083), outside servers that are not rebuilt. One process serves both, because
// the portal generates the calculation notes that the registry then shows and takes payments for.
// Its data (persons, companies, reasons, terms, notes by voucher) comes from data.json and is kept in
// memory; every api/ call needs a bearer token. The payments reported are listed at GET payments.
using System.Text.Json.Nodes;

var builder = WebApplication.CreateBuilder(args);
var app = builder.Build();
var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, app.Configuration["DataFile"] ?? "data.json")))!;
var notes = data["notes"]!.AsObject();
var payments = new JsonArray();
var voucherCount = 0;

app.Use(async (context, next) =>
{
    var authorization = context.Request.Headers.Authorization.ToString();
    if (context.Request.Path.StartsWithSegments("/api") && (!authorization.StartsWith("Bearer ") || authorization.Length <= "Bearer ".Length))
    {
        context.Response.StatusCode = StatusCodes.Status401Unauthorized;
        return;
    }
    await next();
});

// Portal
app.MapGet("api/v1/portal-core/interf/rc-core/companies/recom/search/company", (int page, int size, bool? active, string? companyCui, string? companyRcNr) =>
    new
    {
        content = data["companies"]!.AsArray()
            .Where(c => active != true || c!["active"]!.GetValue<bool>())
            .Where(c => companyCui == null || c!["cui"]!.ToString() == companyCui)
            .Where(c => companyRcNr == null || c!["registrationNumber"]!.GetValue<string>() == companyRcNr)
            .Skip(page * size).Take(size)
    });
app.MapGet("api/v1/portal-core/interf/rc-core/persons/natural/search", (string code) =>
    new { content = data["persons"]!.AsArray().Where(p => p!["code"]!.GetValue<string>().StartsWith(code)) });
app.MapGet("api/v1/portal-core/interf/document-menus/menu-code/TNC_FI", (string language) =>
    new { docHtml = (data["terms"]![language] ?? data["terms"]!["ro"])!.GetValue<string>() });
app.MapGet("api/v1/common-nomen/cc-reasons/active", (int maxResult) =>
    data["reasons"]!.AsArray().Where(r => r!["active"]!.GetValue<bool>()).Take(maxResult));
// A new calculation note, ready to pay, for the applicant (person or company) and the reason's fee.
app.MapPost("api/v1/portal-core/interf/complex-requests/generate-nc-request", (JsonObject request) =>
{
    var reason = data["reasons"]!.AsArray().FirstOrDefault(r => r!["id"]!.GetValue<string>() == request["reason"]?["id"]?.GetValue<string>());
    var companyId = request["companyId"]?.GetValue<string>();
    var company = data["companies"]!.AsArray().FirstOrDefault(c => c!["id"]!.GetValue<string>() == companyId);
    var applicant = request["person"]?["code"]?.GetValue<string>() ?? company?["name"]?.GetValue<string>();
    if (reason == null || applicant == null)
    {
        return Results.BadRequest(new { error = "reason and a person or company are required" });
    }
    lock (notes)
    {
        var voucherNumber = $"{DateTime.Now:yyyyMMdd}{++voucherCount:D6}";
        var period = request["period"] is JsonObject p ? $" {((string?)p["StartDate"])?[..10]} - {((string?)p["EndDate"])?[..10]}" : "";
        notes[voucherNumber] = new JsonObject
        {
            ["voucherNumber"] = voucherNumber,
            ["applicant"] = applicant,
            ["service"] = reason["description"]!.GetValue<string>() + period,
            ["issueDate"] = DateTime.Now.ToString("dd-MM-yyyy"),
            ["stare"] = "READY",
            ["email"] = null,
            ["moneda"] = "RON",
            ["valoare"] = reason["fee"]!.GetValue<decimal>()
        };
        app.Logger.LogInformation("Calculation note {VoucherNumber} generated for {Applicant}", voucherNumber, applicant);
        return Results.Ok(new { header = new { voucherNumber } });
    }
});

// IXRIDEX registry
app.MapGet("api/v1/calculation-notes/voucher/{voucherNumber}", (string voucherNumber) =>
{
    lock (notes)
    {
        return notes[voucherNumber] is JsonNode note ? Results.Text(note.ToJsonString(), "application/json") : Results.NotFound();
    }
});
// The terminal's answer: a payment marks the note PAID and keeps the receipt's email, a refused one
// ERROR (it may be paid again).
app.MapPost("api/v1/calculation-notes/pos-payment-complete/v2", (JsonObject report) =>
{
    var voucherNumber = report["voucherNumber"]!.GetValue<string>();
    lock (notes)
    {
        if (notes[voucherNumber] is not JsonObject note)
        {
            return Results.NotFound();
        }
        if (note["stare"]!.GetValue<string>() is not ("READY" or "ERROR"))
        {
            return Results.Conflict(new { error = $"note {voucherNumber} is {note["stare"]}" });
        }
        var paid = report["posResponse"]?["isSuccess"]?.GetValue<bool>() == true;
        note["stare"] = paid ? "PAID" : "ERROR";
        if (paid)
        {
            note["email"] = report["email"]?.DeepClone();
        }
        payments.Add(new JsonObject { ["received"] = DateTime.Now, ["paid"] = paid, ["report"] = report.DeepClone() });
        app.Logger.LogInformation("Payment of {VoucherNumber} reported: {State}", voucherNumber, note["stare"]);
        return Results.Ok();
    }
});
app.MapGet("payments", () => { lock (notes) return Results.Text(payments.ToJsonString(), "application/json"); });

app.Run();
