// Stand-in for the host's ShellPathSelector: a text box for a file path, bindable as an NIPath, that
// browses with the platform's open or save file dialog and the filters it is given.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NationalInstruments.DataValues;

namespace NationalInstruments.Controls.Shell
{
    public class ShellPathSelector : TextBox
    {
        public static readonly DependencyProperty PathProperty = DependencyProperty.Register(
            nameof(Path), typeof(NIPath), typeof(ShellPathSelector),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((ShellPathSelector)d).ShowPath()));

        public static readonly DependencyProperty BrowseOptionProperty = DependencyProperty.Register(
            nameof(BrowseOption), typeof(BrowseOption), typeof(ShellPathSelector));

        public ShellPathSelector()
        {
            TextChanged += (s, e) =>
            {
                if (Path?.ToCurrentPlatformPath() != Text)
                {
                    Path = NIPath.FromCurrentPlatformPath(Text);
                }
            };
        }

        /// <summary>Gets the file filters offered when browsing.</summary>
        public IList<FileDialogFilter> Filters { get; } = new List<FileDialogFilter>();

        /// <summary>Gets or sets the path.</summary>
        public NIPath Path
        {
            get => (NIPath)GetValue(PathProperty);
            set => SetValue(PathProperty, value);
        }

        /// <summary>Gets or sets whether browsing opens an existing file or saves one.</summary>
        public BrowseOption BrowseOption
        {
            get => (BrowseOption)GetValue(BrowseOptionProperty);
            set => SetValue(BrowseOptionProperty, value);
        }

        /// <summary>Lets the user pick the path with the platform's file dialog.</summary>
        public void Browse()
        {
            Microsoft.Win32.FileDialog dialog = BrowseOption == BrowseOption.File
                ? new Microsoft.Win32.OpenFileDialog()
                : new Microsoft.Win32.SaveFileDialog { OverwritePrompt = false };
            dialog.FileName = Text;
            dialog.Filter = string.Join("|", Filters.Select(f => f.ToString()));
            if (dialog.ShowDialog(Window.GetWindow(this)) == true)
            {
                Path = NIPath.FromCurrentPlatformPath(dialog.FileName);
            }
        }

        private void ShowPath()
        {
            var text = Path?.ToCurrentPlatformPath() ?? string.Empty;
            if (Text != text)
            {
                Text = text;
            }
        }
    }
}
