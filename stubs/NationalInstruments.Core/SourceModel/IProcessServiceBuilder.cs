// Stand-in for the host's IProcessServiceBuilder: registers services for kinds of process.
namespace NationalInstruments.SourceModel
{
    public interface IProcessServiceBuilder
    {
        void Build(IProcessServiceBuilderHelper helper);
    }
}
