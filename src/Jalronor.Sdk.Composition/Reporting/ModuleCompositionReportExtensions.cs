/*
 * Lists the migration assemblies named in a composition report: the module named "Persistence"
 * comes first, then the others in report order, and each assembly appears only once.
 */
using System.Reflection;

namespace Jalronor.Sdk.Composition.Reporting;

/// <summary>
/// Reads what a module composition report holds.
/// </summary>
public static class ModuleCompositionReportExtensions
{
    /// <summary>
    /// Compared ordinally, so a module named "persistence" is ordered with the rest.
    /// </summary>
    private const string ThePersistence = "Persistence";

    extension(ModuleCompositionReport report)
    {
        /// <summary>
        /// The assemblies that carry migrations, the persistence module's first, each once.
        /// </summary>
        /// <returns>The assemblies.</returns>
        public IReadOnlyList<Assembly> MigratingAssemblies()
        {
            ArgumentNullException.ThrowIfNull(report);

            var migratingModules = report.Modules.Where(module => module.Migrations is not null).ToList();
            var assemblies = new List<Assembly>();
            // Distinct keeps each assembly where it first appears. For example, modules A(asm1),
            // Persistence(asm2) and B(asm1) give asm2, asm1.
            assemblies.AddRange(
                migratingModules
                   .Where(module => string.Equals(module.Name, ThePersistence, StringComparison.Ordinal))
                   .Concat(migratingModules.Where(module => !string.Equals(
                                                      module.Name,
                                                      ThePersistence,
                                                      StringComparison.Ordinal)))
                   .Select(module => module.Migrations!)
                   .Distinct());

            return assemblies;
        }
    }
}
