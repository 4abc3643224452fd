// Stand-in for the host's IRemoteSystemImageFilter: which system images and programming environments
// the host application allows on a target.
namespace NationalInstruments.SystemManagement
{
    public interface IRemoteSystemImageFilter
    {
        bool IsSystemImageTypeAllowed(RemoteSystemImageType imageType);

        bool IsSystemImageAllowed(RemoteSystemImageMetadata imageMetadata);

        bool IsProgrammingEnvironmentAllowed(ProgrammingEnvironmentMetadata environmentMetadata);
    }
}
