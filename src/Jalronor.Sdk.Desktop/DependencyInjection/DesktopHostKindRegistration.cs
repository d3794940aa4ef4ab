/*
 * Registers the given host kind as a singleton instance, so resolving DesktopHostKind returns that
 * same value.
 */
using Microsoft.Extensions.DependencyInjection;

namespace Jalronor.Sdk.Desktop.DependencyInjection;

internal static class DesktopHostKindRegistration
{
  public static IServiceCollection AddDesktopHostKind(
    this IServiceCollection services,
    DesktopHostKind kind) => services.AddSingleton(typeof(DesktopHostKind), kind);
}
