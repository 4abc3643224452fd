// Stand-in for the host's LaunchWebBrowserHelpers: the console host prints the page it would open.
using System;

namespace NationalInstruments.Core
{
    public static class LaunchWebBrowserHelpers
    {
        /// <summary>Opens the page in the web browser.</summary>
        public static void LaunchWebBrowser(Uri uri) => Console.WriteLine($"[web browser] {uri}");
    }
}
