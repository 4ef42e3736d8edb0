/*
 * Registers the hardware wrappers as singletons, so one container shares a single instance of
 * each. The factory lambdas run on first resolve, not at registration. AddPosPaymentWrapper
 * resolves an ILogger without adding logging itself, so logging must already be registered, for
 * example by AddSignaturePad.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;

namespace MelviTec.Services.Framework48.Extensions
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddSignaturePad(this IServiceCollection services, string signaturesDir)
        {
            services.AddLogging(builder =>
            {
                builder.AddConsole();
                builder.AddDebug();
            });
            services.AddSingleton(serviceProvider =>
            {
                var logger = serviceProvider.GetRequiredService<ILogger<SignaturePadWrapper>>();
                return new SignaturePadWrapper(signaturesDir, logger);
            });
            return services;
        }
        public static IServiceCollection AddPosPaymentWrapper(this IServiceCollection services, string posCom, TimeSpan posTimeout)
        {
            services.AddSingleton(serviceProvider =>
            {
                var logger = serviceProvider.GetRequiredService<ILogger<PosPaymentWrapper>>();
                // Only the port and timeout are passed, so the constructor's host and port
                // defaults apply; they are used only when posCom is null.
                return new PosPaymentWrapper(logger, posCom, posTimeout);
            });
            return services;
        }
        public static IServiceCollection AddPrintWrapper(this IServiceCollection services)
        {
            services.AddSingleton<PrintWrapper>();
            return services;
        }
    }
}
