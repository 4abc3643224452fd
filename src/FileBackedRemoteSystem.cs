/*
 * Builds a remote-system object from a technical support report zip so the report can be browsed
 * like a live system. The static factory checks a feature toggle and the path, expands the archive
 * into a uniquely named folder under the temp directory, and opens a configuration session
 * addressed to that folder through a "nisysfile:" resource name. The returned instance owns the
 * folder: its persistent id is the folder name, it holds a system operation from the deployment
 * status tracker for its whole lifetime, and disposal deletes the folder and ends that operation.
 * If expansion or session creation fails, the factory deletes the folder and rethrows the failure
 * as a registration error.
 */
using System;
using System.ComponentModel.Composition;
using System.IO.Compression;
using System.Threading.Tasks;
using NationalInstruments.Core;
using NationalInstruments.Core.IO;
using NationalInstruments.Remote.SystemManagement.Software;
using NationalInstruments.Restricted.FeatureToggles;
using NationalInstruments.Restricted.Remote.Resources;
using NationalInstruments.SystemConfiguration;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.Remote.SystemManagement
{
    internal sealed class FileBackedRemoteSystem : SystemConfigurationRemoteSystem
    {
        private readonly IDisposable _systemOperation;

        private FileBackedRemoteSystem(
            string directory, 
            IRemoteSystemAccessInformation accessInformation,
            ISystemConfigurationSession session)
            : base(accessInformation, null, session)
        {
            Directory = directory;
            // The operation starts only after Directory is set, because PersistentSystemId is
            // computed from it; it is ended in DisposeManagedResources.
            _systemOperation = DeploymentOperationStatusTracker.Instance.BeginSystemOperation(PersistentSystemId);
        }
        public string Directory { get; }

        /// <summary>
        /// The id is the folder's last path segment, such as "report-" followed by a GUID, so
        /// loading the same zip twice still gives two distinct ids.
        /// </summary>
        public override string PersistentSystemId => LongPath.GetFileName(Directory);

        protected override void DisposeManagedResources()
        {
            // Deletion is recursive and happens before the system operation ends and before the
            // base disposal runs.
            LongPathDirectory.Delete(Directory, true);
            _systemOperation.Dispose();
            base.DisposeManagedResources();
        }
        public static async Task<FileBackedRemoteSystem> FromTechnicalSupportReportAsync(string reportPath, ISystemConfigurationSessionFactory sessionFactory)
        {
            if (!SystemDiagramFeatureToggles.IsTechnicalSupportFileViewEnabled)
            {
                throw new UnsupportedRegistrationException();
            }

            // The extension test is case-sensitive, so "report.ZIP" is rejected, and both failures
            // raise the same exception.
            if (!reportPath.EndsWith(".zip") || !LongPathFile.Exists(reportPath))
            {
                throw new InvalidTargetRegistrationException();
            }

            string reportName = LongPath.GetFileNameWithoutExtension(reportPath);
            // The GUID suffix keeps two expansions of the same report from sharing one folder.
            string unzippedReportName = $"{reportName}-{Guid.NewGuid()}";
            string unzippedPath = LongPath.Combine(TempFileManagement.TempDirectoryPath, unzippedReportName);
            LongPathDirectory.CreateDirectory(unzippedPath);
            try
            {
                await ExpandTechnicalSupportReportAsync(reportPath, unzippedPath);

                // The session is addressed by the expanded folder, with empty user name and
                // password and no system identifier.
                SimpleRemoteSystemAccessInformation accessInformation =
                    new SimpleRemoteSystemAccessInformation("nisysfile:" + unzippedPath, string.Empty, string.Empty, RemoteSystemAccessIdentifier.NoSystem);
                ISystemConfigurationSession session = await sessionFactory.CreateSystemSessionAsync(accessInformation, System.Threading.CancellationToken.None);
                return new FileBackedRemoteSystem(unzippedPath, accessInformation, session);
            }
            catch (Exception ex) when (ExceptionHelper.ShouldExceptionBeCaught(ex))
            {
                // The partly expanded folder is removed so nothing is left behind in the temp
                // directory, and the original exception is kept as the inner exception.
                LongPathDirectory.Delete(unzippedPath, true);
                throw new InvalidTargetRegistrationException(LocalizedStrings.RegistrationError_CouldNotReachTarget, ex);
            }
        }

        private static async Task ExpandTechnicalSupportReportAsync(string reportPath, string destinationDirectory)
        {
            using var reportStream = LongPathFile.OpenRead(reportPath);
            using var archive = new ZipArchive(reportStream);

            // The root is made a full path ending in a separator so that the prefix test below
            // cannot accept a sibling folder such as "report-x2" for a root of "report-x".
            var destinationRoot = System.IO.Path.GetFullPath(destinationDirectory);
            if (!destinationRoot.EndsWith(System.IO.Path.DirectorySeparatorChar))
            {
                destinationRoot += System.IO.Path.DirectorySeparatorChar;
            }

            foreach (var archiveEntry in archive.Entries)
            {
                var destinationPath = LongPath.Combine(destinationDirectory, archiveEntry.FullName);
                var fullDestinationPath = System.IO.Path.GetFullPath(destinationPath);
                // An entry named like "..\other.txt" resolves above the root and aborts the whole
                // expansion with an IOException; the comparison ignores case.
                if (!fullDestinationPath.StartsWith(destinationRoot, StringComparison.OrdinalIgnoreCase))
                {
                    throw new System.IO.IOException($"Archive entry '{archiveEntry.FullName}' resolves outside of the destination directory.");
                }

                // Entries whose Name is empty, meaning the full name ends in a slash, are folder
                // entries.
                var isDirectory = string.IsNullOrEmpty(archiveEntry.Name);
                if (isDirectory)
                {
                    LongPathDirectory.CreateDirectory(destinationPath);
                    continue;
                }

                // A file entry may come without an entry for its folder, so the folder is created
                // here.
                LongPathDirectory.CreateDirectory(LongPath.GetDirectoryName(destinationPath));
                using var entrySource = archiveEntry.Open();
                // FileMode.Create overwrites any file already written by an earlier entry with the
                // same path.
                using var entryDestination = LongPathFile.Open(destinationPath, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                await entrySource.CopyToAsync(entryDestination);
            }
        }
    }
}
