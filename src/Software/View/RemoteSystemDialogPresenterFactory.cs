using System.Threading.Tasks;
using NationalInstruments.Core;
using NationalInstruments.SystemDiagram.Design;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.Remote.SystemManagement.Software.View
{
    internal abstract class RemoteSystemDialogPresenterFactory<T> where T : IRemoteSystemDialogStateProvider
    {
        protected abstract BaseWindow CreateDialog(T stateProvider);

        protected abstract Task<T> CreateStateProviderAsync(IRemoteSystemAccessInformation accessInformation, IQueryService options);
    }
}
