// Stand-in for the host's ContextHelpHelper: the help ids of commands.
namespace NationalInstruments.Core
{
    public static class ContextHelpHelper
    {
        public static string CreateCommandHelpId(string domain, string name) => domain + "." + name;
    }
}
