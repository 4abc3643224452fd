// Stand-in for the host's IRemoteSystemFilter: a part that decides about the systems its
// [ExportRemoteSystemFilter] metadata names.
namespace NationalInstruments.SystemManagement
{
    public interface IRemoteSystemFilter
    {
        bool SupportsSystem(IRemoteSystem system);
    }

    /// <summary>The metadata of an [ExportRemoteSystemFilter] export.</summary>
    public interface IRemoteSystemFilterMetadata
    {
        string ProductName { get; }

        string[] OperatingSystemArchitectures { get; }

        bool IsInclusive { get; }
    }
}
