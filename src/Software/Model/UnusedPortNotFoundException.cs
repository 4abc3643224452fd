using System;
using System.Runtime.Serialization;

namespace NationalInstruments.Remote.SystemManagement.Software.Model
{
    /// <summary>
    /// Exception class representing error codes returned when attempting to find an unused port on the local machine.
    /// </summary>
    [Serializable]
    public sealed class UnusedPortNotFoundException : FeedHostException
    {
        /// <summary>
        /// Default ctor.
        /// </summary>
        public UnusedPortNotFoundException() { }

        /// <summary>
        /// Ctor with message
        /// </summary>
        /// <param name="message">Message string</param>
        public UnusedPortNotFoundException(string message)
            : base(message) { }

        /// <summary>
        /// Ctor with message and inner exception
        /// </summary>
        /// <param name="message">Message string</param>
        /// <param name="innerException">Inner exception to record</param>
        public UnusedPortNotFoundException(string message, Exception innerException)
            : base(message, innerException)
        { }

        /// <summary>
        /// These constructors record the inclusive-looking port range that was searched, so callers
        /// can report which ports were tried.
        /// </summary>
        internal UnusedPortNotFoundException(FeedHostReturnCode returnCode, int minPortChecked, int maxPortChecked)
            : base(returnCode)
        {
            MinPortChecked = minPortChecked;
            MaxPortChecked = maxPortChecked;
        }

        internal UnusedPortNotFoundException(string message, FeedHostReturnCode returnCode, int minPortChecked, int maxPortChecked)
            : base(message, returnCode)
        {
            MinPortChecked = minPortChecked;
            MaxPortChecked = maxPortChecked;
        }

        internal UnusedPortNotFoundException(string message, FeedHostReturnCode returnCode, int minPortChecked,
            int maxPortChecked, Exception innerException)
            : base(message, returnCode, innerException)
        {
            MinPortChecked = minPortChecked;
            MaxPortChecked = maxPortChecked;
        }

        /// <summary>
        /// Deserialization constructor. The keys read here must match the ones written in
        /// GetObjectData, or the port range is lost or the read throws.
        /// </summary>
        private UnusedPortNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            MinPortChecked = info.GetInt32("MinPortChecked");
            MaxPortChecked = info.GetInt32("MaxPortChecked");
        }

        /// <summary>
        /// Gets or sets the minimum port number which was checked
        /// </summary>
        public int MinPortChecked { get; set; }

        /// <summary>
        /// Gets or sets the maximum port number which was checked
        /// </summary>
        public int MaxPortChecked { get; set; }

        /// <summary>
        /// Get object data.
        /// </summary>
        /// <param name="info">Serialization info.</param>
        /// <param name="context">Streaming context.</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The null check comes first, so a null info is rejected before any field is written.
            if (info == null)
            {
                throw new ArgumentNullException(nameof(info));
            }

            // The port range is added before the base data. The key names must stay identical to
            // those read by the deserialization constructor.
            info.AddValue("MinPortChecked", MinPortChecked);
            info.AddValue("MaxPortChecked", MaxPortChecked);
            base.GetObjectData(info, context);
        }
    }
}
