using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using NationalInstruments.Core;
using NationalInstruments.SystemConfiguration;

namespace NationalInstruments.Remote.SystemManagement.Software.Model
{
    /// <summary>
    /// The operating system services the feed host needs: the Apache web server it runs, the local
    /// repository, ports, processes and the proxy. The server port and feed settings are kept in the
    /// registry.
    /// </summary>
    internal sealed class SystemUtilities : Disposable, ISystemUtilities
    {
        /// <summary>
        /// The web server started as a standalone process; its modules are named in the configuration template.
        /// </summary>
        private const string WebServerExecutable = "/usr/sbin/apache2";

        /// <summary>
        /// The environment variable that names the folder of the local repository.
        /// </summary>
        internal const string LocalFeedsRootVariable = "LOCAL_FEEDS_ROOT";

        private const string SettingsKey = @"Software\Remote System Management\Feed Host";
        private const string PortValueName = "Port";
        private const string DistFeedTrustedValueName = "DistFeedTrusted";
        private const string BootFlowMigrationSupportValueName = "BootFlowMigrationSupportDirectory";

        /// <summary>
        /// The signal that asks the web server to shut down cleanly (it then removes its pid file).
        /// </summary>
        private const int SignalTerminate = 15;
        private const int StopTimeoutMilliseconds = 10000;

        private readonly IRegistry _registry;
        private Process _serverProcess;
        private bool _stopServerOnDispose;

        public SystemUtilities(IRegistry registry)
        {
            _registry = registry;
        }

        public string WebServerExecutablePath => File.Exists(WebServerExecutable) ? WebServerExecutable : null;

        public string LocalFeedsRootPath => Environment.GetEnvironmentVariable(LocalFeedsRootVariable);

        public string SystemImageFeedLocation =>
            LocalFeedsRootPath == null ? null : Path.Combine(LocalFeedsRootPath, LocalRepositoryPathLocator.BaseSystemImagesFolder);

        public bool IsDistFeedTrusted => ReadSetting(RegistryHive.LocalMachine, DistFeedTrustedValueName) as bool? ?? false;

        public string BootFlowMigrationSupportDirectory => ReadSetting(RegistryHive.LocalMachine, BootFlowMigrationSupportValueName) as string;

        public string TemporaryDirectory => TempFileManagement.TempDirectoryPath;

        /// <summary>
        /// The ports a server listens on.
        /// </summary>
        public IEnumerable<int> PortsInUse => IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners().Select(e => e.Port).Distinct().ToList();

        public bool UserHasAdministratorRights => Environment.IsPrivilegedProcess;

        public bool IsPortInUse(int port)
        {
            return PortsInUse.Contains(port);
        }

        /// <summary>
        /// No application firewall filters ports on this system, so no port is blocked.
        /// </summary>
        public bool IsPortBlocked(IPEndPoint serverAddress)
        {
            return false;
        }

        /// <summary>
        /// Nothing to allow: no application firewall filters ports on this system.
        /// </summary>
        public void AllowPortInFirewall(int port)
        {
        }

        /// <summary>
        /// Nothing to allow: no application firewall filters ports on this system.
        /// </summary>
        public FeedHostReturnCode AllowPortInFirewallFromAdminProcess(int port)
        {
            return FeedHostReturnCode.Success;
        }

        public int? ReadServerPortFromRegistry(RegistryHive hive)
        {
            var port = ReadSetting(hive, PortValueName);
            return port == null ? (int?)null : Convert.ToInt32(port, System.Globalization.CultureInfo.InvariantCulture);
        }

        public void WriteServerPortToRegistry(RegistryHive hive, int port)
        {
            _registry.SetValue(hive, SettingsKey, PortValueName, port);
        }

        /// <summary>
        /// Starts the web server in the foreground, so the started process is the server whose pid
        /// it writes to its pid file; the configuration folder is its server root.
        /// </summary>
        public int StartServerProcess(string configurationFilePath, bool stopServerOnDispose)
        {
            var startInfo = new ProcessStartInfo(WebServerExecutablePath ?? WebServerExecutable) { UseShellExecute = false };
            startInfo.ArgumentList.Add("-d");
            startInfo.ArgumentList.Add(Path.GetDirectoryName(configurationFilePath));
            startInfo.ArgumentList.Add("-f");
            startInfo.ArgumentList.Add(configurationFilePath);
            startInfo.ArgumentList.Add("-DFOREGROUND");
            _serverProcess = Process.Start(startInfo);
            _stopServerOnDispose = stopServerOnDispose;
            return _serverProcess.Id;
        }

        /// <summary>
        /// Stops the server this object started; false when it started none.
        /// </summary>
        public bool StopServerProcess()
        {
            if (_serverProcess == null)
            {
                return false;
            }
            StopProcess(_serverProcess.Id);
            _serverProcess.Dispose();
            _serverProcess = null;
            return true;
        }

        public bool IsProcessRunning(int pid)
        {
            try
            {
                using var process = Process.GetProcessById(pid);
                return !process.HasExited;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        /// Asks the process to shut down and waits for it; kills it with its children if it does not.
        /// </summary>
        public void StopProcess(int pid)
        {
            Process process;
            try
            {
                process = Process.GetProcessById(pid);
            }
            catch (ArgumentException)
            {
                return;
            }
            using (process)
            {
                if (kill(pid, SignalTerminate) != 0 || !process.WaitForExit(StopTimeoutMilliseconds))
                {
                    process.Kill(true);
                    process.WaitForExit();
                }
            }
        }

        public IEnumerable<string> EnumerateFilesRecursive(string path, string searchPattern)
        {
            return Directory.EnumerateFiles(path, searchPattern, SearchOption.AllDirectories);
        }

        public bool DoesDirectoryExist(string path)
        {
            return Directory.Exists(path);
        }

        public bool TryGetProxyUri(Uri initialUri, out Uri proxyUri)
        {
            var proxy = HttpClient.DefaultProxy;
            proxyUri = proxy.IsBypassed(initialUri) ? null : proxy.GetProxy(initialUri);
            // Some proxies answer with the URI itself when no proxy is used.
            if (proxyUri == initialUri)
            {
                proxyUri = null;
            }
            return proxyUri != null;
        }

        private object ReadSetting(RegistryHive hive, string valueName)
        {
            return _registry.GetValue(hive, SettingsKey, valueName);
        }

        protected override void DisposeManagedResources()
        {
            if (_stopServerOnDispose)
            {
                StopServerProcess();
            }
            _serverProcess?.Dispose();
            base.DisposeManagedResources();
        }

        [DllImport("libc", SetLastError = true)]
        private static extern int kill(int pid, int signal);
    }
}
