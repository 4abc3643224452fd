// Stand-in for the host's IRemoteSystemAccessInformation: how to reach and log in to a remote system.
using System.Collections.Generic;

namespace NationalInstruments.SystemManagement
{
    public interface IRemoteSystemAccessInformation
    {
        IEnumerable<string> Addresses { get; }

        string UserName { get; }

        string Password { get; set; }

        RemoteSystemAccessIdentifier Identifier { get; }
    }
}
