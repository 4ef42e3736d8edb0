/*
 * Builds and runs the kiosk's Blazor server app. It registers the HTTP clients, token services,
 * back-end services, Quartz and the JSON localizer, then builds the static Serilog logger with an
 * OpenTelemetry sink and a daily file sink. After the app is built, it schedules PingJob on the
 * scheduler and sets up the request pipeline before blocking in Run.
 */
using SelfService.Components;
using MatBlazor;
using System.Globalization;
using SelfService.Services.Abstraction;
using SelfService.Services;
using SelfService.Services.Translate;
using Microsoft.Extensions.Localization;
using SelfService.Services.Auth;
using Serilog;
using Serilog.Events;
using Quartz;
using SelfService.Quartz;
using Microsoft.AspNetCore.Builder;
using System.Net.Http;
using Serilog.Settings.Configuration;
using Serilog.Context;
using System.Text;
using Microsoft.AspNetCore.Mvc;
internal class Program
{
    private static async Task Main(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        // With Manual, client certificates come only from the handler's ClientCertificates
        // collection, which nothing here fills; the handler is used only by the OpenTelemetry sink
        // below.
        var handler = new HttpClientHandler()
        {
            ClientCertificateOptions = ClientCertificateOption.Manual
        };

        builder.Services.AddSingleton<NavigatorService>();
     
        builder.Services.AddSingleton<ServiceEnricher>();
        builder.Services.AddLogging(options =>
        {
         options.AddConsole();
        });
       
        // Also registers the two identity server configs as singletons, which the two AuthService
        // registrations that follow need in order to resolve.
        builder.Services.AddHttpClients(builder.Configuration);

        builder.Services.AddTransient<AuthService<InternalKeycloakConfig>>();
        builder.Services.AddTransient<AuthService<ExternalKeycloakConfig>>();
        builder.Services.AddSingleton<IMachineService, MachineService>();
        // As a singleton, this service keeps the one transient AuthService it receives at
        // construction for the app's whole lifetime.
        builder.Services.AddSingleton<IXRIDEXService>();
        builder.Services.AddSingleton<BPIService>();
        builder.Services.AddSingleton<PortalService>();
        builder.Services.AddTransient<AdminService>();
        builder.Services.AddSingleton<ResponseMessageService>();
        builder.Services.AddSingleton<PingJob>();
        builder.Services.AddQuartz();
        builder.Services.AddQuartzHostedService(opt =>
        {
            // Shutdown waits for a ping that is already running to finish.
            opt.WaitForJobsToComplete = true;
        });

        // With dispose set, the static Log.Logger is closed and flushed when the provider is
        // disposed at shutdown.
        builder.Logging.AddSerilog(dispose: true);
        builder.Services.AddRazorComponents()
            .AddInteractiveServerComponents();
        builder.Services.AddMatBlazor();

        builder.Services.AddLocalization(options =>
        {
            options.ResourcesPath = "Resources";
            // JsonStringLocalizer builds its file name from CurrentUICulture.Name, so with this
            // culture it reads Resources/ro-RO.json.
            var cultureInfo = new CultureInfo("ro-RO");
            CultureInfo.CurrentCulture = cultureInfo;
            CultureInfo.CurrentUICulture = cultureInfo;
            // These assignments run only when localization options are first resolved, not at
            // registration. The DefaultThread values also cover threads created afterwards.
            CultureInfo.DefaultThreadCurrentCulture = cultureInfo;
            CultureInfo.DefaultThreadCurrentUICulture = cultureInfo;
        });
        // Registered after AddLocalization, so resolving IStringLocalizerFactory returns this
        // factory, as the last registration wins.
        builder.Services.AddSingleton<IStringLocalizerFactory, JsonStringLocalizerFactory>();
        string logDirectory = builder.Configuration.GetValue<string>("LogPath") ?? @"c:\logs\";

        // With these values the file sink flushes to disk every second, starts a new file each day
        // and keeps 22 files.
        var flushInterval = TimeSpan.FromSeconds(1);
        var logFilePath = Path.Combine(logDirectory, "SelfService.log");
      
        // Enrich.With<ServiceEnricher>() makes its own enricher instance, separate from the DI
        // singleton registered above; both read the static Machine.MachineCode.
        Log.Logger = new LoggerConfiguration()
             .ReadFrom.Configuration(builder.Configuration)
            .Enrich.With<ServiceEnricher>()
            .Enrich.FromLogContext()
            .WriteTo.OpenTelemetry(options =>
            {
                options.Endpoint = builder.Configuration.GetValue<string>("TelemetryUrl") ?? "";
                options.Protocol = Serilog.Sinks.OpenTelemetry.OtlpProtocol.HttpProtobuf;
                options.HttpMessageHandler = handler;
                options.ResourceAttributes = new Dictionary<string, object>
                {
                    ["service.name"] = builder.Configuration.GetValue<string>("TelemetryServiceName") ?? "SelfService",
                    ["index"] = 10,
                    ["flag"] = true
                };
                options.Headers = new Dictionary<string, string>
                {
                    ["Authorization"] = builder.Configuration.GetValue<string>("TelemetryAuth") ?? ""
                };
            })
            .WriteTo.File(logFilePath, rollingInterval: RollingInterval.Day, retainedFileCountLimit: 22, encoding: Encoding.UTF8, flushToDiskInterval: flushInterval, outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}")
          .CreateLogger();

        var app = builder.Build();
        var schedulerFactory = app.Services.GetRequiredService<ISchedulerFactory>();
        var scheduler = await schedulerFactory.GetScheduler();
        var pingJobDetail = JobBuilder.Create<PingJob>()
            .WithIdentity("pingJob", "pingJob")
            .Build();
        // The first firing comes 5 seconds after this line runs, then one every 300 seconds (5
        // minutes), with no end.
        var pingJobTrigger = TriggerBuilder.Create()
            .WithIdentity("pingJobTrigger", "pingJobTrigger")
            .StartAt(DateTimeOffset.Now.AddSeconds(5))
            .WithSimpleSchedule(x =>
            { 
                x.WithIntervalInSeconds(300).RepeatForever();
            })
            .Build();
        // Jobs scheduled before Run start firing once the hosted service starts the scheduler.
        await scheduler.ScheduleJob(pingJobDetail, pingJobTrigger);
        // In Development no exception handler is added here.
        if (!app.Environment.IsDevelopment())
        {
            // The error page is rendered in a new DI scope, not the failed request's scope.
            app.UseExceptionHandler("/Error", createScopeForErrors: true);
        }
       
        app.UseStaticFiles();
        // This has to stay between static files and the component endpoints.
        app.UseAntiforgery();
        app.MapRazorComponents<App>()
            .AddInteractiveServerRenderMode();
        app.Run();
    }
}
