// Stand-in for the host's property-change base classes.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace NationalInstruments.Core
{
    /// <summary>Base class that raises <see cref="PropertyChanged"/>.</summary>
    public class NotifyPropertyChangedBase : INotifyPropertyChanged
    {
        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Sets a field and raises the change when the value differs.</summary>
        protected bool SetPropertyValue<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }
            field = value;
            NotifyPropertyChanged(propertyName);
            return true;
        }

        /// <summary>Raises the change of the named property.</summary>
        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>A <see cref="NotifyPropertyChangedBase"/> that is also disposable.</summary>
    public abstract class DisposableNotifyPropertyChangedBase : NotifyPropertyChangedBase, IDisposable
    {
        /// <summary>Gets whether this object has been disposed.</summary>
        public bool IsDisposed { get; private set; }

        /// <inheritdoc />
        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }
            IsDisposed = true;
            DisposeManagedResources();
            GC.SuppressFinalize(this);
        }

        /// <summary>Releases the managed resources of this object.</summary>
        protected virtual void DisposeManagedResources()
        {
        }
    }
}
