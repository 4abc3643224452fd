// Stand-in for the host's scheduled activity manager: background work on the thread pool.
using System;
using System.ComponentModel.Composition;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace NationalInstruments.Core
{
    [Export(typeof(IScheduledActivityManager))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public sealed class ScheduledActivityManager : IScheduledActivityManager
    {
        public Task<T> RunBackgroundActivityAsync<T>(string name, Func<Task<T>> activity) => Task.Run(activity);

        public ConfiguredTaskAwaitable ContinueOnBackground(AsyncTaskPriorityToken priority, string name) => Task.Run(() => { }).ConfigureAwait(false);
    }
}
