// Stand-in for the host's command visual and layout factories: how a pane shows a command or lays out a group.
namespace NationalInstruments.Design
{
    /// <summary>A named way to show a command or lay out a group.</summary>
    public sealed class CommandPresenterFactory
    {
        public CommandPresenterFactory(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public override string ToString() => Name;
    }

    public static class ReadOnlyCheckBoxFactory
    {
        public static readonly CommandPresenterFactory ForConfigurationPane = new CommandPresenterFactory("read-only check box");
    }

    public static class StaticTextFactory
    {
        public static readonly CommandPresenterFactory ForConfigurationPane = new CommandPresenterFactory("static text");
    }

    public static class CategoryLayoutFactory
    {
        public static readonly CommandPresenterFactory ForConfigurationPane = new CommandPresenterFactory("category");

        public static readonly CommandPresenterFactory ForConfigurationPaneCollapsedWithoutMargin = new CommandPresenterFactory("category, collapsed");
    }

    public static class WrapPanelLayoutFactory
    {
        public static readonly CommandPresenterFactory ForConfigurationPaneWithoutExpander = new CommandPresenterFactory("wrap panel");
    }
}
