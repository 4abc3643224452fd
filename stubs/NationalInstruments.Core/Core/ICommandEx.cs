// Stand-in for the host's ICommandEx: a command the host's panes and menus show, with its label and id.
using System.Windows.Input;

namespace NationalInstruments.Core
{
    public interface ICommandEx : ICommand
    {
        string LabelTitle { get; }

        string UniqueId { get; }
    }
}
