// Stand-in for the host's ResourceChangeService: moves values between a discovery resource and the
// model. The public members are the host's way in.
using NationalInstruments.SourceModel;

namespace NationalInstruments.SystemApi.SystemManagement
{
    public abstract class ResourceChangeService<TBackEnd>
    {
        /// <summary>Updates model content from a resource.</summary>
        public virtual void UpdateContentFromResource(TBackEnd backEnd, ISystemModelContent content, IDiscoveryResource resource, IDiscoveryModificationContext context)
        {
        }

        /// <summary>Applies a change to a resource when the service supports its mode; returns whether it did.</summary>
        public bool ApplyChangeToResource(TBackEnd backEnd, ResourceChangeDescriptor changeDescriptor, IDiscoveryResource resource, IResourceChangeContext context)
        {
            if (!SupportsChangeModeForDeployment(changeDescriptor.Mode))
            {
                return false;
            }
            ApplyChangeToResourceCore(backEnd, changeDescriptor, resource, context);
            return true;
        }

        /// <summary>Indicates whether changes of the given mode are applied.</summary>
        protected virtual bool SupportsChangeModeForDeployment(ResourceChangeMode mode) => false;

        /// <summary>Applies a change to a resource.</summary>
        protected virtual void ApplyChangeToResourceCore(TBackEnd backEnd, ResourceChangeDescriptor changeDescriptor, IDiscoveryResource resource, IResourceChangeContext context)
        {
        }
    }
}
