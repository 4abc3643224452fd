// Stand-in for the host's Disposable base: disposes once, however often Dispose is called.
using System;

namespace NationalInstruments.Core
{
    /// <summary>Base class for objects that release managed resources once.</summary>
    public abstract class Disposable : IDisposable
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

        /// <summary>Throws if this object has been disposed.</summary>
        protected void ThrowIfDisposed()
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
        }
    }
}
