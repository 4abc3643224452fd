// Stand-in for the host's DocumentEditSite: the editor a command runs in, and the window it shows.
namespace NationalInstruments.Shell
{
    public class DocumentEditSite
    {
        public DocumentEditSite(object window = null)
        {
            RootVisual = new DocumentRootVisual(window);
        }

        public DocumentRootVisual RootVisual { get; }
    }

    /// <summary>The editor's root visual.</summary>
    public class DocumentRootVisual
    {
        public DocumentRootVisual(object window)
        {
            Window = window;
        }

        /// <summary>Gets the window the editor is in (a WPF window in the host); dialogs use it as their owner.</summary>
        public object Window { get; }
    }
}
