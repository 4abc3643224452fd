// Stand-in for the host's DeploymentResult: the status of an operation on a remote system (negative = error).
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.SystemManagement
{
    public class DeploymentResult
    {
        public DeploymentResult(int statusCode, string message)
        {
            StatusCode = statusCode;
            Message = message;
        }

        public int StatusCode { get; }

        public string Message { get; }

        /// <summary>Combines results: the first error, else the first warning, else success.</summary>
        public static DeploymentResult Aggregate(IEnumerable<DeploymentResult> results)
        {
            var list = results.ToList();
            return list.FirstOrDefault(r => r.StatusCode < 0)
                ?? list.FirstOrDefault(r => r.StatusCode > 0)
                ?? new DeploymentResult(0, null);
        }

        public override string ToString() => Message == null ? $"status {StatusCode}" : $"status {StatusCode}: {Message}";
    }
}
