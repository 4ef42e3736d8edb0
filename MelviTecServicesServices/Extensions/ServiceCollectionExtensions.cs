/*
 * Registers the machine's services in the dependency-injection container through two extension
 * methods. AddComDiscovery builds the board client from the COM port options.
 * AddInfrastutureServices registers the hardware, printing, payment, scanning, OCR and signature
 * services, mostly as singletons. Several registrations are factory lambdas that read IOptions
 * values only when the service is first resolved, so those options must be bound by then. The
 * values read are handed to constructors once, so later changes to the options do not reach an
 * instance already built.
 */
using HardwareAccess.Domain;
using HardwareAccess.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using MelviTec.AplicationCore.Contracts;
using MelviTec.Domain.ConfigurationOptions;
using MelviTec.Infrastructure.Services;
using MelviTec.Services.Framework48;
using MelviTec.Services.Framework48.Extensions;
using MelviTec.Services.Services;

namespace MelviTec.Services.Extensions;

public static class ServiceCollectionExtensions
{
    /// <summary>
    /// The devices on serial ports: the microcontroller board on ComPortSettings:MicroControllerCom.
    /// </summary>
    public static IServiceCollection AddComDiscovery(this IServiceCollection services)
    {
        // Only MicroControllerCom is copied from ComPortSettingsOptions into a new
        // HardwareConfiguration, and the logger is resolved explicitly because the constructor is
        // called by hand.
        services.AddSingleton<IHardwareSerialMicroController>(serviceProvider => new MicroControllerService(
            new HardwareConfiguration { MicroControllerCom = serviceProvider.GetRequiredService<IOptions<ComPortSettingsOptions>>().Value.MicroControllerCom },
            serviceProvider.GetRequiredService<ILogger<MicroControllerService>>()));
        return services;
    }

    /// <summary>
    /// The services behind the controllers. The operation handler, the board service and the CMS
    /// client are singletons: the handler's per-device locks and the board's state must be shared by
    /// all requests, and the board service is also the hosted service that initialises the board.
    /// </summary>
    public static IServiceCollection AddInfrastutureServices(this IServiceCollection services)
    {
        services.AddSingleton<IOperationHandler, OperationHandler>();
        services.AddSingleton<CmsInteractionService>();
        // The interface forwards to the concrete registration, so ICmsInteractionService and
        // CmsInteractionService resolve to one shared instance instead of two.
        services.AddSingleton<ICmsInteractionService>(serviceProvider => serviceProvider.GetRequiredService<CmsInteractionService>());

        services.AddSingleton<HpAndDrumService>();
        services.AddSingleton<IHpAndDrumService>(serviceProvider => serviceProvider.GetRequiredService<HpAndDrumService>());
        // The hosted-service factory returns that same singleton, so the host starts and stops the
        // instance that IHpAndDrumService callers use; AddHostedService<HpAndDrumService>() would
        // construct a second, separate instance with its own board state.
        services.AddHostedService(serviceProvider => serviceProvider.GetRequiredService<HpAndDrumService>());
        services.AddSingleton<IPrintService, PrintService>();
        services.AddPrintWrapper();
        services.AddSingleton<IStaplerService, StaplerService>();

        services.AddSingleton<IPosPaymentService, PosPaymentService>();
        services.AddSingleton(serviceProvider =>
        {
            var posCom = serviceProvider.GetRequiredService<IOptions<ComPortSettingsOptions>>().Value.PosCom;
            var posSettings = serviceProvider.GetRequiredService<IOptions<PosSettingsOptions>>().Value;
            // An empty PosCom is passed as null rather than as an empty string; the timeout comes
            // from DeviceConfigurationOptions and the host and port from PosSettingsOptions, all
            // read once when the wrapper is built.
            return new PosPaymentWrapper(serviceProvider.GetRequiredService<ILogger<PosPaymentWrapper>>(),
                string.IsNullOrEmpty(posCom) ? null : posCom,
                serviceProvider.GetRequiredService<IOptions<DeviceConfigurationOptions>>().Value.PosTimeout,
                posSettings.Host, posSettings.Port);
        });
        services.AddSingleton<IPaymentStorageService, PaymentStorageService>();
        services.AddSingleton<IPaymentStorageRepository, LiteDbService>();

        services.AddSingleton<IScannersService, ScannersService>();
        services.AddSingleton<IOcrService, OcrService>();
        // The constructor gets the OCR training data path from ApplicationPathsOptions and the
        // IOcrService singleton registered just above, so both OCR services share one IOcrService
        // instance.
        services.AddSingleton<IIdentityCardOcrService>(serviceProvider => new IdentityCardOcrService(
            serviceProvider.GetRequiredService<IOptions<ApplicationPathsOptions>>().Value.OcrTrainingData,
            serviceProvider.GetRequiredService<IOcrService>()));

        services.AddSingleton<IModernSignaturePadService, ModernSignaturePadService>();
        services.AddSingleton(serviceProvider => new SignaturePadWrapper(
            serviceProvider.GetRequiredService<IOptions<ApplicationPathsOptions>>().Value.SignaturesDir,
            serviceProvider.GetRequiredService<ILogger<SignaturePadWrapper>>()));
        return services;
    }
}
