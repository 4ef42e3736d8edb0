/*
 * Holds the service registrations that Program chains at startup: option classes bound to
 * MachineSettings sections, Kestrel HTTPS with a certificate from CertificateHelper, an allow-all
 * CORS policy, controllers with string enums, X-API-KEY authentication, Swagger with the matching
 * key scheme, in-memory Hangfire with one worker and a date-named file logger. Each method returns
 * the same collection so the calls can be chained, and the methods that take the builder do
 * nothing when it is null.
 */
using Hangfire;
using Hangfire.MemoryStorage;
using Microsoft.AspNetCore.Builder;
using Microsoft.OpenApi.Models;
using MelviTec.Domain.ConfigurationOptions;
using MelviTec.Domain.Entities;
using MelviTec.Infrastructure.Handlers;
using MelviTec.Infrastructure.Helpers;
using MelviTec.AplicationCore.Contracts;
using MelviTec.Infrastructure.Workers;
using System.Text.Json.Serialization;
using MelviTec.Domain.Exceptions;
using System.Configuration;
using NReco.Logging.File;

namespace MelriNo.Extensions
{
    internal static class ServiceCollectionExtensions
    {
        internal static IServiceCollection AddCofigurationOptions(
            this IServiceCollection services,
            WebApplicationBuilder builder)
        {
            if (builder != null)
            {
                // MachineSettingsOptions binds the parent section and each subsection gets its own
                // option type, so a consumer can inject only the part it needs.
                services.Configure<MachineSettingsOptions>(builder.Configuration.GetSection("MachineSettings"));
                services.Configure<ApplicationPathsOptions>(builder.Configuration.GetSection("MachineSettings:ApplicationPaths"));
                services.Configure<DeviceConfigurationOptions>(builder.Configuration.GetSection("MachineSettings:DeviceConfiguration"));
                services.Configure<ComPortSettingsOptions>(builder.Configuration.GetSection("MachineSettings:ComPortSettings"));
                services.Configure<CmsSettingsOptions>(builder.Configuration.GetSection("MachineSettings:CmsSettings"));
                services.Configure<PosSettingsOptions>(builder.Configuration.GetSection("MachineSettings:PosSettings"));
                services.Configure<StaplerOptions>(builder.Configuration.GetSection("MachineSettings:Stapler"));
            }
            return services;
        }

        internal static IServiceCollection AddWebServerConfiguration(this IServiceCollection services, WebApplicationBuilder builder)
        {
            if (builder != null)
            {
                // The certificate is loaded once, before Kestrel is configured, and it becomes the
                // default for HTTPS endpoints; the endpoint definitions come from the Kestrel
                // section applied afterwards.
                var certificate = CertificateHelper.GetX509Certificate2();
                builder.WebHost.ConfigureKestrel(serverOptions =>
                {
                    serverOptions.ConfigureHttpsDefaults(configureOptions =>
                    {
                        configureOptions.ServerCertificate = certificate;
                    });
                    serverOptions.Configure(builder.Configuration.GetSection("Kestrel"));
                });
            }
            return services;
        }

        internal static IServiceCollection AddPolicies(this IServiceCollection services)
        {

            services.AddCors(options =>
            {
                // AllowAll is the name that UseRequirredToPipeline passes to UseCors.
                options.AddPolicy("AllowAll", builder =>
                {
                    builder.AllowAnyOrigin()
                        .AllowAnyMethod()
                        .AllowAnyHeader();
                });
            });

            services.AddHttpContextAccessor();
            return services;
        }

        internal static IServiceCollection AddControllersWithOptions(this IServiceCollection services)
        {
            services.AddControllers()
                .AddJsonOptions(options =>
                    {
                        // Enums are written and read as their names rather than numbers, e.g.
                        // LogLevel.Warning as "Warning".
                        options.JsonSerializerOptions.Converters.Add(new JsonStringEnumConverter());
                    });
            return services;
        }

        internal static IServiceCollection AddAuthenticationWithOptions(this IServiceCollection services, WebApplicationBuilder builder)
        {
            if (builder != null)
            {
                // A missing key throws at startup, but an empty string passes this check, and the
                // block below then registers no scheme at all.
                var apiKey = builder.Configuration.GetValue<string>("MachineSettings:ApiKey") ?? 
                    throw new ConfigurationErrorsException($"Configuration Api Key missing");

                if (!string.IsNullOrEmpty(apiKey))
                {
                    services.AddAuthentication("ApiKey")
                    .AddScheme<ApiKeyOptions, ApiKeyAuthenticationHandler>("ApiKey", options =>
                    {
                        // This header name matches the Swagger definition, so the Swagger UI sends
                        // the key in the same header.
                        options.HeaderName = "X-API-KEY";
                        options.TokenValue = apiKey;
                    });
                }
                
            }
            return services;
        }
        internal static IServiceCollection AddSwagger(this IServiceCollection services)
        {
            // Add services to the container.
            services.AddEndpointsApiExplorer();
            services.AddSwaggerGen(setup =>
            {
                setup.AddSecurityDefinition("ApiKey", new OpenApiSecurityScheme
                {
                    In = ParameterLocation.Header,
                    Description = "Please specify ApiKey.",
                    Name = "X-API-KEY",
                    Type = SecuritySchemeType.ApiKey
                });
                // The requirement applies the ApiKey scheme to every operation in the document;
                // the empty list means no scopes.
                setup.AddSecurityRequirement(new OpenApiSecurityRequirement
                {
                    {
                        new OpenApiSecurityScheme
                        {
                          Reference = new OpenApiReference
                          {
                              Type = ReferenceType.SecurityScheme,
                              Id = "ApiKey"
                          }
                        },
                        new List<string>()
                    }
                });
            });
            return services;
        }

        internal static IServiceCollection AddHanfireServices(this IServiceCollection services)
        {
            // Hangfire Configuration
            services.AddHangfire(config => config.UseStorage(new MemoryStorage()));
            // With one worker, jobs run one at a time, even when status runs overlap.
            services.AddHangfireServer(options => options.WorkerCount = 1);

            // Register workers
            services.AddSingleton<IMachineStatusUpdateWorker, MachineStatusUpdateWorker>();
            return services;
        }

        internal static IServiceCollection AddSpecializedLogging(this IServiceCollection services)
           => services.AddLogging(loggingBuilder =>
           {
               var logPath = Path.Combine(AppContext.BaseDirectory, "logs");
               Directory.CreateDirectory(logPath);
               // The date is fixed when logging is configured, so the file keeps the name of the
               // start-up day for the whole run.
               var logFile = Path.Combine(logPath, $"app-{DateTime.Now:yyyy-MM-dd}.log");

               // Entries at Debug and above are appended; the options cap a file at 5,000,000
               // bytes and keep up to 30 rolled files.
               loggingBuilder.AddProvider(new FileLoggerProvider(
                      logFile,
                      new FileLoggerOptions
                      {
                          Append = true,
                          FileSizeLimitBytes = 5000000, // 5MB
                          MaxRollingFiles = 30,
                          MinLevel = LogLevel.Debug
                      }));
           });
    }
}
