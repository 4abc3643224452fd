// Stand-in for the host's IProcessServiceBuilderHelper, and a helper that records what is registered
// so the example and the tests can find and run the registered services.
using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.SourceModel
{
    public interface IProcessServiceBuilderHelper
    {
        /// <summary>Registers a service of type <typeparamref name="TService"/> for processes of kind <typeparamref name="TKind"/>.</summary>
        void RegisterService<TService, TKind>(TService service)
            where TKind : ProcessKind;
    }

    /// <summary>Records the services builders register.</summary>
    public sealed class ProcessServiceBuilderHelper : IProcessServiceBuilderHelper
    {
        /// <summary>Gets the registrations, in order.</summary>
        public List<(Type ServiceType, Type KindType, object Service)> Registrations { get; } = new List<(Type, Type, object)>();

        public void RegisterService<TService, TKind>(TService service)
            where TKind : ProcessKind
        {
            Registrations.Add((typeof(TService), typeof(TKind), service));
        }

        /// <summary>Gets the services registered under <typeparamref name="TService"/> for the kind of the process.</summary>
        public IEnumerable<TService> GetServices<TService>(ProcessKind kind)
        {
            return Registrations
                .Where(r => r.ServiceType == typeof(TService) && kind != null && r.KindType.IsInstanceOfType(kind))
                .Select(r => (TService)r.Service);
        }
    }
}
