// Stand-in for the host's NativePlatformSupport: the platform's file manager and paths.
using System.Diagnostics;
using System.IO;

namespace NationalInstruments.Core
{
    public static class NativePlatformSupport
    {
        /// <summary>Opens the platform's file manager at the folder of the path.</summary>
        public static void OpenNativeFileManager(string path)
        {
            Process.Start(new ProcessStartInfo(File.Exists(path) ? Path.GetDirectoryName(path) : path) { UseShellExecute = true });
        }

        public static string EnsureNativePath(string path) => Path.GetFullPath(path);
    }
}
