// Stand-in for the host's BaseWindow: a plain WPF window with the host's modal helpers.
using System.Windows;

namespace NationalInstruments.Core
{
    /// <summary>The host's base window.</summary>
    public class BaseWindow : Window
    {
        public BaseWindow()
        {
            Loaded += (s, e) => InitializeSize();
        }

        /// <summary>Gets or sets whether the window may close without cancelling.</summary>
        public bool AllowClose { get; set; }

        /// <summary>Sets the initial size of the window.</summary>
        protected virtual void InitializeSize()
        {
            SizeToContent = SizeToContent.WidthAndHeight;
        }

        /// <summary>Shows the window modally over the given owner window (null for none).</summary>
        public bool? ShowModal(object owner)
        {
            Owner = owner as Window;
            return ShowDialog();
        }

        /// <summary>Shows the window modally.</summary>
        public bool? ShowModal() => ShowDialog();
    }
}
