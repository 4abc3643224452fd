// Stand-in for the host's package-manager lock: lets one package-manager operation run at a time.
using System;
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;
using NationalInstruments.Core;

namespace NationalInstruments.PackageManagement
{
    /// <summary>
    /// Serializes callers on a one-slot semaphore, which the returned handle's action releases.
    /// </summary>
    [Export(typeof(IPackageManagerExclusiveAccess))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public sealed class PackageManagerExclusiveAccess : IPackageManagerExclusiveAccess
    {
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

        public async Task<IDisposable> EnterPackageManagerCriticalSectionAsync()
        {
            await _semaphore.WaitAsync();
            return new DisposeAction(() => _semaphore.Release());
        }
    }
}
