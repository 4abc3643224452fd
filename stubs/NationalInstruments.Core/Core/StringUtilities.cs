// Stand-in for the host's StringUtilities: text helpers for dialogs.
namespace NationalInstruments.Core
{
    public static class StringUtilities
    {
        /// <summary>Makes a file dialog filter such as "Reports (*.zip)|*.zip" from a header and an extension.</summary>
        public static string MakeFileNameFilter(string header, string extension)
        {
            var pattern = extension.StartsWith("*") ? extension : "*" + extension;
            return $"{header} ({pattern})|{pattern}";
        }
    }
}
