using System;
using System.Collections.Generic;
using System.Net;
using Microsoft.Win32;

namespace NationalInstruments.Remote.SystemManagement.Software.Model
{
    /// <summary>
    /// Abstracts operations for installing and controlling a local feed provider web server.
    /// </summary>
    internal interface ISystemUtilities : IDisposable
    {
        /// <summary>
        /// Gets a path to the executable to use for launching the web server.
        /// </summary>
        string WebServerExecutablePath { get; }

        /// <summary>
        /// Gets the path to the directory that contains the roots of the local feed providers.
        /// </summary>
        string LocalFeedsRootPath { get; }
        
        /// <summary>
        /// Gets the root location for the system image feed.
        /// </summary>
        string SystemImageFeedLocation { get;  }

        /// <summary>
        /// Gets whether the distribution feed of the selected driver software set is trusted.
        /// </summary>
        bool IsDistFeedTrusted { get; }

        /// <summary>
        /// Gets the path to the directory used for storing script content that supports migration to BootFlow if needed.
        /// </summary>
        string BootFlowMigrationSupportDirectory { get; }

        /// <summary>
        /// Gets the path to a directory where temporary files may be stored.
        /// </summary>
        string TemporaryDirectory { get; }
        
        /// <summary>
        /// Gets a collection of ports that are currently being used on the local machine.
        /// </summary>
        IEnumerable<int> PortsInUse { get; }

        /// <summary>
        /// Gets a value indicating whether the current user has administrative privileges.
        /// </summary>
        bool UserHasAdministratorRights { get; }
        
        /// <summary>
        /// Determines whether a given port is already being used.
        /// </summary>
        /// <param name="port"> The port to check. </param>
        bool IsPortInUse(int port);

        /// <summary>
        /// Determines whether a given port is restricted by the application firewall.
        /// </summary>
        /// <param name="serverAddress"> The address of the port to check. </param>
        bool IsPortBlocked(IPEndPoint serverAddress);
        
        /// <summary>
        /// Allows the given port to be used on the current machine.
        /// </summary>
        /// <param name="port"> The port to allow. </param>
        void AllowPortInFirewall(int port);

        /// <summary>
        /// Allows the port being used by the application in the firewall from an admin process.
        /// </summary>
        /// <param name="port"> The port to open in the firewall. </param>
        FeedHostReturnCode AllowPortInFirewallFromAdminProcess(int port);
        
        /// <summary>
        /// Reads the port the server used last from the registry.
        /// </summary>
        /// <param name="hive"> The Registry hive to read the configuration data from. </param>
        int? ReadServerPortFromRegistry(RegistryHive hive);

        /// <summary>
        /// Writes the port the server used last to the registry.
        /// </summary>
        /// <param name="hive"> The Registry hive to save the configuration data. </param>
        /// <param name="port"> The port to configure for the server. </param>
        void WriteServerPortToRegistry(RegistryHive hive, int port);

        /// <summary>
        /// Kickstarts the web server process.
        /// </summary>
        /// <param name="configurationFilePath"> Path to the configuration file to use when starting the web server. </param>
        /// <param name="stopServerOnDispose"> Whether the started server should stop when this object is disposed. </param>
        /// <returns> The process ID of the created process. </returns>
        int StartServerProcess(string configurationFilePath, bool stopServerOnDispose);

        /// <summary>
        /// Kills the web server process.
        /// </summary>
        /// <returns> <see langword="true"/> if the process stop was successful; <see langword="false"/> otherwise. </returns>
        bool StopServerProcess();

        /// <summary>
        /// Retrieves a Boolean value indicating whether the process specified by the process ID is currently running.
        /// </summary>
        /// <param name="pid"> The PID of the process to look up. </param>
        bool IsProcessRunning(int pid);

        /// <summary>
        /// Stops the given process.
        /// </summary>
        /// <param name="pid"> The PID of the process to stop. </param>
        void StopProcess(int pid);
        
        /// <summary>
        /// Enumerates files in the given path, along with any files in subdirectories.
        /// </summary>
        /// <param name="path"> The base path to use when enumerating. </param>
        /// <param name="searchPattern"> The pattern to use to match file names. </param>
        IEnumerable<string> EnumerateFilesRecursive(string path, string searchPattern);

        /// <summary>
        /// Determine whether a given folder exists, an implementation may throw a UnauthorizedAccessException
        /// or SecurityException if we do not have permission to access the folder.
        /// </summary>
        bool DoesDirectoryExist(string path);

        /// <summary>
        /// Attempt to acquire a local proxy Uri for the given Uri.
        /// </summary>
        /// <param name="initialUri">The Uri for which to acquire a proxy Uri. </param>
        /// <param name="proxyUri">The proxy Uri. </param>
        /// <returns>True if the proxy Uri is not null.</returns>
        bool TryGetProxyUri(Uri initialUri, out Uri proxyUri);
    }
}
