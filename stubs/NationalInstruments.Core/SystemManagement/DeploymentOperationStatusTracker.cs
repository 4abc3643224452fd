// Stand-in for the host's DeploymentOperationStatusTracker: which systems have an operation running.
using System;
using System.Collections.Generic;
using NationalInstruments.Core;

namespace NationalInstruments.SystemManagement
{
    public sealed class DeploymentOperationStatusTracker
    {
        private readonly Dictionary<string, int> _operations = new Dictionary<string, int>();

        public static DeploymentOperationStatusTracker Instance { get; } = new DeploymentOperationStatusTracker();

        /// <summary>Marks an operation on the system as running until the result is disposed.</summary>
        public IDisposable BeginSystemOperation(string persistentSystemId)
        {
            Change(persistentSystemId, 1);
            return new DisposeAction(() => Change(persistentSystemId, -1));
        }

        /// <summary>Gets whether an operation on the system is running.</summary>
        public bool IsOperationInProgress(string persistentSystemId)
        {
            lock (_operations)
            {
                return _operations.ContainsKey(persistentSystemId);
            }
        }

        private void Change(string persistentSystemId, int delta)
        {
            lock (_operations)
            {
                _operations.TryGetValue(persistentSystemId, out var count);
                if (count + delta == 0)
                {
                    _operations.Remove(persistentSystemId);
                }
                else
                {
                    _operations[persistentSystemId] = count + delta;
                }
            }
        }
    }
}
