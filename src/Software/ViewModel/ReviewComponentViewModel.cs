using NationalInstruments.SystemConfiguration;

namespace NationalInstruments.Remote.SystemManagement.Software.ViewModel
{
    /// <summary>
    /// One row of the review page: a component the preview installs or removes, or one whose
    /// dependency breaks.
    /// </summary>
    internal sealed class ReviewComponentViewModel : SoftwareComponentViewModel
    {
        private readonly SoftwareComponent _component;

        public ReviewComponentViewModel(SoftwareComponent component, string description, bool isBrokenDependency)
        {
            _component = component;
            DependencyDescription = description;
        }

        /// <summary>
        /// Gets the text that tells which dependency breaks; null for rows that install or remove.
        /// </summary>
        public string DependencyDescription { get; }

        /// <inheritdoc/>
        protected override SoftwareComponent DisplayComponent => _component;
    }
}
