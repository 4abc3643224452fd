// Stand-in for the host's LongPathDirectory: directory helpers over System.IO.Directory.
using System.IO;

namespace NationalInstruments.Core.IO
{
    public static class LongPathDirectory
    {
        public static bool Exists(string path) => Directory.Exists(path);

        public static void CreateDirectory(string path) => Directory.CreateDirectory(path);

        public static void Delete(string path, bool recursive) => Directory.Delete(path, recursive);
    }
}
