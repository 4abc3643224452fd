// Stand-in for the host's Fuse controls: the plain WPF controls they restyle.
using System.Windows.Controls;
using System.Windows;

namespace NationalInstruments.FuseControls
{
    /// <summary>The host's text box.</summary>
    public class FuseShellTextBox : TextBox
    {
    }

    /// <summary>The host's button.</summary>
    public class FuseShellButton : Button
    {
    }

    /// <summary>The host's check box.</summary>
    public class FuseShellCheckBox : CheckBox
    {
    }
}

namespace NationalInstruments.FuseControls
{
    /// <summary>The host's password box: a control whose template holds a WPF PasswordBox, with a bindable password.</summary>
    public class FuseShellPasswordBox : Control
    {
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.Register(
            nameof(Password), typeof(string), typeof(FuseShellPasswordBox),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((FuseShellPasswordBox)d).ShowPassword()));

        private PasswordBox _box;

        public FuseShellPasswordBox()
        {
            // Focus goes to the PasswordBox inside.
            Focusable = false;
            var box = new FrameworkElementFactory(typeof(PasswordBox), "PART_PasswordBox");
            Template = new ControlTemplate(typeof(FuseShellPasswordBox)) { VisualTree = box };
        }

        /// <summary>Gets or sets the password.</summary>
        public string Password
        {
            get => (string)GetValue(PasswordProperty);
            set => SetValue(PasswordProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _box = (PasswordBox)GetTemplateChild("PART_PasswordBox");
            _box.PasswordChanged += (s, e) => Password = _box.Password;
            ShowPassword();
        }

        private void ShowPassword()
        {
            if (_box != null && _box.Password != (Password ?? string.Empty))
            {
                _box.Password = Password ?? string.Empty;
            }
        }
    }
}
