// Stand-in for the host's FileDialogFilter: a named set of file patterns for a file dialog.
namespace NationalInstruments.Controls
{
    public class FileDialogFilter
    {
        public FileDialogFilter(string description, params string[] patterns)
        {
            Description = description;
            Patterns = patterns;
        }

        public string Description { get; }

        public string[] Patterns { get; }

        /// <summary>Gets the filter as a file dialog takes it ("Description|*.a;*.b").</summary>
        public override string ToString() => Description + "|" + string.Join(";", Patterns);
    }
}
