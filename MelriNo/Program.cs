/*
 * Entry point: builds the web host with AddComDiscovery, the ServiceCollectionExtensions
 * registrations and AddInfrastutureServices, then adds the local-only filter, optional Swagger and
 * the standard pipeline. It schedules the Hangfire status job after Build, because the job setup
 * reads services from the built provider, and then runs the server.
 */
using Microsoft.AspNetCore.Builder;
using MelviTec.Domain.ConfigurationOptions;
using MelviTec.Services;
using MelviTec.Services.Extensions;
using MelriNo.Extensions;

internal class Program
{
    #region Main

    private static void Main(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);

        builder.Services
            .AddComDiscovery()
            .AddCofigurationOptions(builder)
            .AddWebServerConfiguration(builder)
            .AddPolicies()
            .AddSpecializedLogging()
            .AddControllersWithOptions()
            .AddAuthenticationWithOptions(builder)
            .AddSwagger()
            .AddHanfireServices()
            .AddInfrastutureServices();

        var app = builder.Build();
        app?.UseRemoteIpMiddleware()
            ?.UseSwaggerIfNeccesary()
            ?.UseRequirredToPipeline();

        app?.StartHangfireJobs();
        app?.Run();
    }
    #endregion
}
