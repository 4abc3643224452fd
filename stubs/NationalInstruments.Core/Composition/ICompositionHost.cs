// Stand-in for the host's composition host: hands out the parts of the MEF container it wraps.
using System.ComponentModel.Composition.Hosting;

namespace NationalInstruments.Composition
{
    /// <summary>The host's access to its composed parts.</summary>
    public interface ICompositionHost
    {
        /// <summary>Gets the exported value of the contract.</summary>
        T GetSharedExportedValue<T>();
    }

    /// <summary>A composition host over a MEF container.</summary>
    public sealed class CompositionHost : ICompositionHost
    {
        private readonly ExportProvider _exportProvider;

        public CompositionHost(ExportProvider exportProvider)
        {
            _exportProvider = exportProvider;
        }

        /// <inheritdoc />
        public T GetSharedExportedValue<T>() => _exportProvider.GetExportedValue<T>();
    }
}
