// Stand-in for the host's IResourceChangeContext: the context of a resource change (no member is called).
namespace NationalInstruments.SourceModel
{
    public interface IResourceChangeContext
    {
    }
}
