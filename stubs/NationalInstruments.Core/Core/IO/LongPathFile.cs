// Stand-in for the host's LongPathFile: file helpers over System.IO.File.
using System;
using System.IO;
using System.Linq;

namespace NationalInstruments.Core.IO
{
    public static class LongPathFile
    {
        public static bool Exists(string path) => File.Exists(path);

        public static string ReadAllText(string path) => File.ReadAllText(path);

        public static void WriteAllText(string path, string contents) => File.WriteAllText(path, contents);

        public static void Delete(string path) => File.Delete(path);

        public static FileStream OpenRead(string path) => File.OpenRead(path);

        public static FileStream Open(string path, FileMode mode, FileAccess access) => File.Open(path, mode, access);

        /// <summary>Throws <see cref="ArgumentException"/> for invalid characters and <see cref="PathTooLongException"/> past the file-name limit.</summary>
        public static void ThrowIfInvalidPath(string path)
        {
            if (string.IsNullOrEmpty(path) || path.IndexOfAny(Path.GetInvalidPathChars()) >= 0
                || Path.GetFileName(path).IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                throw new ArgumentException("The path contains invalid characters.", nameof(path));
            }
            if (path.Split(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).Any(part => part.Length > 255))
            {
                throw new PathTooLongException();
            }
        }
    }
}
