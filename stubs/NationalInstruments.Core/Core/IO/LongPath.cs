// Stand-in for the host's LongPath: path helpers over System.IO.Path.
using System.IO;

namespace NationalInstruments.Core.IO
{
    public static class LongPath
    {
        public static readonly char DirectorySeparatorChar = Path.DirectorySeparatorChar;

        public static readonly char AltDirectorySeparatorChar = Path.AltDirectorySeparatorChar;

        public static string Combine(string path1, string path2) => Path.Combine(path1, path2);

        public static string GetFileName(string path) => Path.GetFileName(path);

        public static string GetFileNameWithoutExtension(string path) => Path.GetFileNameWithoutExtension(path);

        public static string GetDirectoryName(string path) => Path.GetDirectoryName(path);

        public static bool HasExtension(string path) => Path.HasExtension(path);

        public static char[] GetInvalidFileNameChars() => Path.GetInvalidFileNameChars();
    }
}
