using System.Threading.Tasks;

namespace NationalInstruments.Remote.SystemManagement.Skyline
{
    /// <summary>
    /// Callers can await this before every use. A completed task means the module is ready, and a
    /// faulted one means initialization failed and the next call will try again.
    /// </summary>
    internal interface IExecutionModule
    {
        /// <summary>
        /// Initiate an execution module if initialization was not attempted or previously failed.
        /// </summary>
        /// <returns>Resolved task if initialization succeeded. Faulted task otherwise.</returns>
        Task InitializeIfNeededAsync();
    }
}
