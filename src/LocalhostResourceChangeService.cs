using System.Linq;
using NationalInstruments.SourceModel;
using NationalInstruments.SystemApi;
using NationalInstruments.SystemApi.Hardware;
using NationalInstruments.SystemApi.SystemManagement;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.Remote.SystemManagement
{
    /// <summary>
    /// Publishes failed experts and installed software only for the local system controller; it
    /// applies no changes.
    /// </summary>
    internal sealed class LocalhostResourceChangeService : SystemApiResourceChangeService
    {
        protected override void UpdateContentFromBag(
            ISystemApiBackEnd backEnd, 
            ISystemModelContent content, 
            IReadOnlyPropertyBag bag,
            IDiscoveryModificationContext context)
        {
            if (!DiscoveryUtilities.IsLocalSystemController(content))
            {
                return;
            }

            // Values go on the catalog item root rather than the content itself, so First throws
            // if no ancestor is a catalog root.
            var rootOfSystemController = content.SelfAndAncestorContent.First(CatalogItemUtilities.IsContentRootOfCatalogItem);
            var softwareQueryStatus = backEnd.GetInstalledSoftwareQueryResult(out var installedSoftware);
            var failedExperts = backEnd.FailedExperts;
            // The list is always set, possibly empty, so a recovered system clears earlier
            // failures.
            context.SetValue(rootOfSystemController, SystemControllerSymbols.FailedExperts, failedExperts.Select(x => x.DisplayName).ToList());
            context.SetValue(rootOfSystemController, SystemControllerSymbols.IsAnyFailedExpertDevelopmentBuild, failedExperts.Any(IsFailedExpertADevelopmentBuild));
            context.SetValue(rootOfSystemController, SystemControllerSymbols.InstalledSoftwareQueryStatus, softwareQueryStatus);

            // Packages are only written on success, so a failed query leaves the previous package
            // list in place while the status reports the failure.
            if (softwareQueryStatus == InstalledSoftwareQueryStatus.Succeeded)
            {
                context.SetValue(rootOfSystemController, SystemControllerSymbols.InstalledSoftwarePackages, installedSoftware);
            }
        }

        private bool IsFailedExpertADevelopmentBuild(ExpertDetails failedExpert)
        {
            // Any 'd' anywhere in the version string counts as a development build.
            return failedExpert.ProductVersion.Contains('d');
        }

        protected override void ApplyChangeToBag(
            ISystemApiBackEnd backEnd, 
            ResourceChangeDescriptor changeDescriptor,
            PropertyBag bag, 
            IResourceChangeContext context)
        {
        }

        /// <summary>
        /// Returning false for every mode means this service never takes part in deployment
        /// changes.
        /// </summary>
        protected override bool SupportsChangeModeForDeployment(ResourceChangeMode mode)
        {
            /* Localhost support for modifications with mode: ModifyOrDeploy is disabled on purpose.
               This is because localhost deployment has a special flow, and there is a better flow that is available for use.
               To make new deployments to localhost faster to add, it is suggested that when a new change is added to this
               ResourceChangeService and can be used with ModifyOrDeploy, the new change is also checked and error returned if
               it is being used from localhost. The existing Deployment to localhost flow will eventually be replaced with the 
               DeploymentOrchestration system used by remote systems. But for any new additions for now, please make new deployments
               to localhost faster/easier to add.
            */
            return false;
        }
    }
}
