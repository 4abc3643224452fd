// Stand-in for the host's FileDialogFilter: only the members this plug-in calls.
namespace NationalInstruments.Controls
{
    public class FileDialogFilter
    {
    }
}
