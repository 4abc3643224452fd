// Stand-in for the host's BrowseOption: what a path selector browses for.
namespace NationalInstruments.Controls
{
    public enum BrowseOption
    {
        /// <summary>An existing file to open.</summary>
        File,
        /// <summary>A file to save, new or existing.</summary>
        SavedFile,
    }
}
