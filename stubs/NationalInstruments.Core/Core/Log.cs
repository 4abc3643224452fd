// Stand-in for the host's internal error log: writes to standard error.
using System;

namespace NationalInstruments.Core
{
    /// <summary>The host's log of internal errors and failed assertions.</summary>
    public static class Log
    {
        /// <summary>Reports an internal error.</summary>
        public static void ReportErrorInternal(long errorCode, Exception exception, string description = null)
        {
            Console.Error.WriteLine($"[error {errorCode}] {description ?? exception?.Message}");
        }

        /// <summary>Reports a failed assertion.</summary>
        public static void Assert(long assertId, bool condition, string message)
        {
            if (!condition)
            {
                Console.Error.WriteLine($"[assert {assertId}] {message}");
            }
        }

        /// <summary>Reports a failed assertion when the value is null.</summary>
        public static void AssertIsNotNull(long assertId, object value, string message) => Assert(assertId, value != null, message);
    }

    /// <summary>Argument checks.</summary>
    public static class Verifier
    {
        /// <summary>Throws <see cref="ArgumentNullException"/> when the argument is null.</summary>
        public static void VerifyArgumentIsNotNull(object argument, string name)
        {
            if (argument == null)
            {
                throw new ArgumentNullException(name);
            }
        }
    }

    /// <summary>Decides which exceptions a catch-all may swallow.</summary>
    public static class ExceptionHelper
    {
        /// <summary>Gets whether the exception may be caught (everything but fatal runtime errors).</summary>
        public static bool ShouldExceptionBeCaught(Exception exception) =>
            !(exception is OutOfMemoryException || exception is StackOverflowException || exception is AccessViolationException);
    }

    /// <summary>Combines hash codes.</summary>
    public static class HashCodeHelper
    {
        public static int CombineHashCodes(int first, int second) => HashCode.Combine(first, second);
    }

    /// <summary>The host's temporary folder.</summary>
    public static class TempFileManagement
    {
        /// <summary>Gets the folder for temporary files.</summary>
        public static string TempDirectoryPath => System.IO.Path.GetTempPath();
    }

    /// <summary>Runs an action when disposed.</summary>
    public sealed class DisposeAction : IDisposable
    {
        private Action _action;

        public DisposeAction(Action action)
        {
            _action = action;
        }

        /// <inheritdoc />
        public void Dispose()
        {
            var action = _action;
            _action = null;
            action?.Invoke();
        }
    }
}
