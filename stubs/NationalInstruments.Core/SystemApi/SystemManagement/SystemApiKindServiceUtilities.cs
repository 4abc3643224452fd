// Stand-in for the host's SystemApiKindServiceUtilities: registration of System API change services.
using NationalInstruments.SourceModel;

namespace NationalInstruments.SystemApi.SystemManagement
{
    public static class SystemApiKindServiceUtilities
    {
        /// <summary>Registers the service for the System API attributes of processes of kind <typeparamref name="TKind"/>.</summary>
        public static void RegisterSystemApiResourceChangeService<TKind>(this IProcessServiceBuilderHelper helper, SystemApiResourceChangeService service)
            where TKind : ProcessKind
        {
            helper.RegisterService<SystemApiResourceChangeService, TKind>(service);
        }
    }
}
