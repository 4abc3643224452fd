// Stand-in for the host's Fuse controls: the plain WPF controls they restyle.
using System.Windows.Controls;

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
    /// <summary>The host's password box: a control whose template holds a WPF PasswordBox.</summary>
    public class FuseShellPasswordBox : Control
    {
        public FuseShellPasswordBox()
        {
            Template = new ControlTemplate(typeof(FuseShellPasswordBox))
            {
                VisualTree = new System.Windows.FrameworkElementFactory(typeof(PasswordBox))
            };
        }
    }
}
