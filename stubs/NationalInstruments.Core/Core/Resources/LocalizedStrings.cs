// Stand-in for the host's common string table.
namespace NationalInstruments.Core.Resources
{
    public static class LocalizedStrings
    {
        public static string CommonStrings_Yes => "Yes";

        public static string CommonStrings_No => "No";
    }
}
