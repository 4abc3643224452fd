namespace NationalInstruments.Remote.SystemManagement.Software.ViewModel
{
    /// <summary>
    /// Represents a package selection tab.
    /// </summary>
    internal enum PackageSelectionTab
    {
        /// <summary>
        /// Each value names a tab that shows packages to add, update or remove.
        /// </summary>
        Add,
        Update,
        Remove
    }
}
