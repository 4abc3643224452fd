using System;

namespace NationalInstruments.Remote.SystemManagement.Software
{
    /// <summary>
    /// A class used to deliver the data associated with an event from a target.
    /// </summary>
    internal sealed class TargetEventArgs : EventArgs
    {
        /// <summary>
        /// A pure value holder; every field is stored as passed, with no validation or conversion.
        /// </summary>
        public TargetEventArgs(IntPtr sessionHandle, TargetEventType targetEventType, int numericData, string stringData, IntPtr userData)
        {
            SessionHandle = sessionHandle;
            TargetEventType = targetEventType;
            NumericData = numericData;
            StringData = stringData;
            UserData = userData;
        }

        /// <summary>
        /// Target session handle.
        /// </summary>
        public IntPtr SessionHandle { get; }

        /// <summary>
        /// Type of event.
        /// </summary>
        public TargetEventType TargetEventType { get; }

        /// <summary>
        /// Data that is associated with the event.
        /// </summary>
        public int NumericData { get; }

        /// <summary>
        /// Data that is associated with the event if event is a report event.
        /// </summary>
        public string StringData { get; }

        /// <summary>
        /// User data that is associated with the event.
        /// </summary>
        public IntPtr UserData { get; }
    }
}
