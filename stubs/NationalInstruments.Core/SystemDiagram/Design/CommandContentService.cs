// Stand-in for the host's CommandContentService: builds a pane's commands for one kind of content.
using NationalInstruments.Shell;
using NationalInstruments.SourceModel;

namespace NationalInstruments.SystemDiagram.Design
{
    public abstract class CommandContentService
    {
        /// <summary>Adds the configuration pane's commands for the content.</summary>
        public void CreateConfigurationPaneCommandContent(ICommandPresentationContext context, ISystemModelContent content)
        {
            CreateConfigurationPaneCommandContentCore(context, content);
        }

        /// <summary>Adds the configuration pane's commands for the content.</summary>
        protected virtual void CreateConfigurationPaneCommandContentCore(ICommandPresentationContext context, ISystemModelContent content)
        {
        }
    }
}
