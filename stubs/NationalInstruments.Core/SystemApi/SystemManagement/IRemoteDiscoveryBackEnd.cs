// Stand-in for the host's IRemoteDiscoveryBackEnd: the discovery back end of one registered remote system.
using System;
using System.Threading.Tasks;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.SystemApi.SystemManagement
{
    public interface IRemoteDiscoveryBackEnd : IDiscoveryBackEnd, IDisposable
    {
        Task InitializeAsync(IRemoteSystem remoteSystem);
    }
}
