// Stand-in for the host's SystemApiResourceChangeService: moves values between a System API bag and the model.
using NationalInstruments.SourceModel;

namespace NationalInstruments.SystemApi.SystemManagement
{
    public abstract class SystemApiResourceChangeService : ResourceChangeService<ISystemApiBackEnd>
    {
        /// <summary>Updates model content from the resource's bag.</summary>
        public override void UpdateContentFromResource(ISystemApiBackEnd backEnd, ISystemModelContent content, IDiscoveryResource resource, IDiscoveryModificationContext context)
        {
            UpdateContentFromBag(backEnd, content, ((SystemApiResource)resource).Bag, context);
        }

        protected override void ApplyChangeToResourceCore(ISystemApiBackEnd backEnd, ResourceChangeDescriptor changeDescriptor, IDiscoveryResource resource, IResourceChangeContext context)
        {
            ApplyChangeToBag(backEnd, changeDescriptor, ((SystemApiResource)resource).Bag, context);
        }

        /// <summary>Updates model content from a resource's bag.</summary>
        protected abstract void UpdateContentFromBag(ISystemApiBackEnd backEnd, ISystemModelContent content, IReadOnlyPropertyBag bag, IDiscoveryModificationContext context);

        /// <summary>Applies a change to a resource's bag.</summary>
        protected abstract void ApplyChangeToBag(ISystemApiBackEnd backEnd, ResourceChangeDescriptor changeDescriptor, PropertyBag bag, IResourceChangeContext context);

        /// <summary>Indicates whether changes of the given mode are applied.</summary>
        protected abstract override bool SupportsChangeModeForDeployment(ResourceChangeMode mode);
    }
}
