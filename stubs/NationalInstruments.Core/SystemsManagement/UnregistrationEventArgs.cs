// Stand-in for the host's UnregistrationEventArgs.
using System;
using System.Collections.Generic;

namespace NationalInstruments.SystemsManagement
{
    public class UnregistrationEventArgs : EventArgs
    {
        public UnregistrationEventArgs(IEnumerable<string> minionIds, ErrorCode statusCode)
        {
            MinionIds = minionIds;
            StatusCode = statusCode;
        }

        public IEnumerable<string> MinionIds { get; }

        public ErrorCode StatusCode { get; }
    }
}
