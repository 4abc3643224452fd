// Stand-in for the host's RegisteredSystemAccessIdentifier: identifies a registered system by its
// persistent id.
namespace NationalInstruments.SystemManagement
{
    public class RegisteredSystemAccessIdentifier : RemoteSystemAccessIdentifier
    {
        public RegisteredSystemAccessIdentifier(string persistentSystemId)
            : base(persistentSystemId)
        {
        }
    }
}
