// Stand-in for the host's HardwareIdentifier: what identifies a kind of hardware, and how a property bag names it.
using NationalInstruments.SystemApi;

namespace NationalInstruments.SystemModel
{
    public class HardwareIdentifier
    {
    }

    public static class HardwareIdentifierExtensions
    {
        /// <summary>Gets the hardware identifier of the bag's resource; the stand-in bags carry none.</summary>
        public static HardwareIdentifier GetHardwareIdentifier(this IReadOnlyPropertyBag bag) => null;
    }
}
