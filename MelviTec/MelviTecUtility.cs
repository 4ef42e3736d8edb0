/*
 * Registers one IMelviTec implementation in a dependency-injection container: the production one
 * with its configuration and hardware service singletons, or the development one alone. After the
 * provider is built, InitializeServices resolves IMelviTec and starts the board only for
 * production.
 */
using HardwareAccess.Domain;
using HardwareAccess.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using MelviTec.DataTransfer;
using System;
using System.Threading.Tasks;

namespace MelviTec
{
	public static class MelviTecUtility
	{
		public static void AddServicesForProduction(IServiceCollection services, ApplicationPaths applicationPaths, HardwareConfiguration hardwareConfig, DeviceConfiguration deviceConfig)
		{
			// TryAddSingleton leaves an existing registration of these configuration types in
			// place.
			services.TryAddSingleton(applicationPaths);
			services.TryAddSingleton(hardwareConfig);
			services.TryAddSingleton(deviceConfig);
			services.AddSingleton<MicroControllerService>();
			services.AddSingleton<PosPaymentService>();
			services.AddSingleton<ScannerService>();
			services.AddSingleton<SignaturePadService>();
			services.AddSingleton<IMelviTec, MelviTecProduction>();
		}

		public static void AddServicesForDevelopment(IServiceCollection services)
		{
			services.AddSingleton<IMelviTec, MelviTecDevelopment>();
		}

		public static Task InitializeServices(IServiceProvider services)
		{
			var machine = services.GetRequiredService<IMelviTec>();
			// Any other implementation needs no start-up, so a completed task is returned.
			if (machine is MelviTecProduction machineProduction)
				return machineProduction.InitBoard();
			return Task.CompletedTask;
		}
	}
}
