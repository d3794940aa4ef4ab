/*
 * Registers the machine's file reading and TCP loopback listening as singletons, one shared
 * instance each, and returns the same collection so registration calls can be chained.
 */
using Jalronor.Sdk.Desktop.Files;
using Jalronor.Sdk.Desktop.Machine;
using Jalronor.Sdk.Desktop.Network;
using Microsoft.Extensions.DependencyInjection;

namespace Jalronor.Sdk.Desktop.DependencyInjection;

internal static class MachineIoRegistration
{
  public static IServiceCollection AddDesktopMachineIo(this IServiceCollection services)
  {
    services.AddSingleton<IMachineFiles, SystemMachineFiles>();
    services.AddSingleton<ILoopbackListeners, TcpLoopbackListeners>();
    return services;
  }
}
