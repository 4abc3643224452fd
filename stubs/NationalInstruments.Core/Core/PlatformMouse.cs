// Stand-in for the host's PlatformMouse: sets the mouse cursor until the returned object is disposed.
using System;
using System.Windows.Input;

namespace NationalInstruments.Core
{
    public static class PlatformMouse
    {
        public static IDisposable SetMouseCursor(Cursor cursor)
        {
            var previous = Mouse.OverrideCursor;
            Mouse.OverrideCursor = cursor;
            return new DisposeAction(() => Mouse.OverrideCursor = previous);
        }
    }
}
