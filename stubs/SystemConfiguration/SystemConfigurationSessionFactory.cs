// Stand-in for the host's System Configuration session factory: opens sessions to the systems of the
// stand-in network. "localhost" (or this computer's host name) is this computer; "nisysfile:<folder>"
// is a read-only session over an expanded technical report; any other address is looked up among the
// targets (by id, host name or address). A target that is missing or not "online" is not found; the
// user name (empty = the target's) and the password must match the target's.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NationalInstruments.StandIn;
using NationalInstruments.SystemManagement;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.SystemConfiguration
{
    [Export(typeof(ISystemConfigurationSessionFactory))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class SystemConfigurationSessionFactory : ISystemConfigurationSessionFactory
    {
        private const string ReportAddressPrefix = "nisysfile:";

        public Task<ISystemConfigurationSession> CreateSystemSessionAsync(IRemoteSystemAccessInformation accessInformation, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var network = StandInNetwork.Current;
            var address = accessInformation.Addresses.FirstOrDefault() ?? string.Empty;
            if (address.StartsWith(ReportAddressPrefix, StringComparison.Ordinal))
            {
                var stateFile = Path.Combine(address.Substring(ReportAddressPrefix.Length), SystemConfigurationSession.ReportStateFileName);
                if (!File.Exists(stateFile))
                {
                    throw new SystemConfigurationException($"{address} is not a technical report.", ErrorCode.SYSTEM_NOT_FOUND);
                }
                return Task.FromResult<ISystemConfigurationSession>(new SystemConfigurationSession(JObject.Parse(File.ReadAllText(stateFile)), true));
            }
            if (address == "localhost" || string.Equals(address, (string)network.ThisComputer["hostName"], StringComparison.OrdinalIgnoreCase))
            {
                return Task.FromResult<ISystemConfigurationSession>(new SystemConfigurationSession(network.ThisComputer, false));
            }

            var target = FindTarget(accessInformation.Addresses, accessInformation.UserName, accessInformation.Password);
            return Task.FromResult<ISystemConfigurationSession>(new SystemConfigurationSession(target, false));
        }

        /// <summary>Finds the target at one of the addresses and checks the credentials against it.</summary>
        internal static JObject FindTarget(IEnumerable<string> addresses, string userName, string password)
        {
            var target = addresses.Select(StandInNetwork.Current.FindSystem).FirstOrDefault(s => s != null);
            if (target == null || !((bool?)target["online"] ?? true))
            {
                throw new SystemConfigurationException($"No system answered at {addresses.FirstOrDefault()}.", ErrorCode.SYSTEM_NOT_FOUND);
            }
            if (!string.IsNullOrEmpty(userName) && !string.Equals(userName, (string)target["userName"], StringComparison.OrdinalIgnoreCase)
                || (password ?? string.Empty) != ((string)target["password"] ?? string.Empty))
            {
                throw new SystemConfigurationException(null, ErrorCode.PASSWORD_INCORRECT);
            }
            return target;
        }
    }
}
