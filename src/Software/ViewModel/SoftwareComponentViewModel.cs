using NationalInstruments.Core;
using NationalInstruments.SystemConfiguration;
using System;

namespace NationalInstruments.Remote.SystemManagement.Software.ViewModel
{
    /// <summary>
    /// Base for package rows. All displayed metadata comes from DisplayComponent, which is chosen
    /// by the subclass.
    /// </summary>
    internal abstract class SoftwareComponentViewModel : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Gets the <see cref="SoftwareComponent"/> with metadata to shown to the user. 
        /// </summary>
        /// <remarks>
        /// In the "Add" and "Update" commands after the user has selected a version, the selected
        /// version's metadata will be used.
        /// </remarks>
        protected abstract SoftwareComponent DisplayComponent { get; }

        /// <summary>
        /// Gets the title of the item, which corresponds to the <see cref="NationalInstruments.SystemConfiguration.PackageDependency.DisplayName"/>.
        /// </summary>
        /// <remarks>
        /// Not all packages/components have a descriptive name.
        /// </remarks>
        public virtual string Title
        {
            get
            {
                // Packages without a descriptive title fall back to their Id, so the title is
                // never empty while an Id exists.
                if (string.IsNullOrEmpty(DisplayComponent.Title))
                {
                    return DisplayComponent.Id;
                }

                return DisplayComponent.Title;
            }
        }

        /// <summary>
        /// The package name of the item, which corresponds to the <see cref="NationalInstruments.SystemConfiguration.PackageDependency.Name"/>.
        /// </summary>
        public string PackageName => DisplayComponent.Id;

        /// <summary>
        /// The description of the package.
        /// </summary>
        public string Description => DisplayComponent.Description;

        /// <summary>
        /// The full descriptive version of the package. This version will be a value such
        /// as '2.1.5b3'
        /// </summary>
        public virtual string FullVersion => DisplayComponent.Version;
    }
}
