using NationalInstruments.Core;
using NationalInstruments.SystemConfiguration;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.Remote.SystemManagement
{
    internal abstract class SystemConfigurationRemoteSystem : Disposable
    {
        protected SystemConfigurationRemoteSystem(IRemoteSystemAccessInformation accessInformation, object unused, ISystemConfigurationSession session)
        {
        }

        public virtual string PersistentSystemId => null;
    }
}
