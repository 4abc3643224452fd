// Stand-in for the host's PropertyType: the value type of an attribute.
namespace NationalInstruments.SystemApi
{
    public enum PropertyType
    {
        String,
        Int32,
        Bool,
        Boolean = Bool,
        DateTime,
    }
}
