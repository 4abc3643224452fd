using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using NationalInstruments.SystemConfiguration;

namespace NationalInstruments.Remote.SystemManagement.Software
{
   /// <summary>
   /// Represents the result of software operations.
   /// </summary>
   internal sealed class SoftwareOperationResult
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="SoftwareOperationResult" /> class.
      /// </summary>
      /// <param name="canInstallUninstall">If set to <c>true</c>, can install or uninstall.</param>
      /// <param name="componentsToInstall">The list of software components that would be installed.</param>
      /// <param name="componentsToUninstall">The list of software components that would be uninstalled.</param>
      /// <param name="brokenDependencies">The list of broken dependencies left after uninstallation (if applicable).</param>
      public SoftwareOperationResult(
         bool canInstallUninstall,
         IEnumerable<SoftwareComponent>? componentsToInstall,
         IEnumerable<SoftwareComponent>? componentsToUninstall,
         IEnumerable<Dependency>? brokenDependencies)
      {
         // No check ties this flag to the lists: it may be false while the lists are empty, or
         // true while broken dependencies are present.
         CanInstallUninstall = canInstallUninstall;
         // Null lists are replaced with empty sequences so callers can enumerate these properties
         // without null checks. The argument sequences are stored as passed, not copied, so a lazy
         // query is re-evaluated on each enumeration.
         ComponentsToInstall = componentsToInstall ?? Enumerable.Empty<SoftwareComponent>();
         ComponentsToUninstall = componentsToUninstall ?? Enumerable.Empty<SoftwareComponent>();
         // An empty sequence here means no broken dependencies were reported, including when none
         // were supplied.
         BrokenDependencies = brokenDependencies ?? Enumerable.Empty<Dependency>();
      }

      /// <summary>
      /// Indicates if the install or uninstall can proceed or not.
      /// </summary>
      public bool CanInstallUninstall { get; }

      /// <summary>
      /// The list of software components that would be installed.
      /// </summary>
      public IEnumerable<SoftwareComponent> ComponentsToInstall { get; }

      /// <summary>
      /// The list of software components that would be uninstalled.
      /// </summary>
      public IEnumerable<SoftwareComponent> ComponentsToUninstall { get; }

      /// <summary>
      /// The list of broken dependencies left after uninstallation (if applicable).
      /// </summary>
      public IEnumerable<Dependency> BrokenDependencies { get; }
   }
}
