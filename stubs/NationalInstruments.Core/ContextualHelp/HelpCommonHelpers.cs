// Stand-in for the host's HelpCommonHelpers: opens a help link in the browser.
using System;
using NationalInstruments.Composition;

namespace NationalInstruments.ContextualHelp
{
    public static class HelpCommonHelpers
    {
        public static void LaunchHelpLink(ICompositionHost host, string link)
        {
            Core.LaunchWebBrowserHelpers.LaunchWebBrowser(new Uri(link));
        }
    }
}
