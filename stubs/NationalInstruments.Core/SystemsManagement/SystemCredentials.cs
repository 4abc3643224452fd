// Stand-in for the host's SystemCredentials: how to reach and log in to a system.
namespace NationalInstruments.SystemsManagement
{
    public class SystemCredentials
    {
        public SystemCredentials(string hostName, string ipAddress, string userName, string password)
        {
            HostName = hostName;
            IpAddress = ipAddress;
            UserName = userName;
            Password = password;
        }

        public string HostName { get; }

        public string IpAddress { get; }

        public string UserName { get; }

        public string Password { get; }
    }
}
