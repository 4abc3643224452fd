/*
 * Opens help topics by building an nihelp link from a fixed namespace and module, the installed
 * version and the given topic, then launching it through the composition host.
 */
namespace NationalInstruments.Remote.SystemManagement.Software.ViewModel
{
	internal sealed class WebHelpTopicProvider : IHelpTopicProvider
	{
		private const string HelpNamespace = "labview-rt-module";
		private const string HelpModule = "rt-software";

		private readonly NationalInstruments.Composition.ICompositionHost _host;

		public WebHelpTopicProvider(NationalInstruments.Composition.ICompositionHost host)
		{
			_host = host;
		}

		public void DisplayHelpTopic(string topic)
		{
			NationalInstruments.ContextualHelp.HelpCommonHelpers.LaunchHelpLink(_host, FormatHelpLink(topic));
		}

		private string FormatHelpLink(string topic)
		{
			// For example, topic "setup" yields a link ending in module=rt-software&topic=setup.
			return $"nihelp://namespace={HelpNamespace}&version=*installed*&module={HelpModule}&topic={topic}";
		}
	}
}
