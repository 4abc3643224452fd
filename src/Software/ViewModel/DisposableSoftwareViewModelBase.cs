using System.ComponentModel;
using System.Runtime.CompilerServices;
using NationalInstruments.Core;

namespace NationalInstruments.Remote.SystemManagement.Software.ViewModel
{
    /// <summary>
    /// Base view model to handle things like the INotifyPropertyChanged notification.
    /// </summary>
    internal class DisposableSoftwareViewModelBase : Disposable, INotifyPropertyChanged
    {
        /// <inheritdoc />
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Stores the value in member and notifies about change
        /// if the value is different from member and propertyName
        /// is specified (not null).
        /// </summary>
        /// <typeparam name="T">Type of the member variable.</typeparam>
        /// <param name="member">Member variable that backs the current value of the property.</param>
        /// <param name="value">New value that should be set.</param>
        /// <param name="propertyName">Name of the property. If null, this value will be synthesized with the CallerMemberName attribute.</param>
        /// <returns>true if the value has been set, false if it has remained the same.</returns>
        protected bool SetPropertyValue<T>(ref T member, T value, [CallerMemberName] string? propertyName = null)
        {
            // object.Equals is used, so it works with null and with value types; if the values are
            // equal, no event is raised.
            if (Equals(member, value))
            {
                return false;
            }

            // The field is assigned before notifying so that handlers that read the property see
            // the new value.
            member = value;

            NotifyPropertyChanged(propertyName);

            return true;
        }

        /// <summary>
        /// This is used to notify the Gui about a property change.
        /// </summary>
        /// <param name="name">Name of the property that changed. This value is
        /// automatically supplied by the compiler.</param>
        protected virtual void NotifyPropertyChanged([CallerMemberName] string? name = null)
        {
            // The name can be null when a caller passes null explicitly; WPF treats a null or
            // empty name as meaning all properties changed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name!));
        }
    }
}
