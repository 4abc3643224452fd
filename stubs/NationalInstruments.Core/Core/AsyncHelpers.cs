// Stand-in for the host's task helpers, schedulers and background activities.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace NationalInstruments.Core
{
    /// <summary>Task helpers.</summary>
    public static class AsyncHelpers
    {
        private static readonly List<Task> _ignoredTasks = new List<Task>();

        /// <summary>Lets a task run on without awaiting it; a failure is logged.</summary>
        public static void IgnoreAwait(this Task task, string name = null)
        {
            lock (_ignoredTasks)
            {
                _ignoredTasks.RemoveAll(t => t.IsCompleted);
                if (task != null)
                {
                    _ignoredTasks.Add(task);
                }
            }
            task?.ContinueWith(
                t => Log.ReportErrorInternal(0, t.Exception, name ?? t.Exception?.GetBaseException().Message),
                TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>Waits until the tasks let run on so far have ended, however they end (the host's way to wait for them).</summary>
        public static Task WhenIgnoredTasksCompleteAsync()
        {
            lock (_ignoredTasks)
            {
                return Task.WhenAll(_ignoredTasks.ToArray()).ContinueWith(t => { }, TaskScheduler.Default);
            }
        }

        /// <summary>Gets the task's result if it has completed successfully, else the default.</summary>
        public static T GetImmediateResult<T>(this Task<T> task) =>
            task != null && task.Status == TaskStatus.RanToCompletion ? task.Result : default;
    }

    /// <summary>The priority of scheduled work.</summary>
    public enum AsyncTaskPriorityToken
    {
        WorkerNormal,
    }

    /// <summary>The host's prioritized task schedulers; here every priority uses the default scheduler.</summary>
    public sealed class PrioritizedTaskSchedulerManager
    {
        private static PrioritizedTaskSchedulerManager _instance;
        private static int _users;

        /// <summary>Gets the manager, counting one more user.</summary>
        public static PrioritizedTaskSchedulerManager InitializeManager()
        {
            _users++;
            return _instance ??= new PrioritizedTaskSchedulerManager();
        }

        /// <summary>Releases one user of the manager.</summary>
        public static void ReleaseManager()
        {
            if (--_users <= 0)
            {
                _users = 0;
                _instance = null;
            }
        }

        /// <summary>Gets the scheduler for the priority.</summary>
        public TaskScheduler GetTaskScheduler(AsyncTaskPriorityToken priority, string name) => TaskScheduler.Default;
    }

    /// <summary>Runs activities on background workers.</summary>
    public interface IScheduledActivityManager
    {
        /// <summary>Runs the activity on a background worker.</summary>
        Task<T> RunBackgroundActivityAsync<T>(string name, Func<Task<T>> activity);

        /// <summary>Continues the awaiting method on a background worker.</summary>
        ConfiguredTaskAwaitable ContinueOnBackground(AsyncTaskPriorityToken priority, string name);
    }

    /// <summary>A service with a weight, so the host can choose among several (the stand-in host has one of each).</summary>
    public interface IWeightedService
    {
    }
}
