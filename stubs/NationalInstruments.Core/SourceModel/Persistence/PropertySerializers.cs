// Stand-in for the host's PropertySerializers: how symbol values are written to saved files.
namespace NationalInstruments.SourceModel.Persistence
{
    public static class PropertySerializers
    {
        /// <summary>Gets the serializer of Boolean values.</summary>
        public static object BooleanSerializer { get; } = new object();
    }
}
