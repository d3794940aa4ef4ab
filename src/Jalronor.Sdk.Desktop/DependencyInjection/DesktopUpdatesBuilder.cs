using Jalronor.Sdk.Composition;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Jalronor.Sdk.Desktop.DependencyInjection;

/// <summary>  What configures how the host updates itself.  </summary>
public sealed class DesktopUpdatesBuilder
{
  /// <summary>  The services the updates were registered in. </summary>
  public required IServiceCollection Services { get; init; }

  /// <summary>  The options the host reads, with the effective defaults. </summary>
  public required DesktopUpdatesOptions Options { get; init; }

  /// <summary>  What the options were bound to. </summary>
  public required IConfiguration Configuration { get; init; }
}
