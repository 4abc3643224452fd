// Stand-in for the host's SimpleRemoteSystemAccessInformation: access information held in memory.
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.SystemManagement
{
    public class SimpleRemoteSystemAccessInformation : IRemoteSystemAccessInformation
    {
        /// <summary>The local system, reached as "localhost" with no credentials.</summary>
        public static readonly SimpleRemoteSystemAccessInformation LocalSystem =
            new SimpleRemoteSystemAccessInformation("localhost");

        public SimpleRemoteSystemAccessInformation(string address)
            : this(address, string.Empty, string.Empty, RemoteSystemAccessIdentifier.NoSystem)
        {
        }

        public SimpleRemoteSystemAccessInformation(string address, string userName, string password, RemoteSystemAccessIdentifier identifier)
            : this(new[] { address }, userName, password, identifier)
        {
        }

        public SimpleRemoteSystemAccessInformation(IEnumerable<string> addresses, string userName, string password, RemoteSystemAccessIdentifier identifier)
        {
            Addresses = addresses.ToList();
            UserName = userName;
            Password = password;
            Identifier = identifier;
        }

        public IEnumerable<string> Addresses { get; }

        public string UserName { get; }

        public string Password { get; set; }

        public RemoteSystemAccessIdentifier Identifier { get; }
    }
}
