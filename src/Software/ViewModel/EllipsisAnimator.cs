/*
 * Cycles a text through three ellipsis suffixes on a fixed prefix and pushes each variant to a
 * caller-supplied setter on a half-second timer until disposed.
 */
using System;
using System.Windows.Threading;
using NationalInstruments.Core;
using NationalInstruments.Restricted.Remote.Resources;

namespace NationalInstruments.Remote.SystemManagement.Software.ViewModel
{
    internal sealed class EllipsisAnimator : Disposable
    //synchronization context not needed as this class is compatible with any thread
    {
        private DispatcherTimer _dispatcherTimer;

        public EllipsisAnimator(string prependText, Action<string> textSetter)
        {
            var ellipsisIndex = 0;
            _dispatcherTimer = new DispatcherTimer();
            string[] textWithEllipsis = { prependText + LocalizedStrings.Ellipsis1, prependText + LocalizedStrings.Ellipsis2, prependText + LocalizedStrings.Ellipsis3 };
            // The first variant is set at once, because the first tick only arrives one interval
            // after Start.
            textSetter(textWithEllipsis[ellipsisIndex]);
            _dispatcherTimer.Tick += (sender, args) =>
            {
                // The index wraps 0, 1, 2, 0, so each variant shows for 500 ms and the cycle
                // repeats every 1.5 s.
                ellipsisIndex = (ellipsisIndex + 1) % textWithEllipsis.Length;
                textSetter(textWithEllipsis[ellipsisIndex]);
            };
            _dispatcherTimer.Interval = TimeSpan.FromMilliseconds(500);
            _dispatcherTimer.Start();
        }

        protected override void DisposeManagedResources()
        {
            // Stopping the timer ends the ticks, so the setter is not called again after disposal.
            _dispatcherTimer.Stop();
            _dispatcherTimer = null;
            base.DisposeManagedResources();
        }
    }
}
