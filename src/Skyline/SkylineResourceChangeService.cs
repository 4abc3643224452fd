/*
 * Copies properties of a remote system controller onto the root content of its target system, and
 * reports every deployment change mode as unsupported. Only UpdateContentFromBag does work. It
 * returns early unless the back end is a discovery back end and the content is a remote system
 * controller. It then writes installed packages, image name, image version and the admin-password
 * flag onto the first self-or-ancestor content that roots a catalog item.
 */
using NationalInstruments.SourceModel;
using NationalInstruments.SystemApi;
using NationalInstruments.SystemApi.SystemManagement;
using NationalInstruments.SystemManagement;
using System.Linq;

namespace NationalInstruments.Remote.SystemManagement.Skyline
{
    internal class SkylineResourceChangeService : SystemApiResourceChangeService
    {
        /// <summary>
        /// Boolean attribute that UpdateContentFromBag reads from the bag and copies to the
        /// administrator-password symbol on the target root.
        /// </summary>
        public static readonly AttributeTag HasAdminPasswordTag = new AttributeTag(0x0D026000, PropertyType.Boolean);

        /// <summary>
        /// Left empty, so this service writes no model change back into the property bag.
        /// </summary>
        protected override void ApplyChangeToBag(
            ISystemApiBackEnd backEnd,
            ResourceChangeDescriptor changeDescriptor,
            PropertyBag bag,
            IResourceChangeContext context)
        {
        }

        /// <summary>
        /// Returns false whatever mode is passed.
        /// </summary>
        protected override bool SupportsChangeModeForDeployment(ResourceChangeMode mode)
        {
            return false;
        }

        protected override void UpdateContentFromBag(
            ISystemApiBackEnd backEnd,
            ISystemModelContent content,
            IReadOnlyPropertyBag bag,
            IDiscoveryModificationContext context)
        {
            var discoveryBackEnd = backEnd as IDiscoveryBackEnd;
            if (discoveryBackEnd == null || !DiscoveryUtilities.IsRemoteSystemController(content))
            {
                return;
            }

            // Find the root system of the target system corresponding to the Remote System Controller.
            var targetSystemRootContent = content.SelfAndAncestorContent.First(CatalogItemUtilities.IsContentRootOfCatalogItem);

            // Set Installed Software Packages property
            var remoteSoftware = discoveryBackEnd.ResolveResourceToData<IRemoteSystemSoftware>(backEnd.SystemResource);
            // Packages are set only when the back end resolves software data for the system
            // resource; otherwise SetValue is not called for them.
            if (remoteSoftware != null)
            {
                context.SetValue(
                    targetSystemRootContent,
                    SystemControllerSymbols.InstalledSoftwarePackages,
                    remoteSoftware.InstalledPackages);
            }

            // set the resource's properties based off the data we received via SMS
            context.UpdateSymbolFromBag(
                bag,
                SystemAttribute.ImageTitle,
                SystemControllerSymbols.SystemImageName,
                targetSystemRootContent);
            context.UpdateSymbolFromBag(
                bag,
                SystemAttribute.ImageVersion,
                SystemControllerSymbols.SystemImageVersion,
                targetSystemRootContent);
            context.UpdateSymbolFromBag(
                bag,
                HasAdminPasswordTag,
                NationalInstruments.Skyline.SystemManagement.RemoteSystemControllerSymbols.HasAdministratorPassword,
                targetSystemRootContent);
        }
    }
}
