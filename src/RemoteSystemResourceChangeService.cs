/*
 * Moves remote controller settings between the System API property bag and the system model.
 * ApplyChangeToBag copies the six startup settings from a change descriptor into the bag.
 * UpdateContentFromBag runs the other way during discovery: it sets platform type, administrator
 * password state, installed software and image details on the catalog root content, then SSH state
 * and, through UpdateStartupSettings, the startup settings. Both directions use the same tag and
 * symbol pairs, so a new setting needs an entry in both methods.
 */
using System.Linq;
using NationalInstruments.PackageManagement;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Persistence;
using NationalInstruments.SystemApi;
using NationalInstruments.SystemApi.SystemManagement;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.Remote.SystemManagement
{
    /// <summary>
    /// A resource change service to handle various attributes which are exposed inside the System API/Common technology.
    /// </summary>
    internal sealed class RemoteSystemResourceChangeService : SystemApiResourceChangeService
    {
        /// <summary>
        /// Each call pairs a tag with its symbol and passes an identity converter, since both hold
        /// a bool; isDeployment is passed unchanged to every call.
        /// </summary>
        protected override void ApplyChangeToBag(ISystemApiBackEnd backEnd, ResourceChangeDescriptor changeDescriptor,
            PropertyBag bag, IResourceChangeContext context)
        {
            // Only PersistentDeploy counts as deployment; Request, the other mode accepted below,
            // gives false.
            var isDeployment = changeDescriptor.Mode == ResourceChangeMode.PersistentDeploy;

            // --- Startup Settings ---
            bag.UpdateBagFromChangeDescriptor(RemoteSystemControllerSystemApiTags.UserDirectedSafeModeSwitch,
                RemoteSystemControllerSymbols.UserDirectedSafeMode, changeDescriptor, x => x, isDeployment);

            bag.UpdateBagFromChangeDescriptor(RemoteSystemControllerSystemApiTags.ConsoleOutSwitch,
                RemoteSystemControllerSymbols.EnableConsoleOut, changeDescriptor, x => x, isDeployment);

            bag.UpdateBagFromChangeDescriptor(RemoteSystemControllerSystemApiTags.DisableRTStartupApp,
                RemoteSystemControllerSymbols.DisableRTStartupApp, changeDescriptor, x => x, isDeployment);

            bag.UpdateBagFromChangeDescriptor(RemoteSystemControllerSystemApiTags.DisableFpgaStartupApp,
                RemoteSystemControllerSymbols.DisableFpgaStartupApp, changeDescriptor, x => x, isDeployment);

            bag.UpdateBagFromChangeDescriptor(RemoteSystemControllerSystemApiTags.LabVIEWProjectAccess,
                RemoteSystemControllerSymbols.LabVIEWProjectAccess, changeDescriptor, x => x, isDeployment);

            bag.UpdateBagFromChangeDescriptor(RemoteSystemControllerSystemApiTags.EnableEmbeddedUI,
                RemoteSystemControllerSymbols.EnableEmbeddedUI, changeDescriptor, x => x, isDeployment);
        }

        /// <summary>
        /// Any mode other than Request or PersistentDeploy returns false.
        /// </summary>
        protected override bool SupportsChangeModeForDeployment(ResourceChangeMode mode)
        {
            return mode == ResourceChangeMode.Request || mode == ResourceChangeMode.PersistentDeploy;
        }

        protected override void UpdateContentFromBag(ISystemApiBackEnd backEnd, ISystemModelContent content, IReadOnlyPropertyBag bag,
            IDiscoveryModificationContext context)
        {
            // A backend without discovery support, or content that is not a remote system
            // controller, leaves the model untouched; the pattern match also binds
            // discoveryBackEnd for the calls below.
            if (!(backEnd is IDiscoveryBackEnd discoveryBackEnd) ||
                !content.IsRemoteSystemController())
            {
                return;
            }

            // First throws when no content in the chain, starting from content itself, is a
            // catalog item root, so this relies on the controller having one.
            var targetContent = content.SelfAndAncestorContent.First(c => c.IsContentRootOfCatalogItem());

            context.SetValue(targetContent, SystemControllerSymbols.PlatformType, discoveryBackEnd.PlatformType);

            // The result may be null; then password, packages and query status stay unset and the
            // image details fall back to the bag.
            var systemInformation = discoveryBackEnd.ResolveResourceToData<RemoteSystemInformation>(backEnd.SystemResource);

            var systemImageSet = false;
            if (!(systemInformation is null))
            {
                // Null means the password state is unknown, so the symbol is left alone rather
                // than written as false.
                if (systemInformation.HasAdministratorPassword.HasValue)
                {
                    context.SetValue(targetContent, RemoteSystemControllerSymbols.HasAdministratorPassword,
                        systemInformation.HasAdministratorPassword.Value);
                }

                context.SetValue(targetContent, SystemControllerSymbols.InstalledSoftwarePackages,
                    systemInformation.InstalledPackages);

                context.SetValue(targetContent, SystemControllerSymbols.InstalledSoftwareQueryStatus,
                    systemInformation.QueryStatus);

                // With an image present, its short description becomes the name and the short form
                // of its package version becomes the version, and the bag's ImageTitle and
                // ImageVersion are ignored.
                if (!(systemInformation.InstalledSystemImage is null))
                {
                    context.SetValue(targetContent, SystemControllerSymbols.SystemImageName, 
                        systemInformation.InstalledSystemImage.ShortDescription);
                    var imageVersion = systemInformation.InstalledSystemImage.PackageVersion.GetShortPackageVersionString();
                    context.SetValue(targetContent, SystemControllerSymbols.SystemImageVersion, imageVersion);
                    // This flag records that the image name and version came from the system
                    // information, which blocks the bag fallback below.
                    systemImageSet = true;
                }
            }

            // Reached when the system information is null or carries no image.
            if (!systemImageSet)
            {
                // It's possible this was already set/overwritten by the system information if the system is wiped back to the original image
                // but was on a later version before.
                context.UpdateSymbolFromBag(bag, SystemAttribute.ImageTitle,
                    SystemControllerSymbols.SystemImageName, targetContent);
                context.UpdateSymbolFromBag(bag, SystemAttribute.ImageVersion,
                    SystemControllerSymbols.SystemImageVersion, targetContent);
            }

            // --- Remote System Management Attributes ---
            context.UpdateSymbolFromBag(bag, RemoteSystemControllerSystemApiTags.IsSshEnabledTag,
                RemoteSystemControllerSymbols.IsSshEnabled, targetContent);

            // Handle startup settings
            UpdateStartupSettings(content, bag, context);
        }

        /// <summary>
        /// Writes to the content passed in, not to the catalog root used above, so the startup
        /// symbols land on the controller content itself.
        /// </summary>
        private void UpdateStartupSettings(ISystemModelContent content, IReadOnlyPropertyBag bag, IDiscoveryModificationContext context)
        {
            context.UpdateSymbolFromBag(bag, RemoteSystemControllerSystemApiTags.UserDirectedSafeModeSwitch,
                RemoteSystemControllerSymbols.UserDirectedSafeMode, content);
            context.UpdateSymbolFromBag(bag, RemoteSystemControllerSystemApiTags.ConsoleOutSwitch,
                RemoteSystemControllerSymbols.EnableConsoleOut, content);
            context.UpdateSymbolFromBag(bag, RemoteSystemControllerSystemApiTags.DisableRTStartupApp,
                RemoteSystemControllerSymbols.DisableRTStartupApp, content);
            context.UpdateSymbolFromBag(bag, RemoteSystemControllerSystemApiTags.DisableFpgaStartupApp,
                RemoteSystemControllerSymbols.DisableFpgaStartupApp, content);
            context.UpdateSymbolFromBag(bag, RemoteSystemControllerSystemApiTags.LabVIEWProjectAccess,
                RemoteSystemControllerSymbols.LabVIEWProjectAccess, content);
            context.UpdateSymbolFromBag(bag, RemoteSystemControllerSystemApiTags.EnableEmbeddedUI,
                RemoteSystemControllerSymbols.EnableEmbeddedUI, content);
        }
    }
}
