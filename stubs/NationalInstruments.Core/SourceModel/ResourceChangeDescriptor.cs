// Stand-in for the host's ResourceChangeDescriptor: a set of symbol changes to deploy to content.
namespace NationalInstruments.SourceModel
{
    public class ResourceChangeDescriptor
    {
        /// <summary>Gets how the change is to be deployed.</summary>
        public ResourceChangeMode Mode { get; set; }
    }
}
