using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.PackageManagement;
using NationalInstruments.SystemConfiguration;

namespace NationalInstruments.Remote.SystemManagement.Software.ViewModel
{
    /// <summary>
    /// This class represents a filter-able, selectable row item in the Software dialog.
    /// </summary>
    internal sealed class SelectableComponentViewModel : SoftwareComponentViewModel
    {
        /// <summary>
        /// Assigned straight to the field in the constructor so that the setter's side effects,
        /// which set IsSelected and raise SelectionUpdated, do not run during construction.
        /// </summary>
        private VersionViewModel _selectedVersionComponent;

        /// <summary>
        /// Private constructor to force interface via static create functions.
        /// </summary>
        private SelectableComponentViewModel(IReadOnlyList<VersionViewModel> allVersionComponents, VersionViewModel initialSelection, SoftwareComponent installedComponent, bool canSelectIfRequired)
        {
            _selectedVersionComponent = initialSelection;

            AllVersionComponents = allVersionComponents;
            InstalledComponent = installedComponent;
            CanSelectIfRequired = canSelectIfRequired;

            // CanToggleIsSelected reads CanSelect, so required packages cannot be toggled unless
            // CanSelectIfRequired is true.
            ToggleSelectedCommand = new RelayCommand(ToggleIsSelected, CanToggleIsSelected);
        }

        /// <summary>
        /// Creates a list data item for a package to add.
        /// If packages to precheck is defined and it contains the package, then the item will be set to selected.
        /// </summary>
        public static SelectableComponentViewModel CreateForAdd(
            IEnumerable<SoftwareComponent> available,
            IEnumerable<string> packagesToPreCheck = null)
        {
            if (available == null)
            {
                throw new ArgumentNullException(nameof(available));
            }

            // Sorted newest first, so First() gives the newest version, which becomes the initial
            // selection and the DisplayComponent.
            var versions = available.Select(x => new VersionViewModel(x))
                .OrderByDescending(x => x.PackageVersion)
                .ToList();

            if (!versions.Any())
            {
                throw new ArgumentException("There must be at least one available SoftwareComponent.", nameof(available));
            }

            // Add items have no installed component and may select required packages.
            var add = new SelectableComponentViewModel(versions, versions.First(), null, true);
            if (packagesToPreCheck != null)
            {
                // Matches on the Id of the first element of the unsorted input, which assumes
                // every available entry shares the same Id. If the Id is absent, IsSelected is
                // explicitly set to false.
                add.IsSelected = packagesToPreCheck.Contains(available.First().Id);
            }

            return add;
        }

        /// <summary>
        /// Creates a list data item for a package to update.
        /// </summary>
        public static SelectableComponentViewModel CreateForUpdate(SoftwareComponent installed, IEnumerable<SoftwareComponent> available)
        {
            if (installed == null)
            {
                throw new ArgumentNullException(nameof(installed));
            }

            if (available == null)
            {
                throw new ArgumentNullException(nameof(available));
            }

            // Only updates are available if
            // 1) They are newer than the current version.
            var installedPackageVersion = new PackageVersion(installed.Version);
            // TakeWhile on the descending order stops at the first version that is not newer. For
            // example, with 3.0, 2.5 and 2.0 available and 2.5 installed, only 3.0 is kept.
            var updates = available.Select(x => new VersionViewModel(x))
                .OrderByDescending(x => x.PackageVersion)
                .TakeWhile(x => x.PackageVersion > installedPackageVersion)
                .ToList();

            // Null means there is no newer version, so callers must skip the package rather than
            // list it.
            return !updates.Any()
                ? null
                : new SelectableComponentViewModel(updates, updates.First(), installed, true);
        }

        /// <summary>
        /// Creates a list data item for a package to remove.
        /// </summary>
        public static SelectableComponentViewModel CreateForRemove(SoftwareComponent installed)
        {
            if (installed == null)
            {
                throw new ArgumentNullException(nameof(installed));
            }

            var version = new VersionViewModel(installed);
            // Remove items cannot select required packages, which keeps required software from
            // being removed.
            return new SelectableComponentViewModel(new[] { version }, version, installed, false);
        }

        /// <summary>
        /// Gets the list of all selectable versions. This list will always have only one value for
        /// remove commands.
        /// </summary>
        public IReadOnlyList<VersionViewModel> AllVersionComponents { get; }

        /// <summary>
        /// The selected version to install, update, or remove.
        /// </summary>
        public VersionViewModel SelectedVersionComponent
        {
            get => _selectedVersionComponent;
            set
            {
                SetPropertyValue(ref _selectedVersionComponent, value);
                // Setting the selection to null clears IsSelected, and any non-null version marks
                // the item selected.
                IsSelected = _selectedVersionComponent != null;
            }
        }

        /// <summary>
        /// Gets the <see cref="SystemConfiguration.SoftwareComponent"/> of the package currently installed.
        /// </summary>
        /// <remarks>
        /// This value is used for may-uninstall warnings and post-operation install status checks.
        /// </remarks>
        public SoftwareComponent InstalledComponent { get; }

        /// <summary>
        /// Determines if the package is required for proper behavior.
        /// </summary>
        public bool IsRequiredPackage => DisplayComponent.IsRequired();

        /// <summary>
        /// Gets a value indicating whether this can be selected if it is a required package.
        /// </summary>
        public bool CanSelectIfRequired { get; private set; }

        /// <summary>
        /// Determines if a package can be selected based on whether it is a required package and 
        /// CanSelectIfRequired allows it to be selected.
        /// </summary>
        public bool CanSelect => !IsRequiredPackage || CanSelectIfRequired;

        /// <summary>
        /// This throws if SelectedVersionComponent is null, so it is only meaningful while a
        /// version is selected.
        /// </summary>
        public string ShortVersion => SelectedVersionComponent.ShortVersion;

        /// <summary>
        /// The full descriptive version of the package. This version will be a value such
        /// as '2.1.5b3'
        /// </summary>
        public override string FullVersion => SelectedVersionComponent.FullVersion;

        private bool _isSelected;

        /// <summary>
        /// Determine whether the item is selected for install/update or remove.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // For a required package that cannot be selected, the value is left unchanged, but
                // SelectionUpdated still fires.
                if (CanSelect)
                {
                    SetPropertyValue(ref _isSelected, value);
                }

                OnSelectionUpdated();
            }
        }

        /// <inheritdoc/>
        protected override SoftwareComponent DisplayComponent => AllVersionComponents.First().SoftwareComponent;

        public System.Windows.Input.ICommand ToggleSelectedCommand { get; }

        public event EventHandler SelectionUpdated;

        private void OnSelectionUpdated()
        {
            SelectionUpdated?.Invoke(this, EventArgs.Empty);
        }

        private void ToggleIsSelected(object obj)
        {
            IsSelected = !IsSelected;
        }

        private bool CanToggleIsSelected(object obj)
        {
            return CanSelect;
        }
    }
}
