// Stand-in for an SSH connection to a target of the stand-in network and for the target's shell. It
// logs in with the target's credentials (when "sshEnabled" is not false) and answers the commands the
// plug-in runs from the target's state: "curl -LIsf -m <s> '<url>'" reaches the URL (a real HEAD
// request from this computer) only if its host is in the target's "reachableHosts" (all hosts when
// the key is absent), giving curl's exit codes; "opkg info --fields <F,G> <pattern>" lists those
// fields of the matching components in "repository" and "installedSoftware".
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.SystemConfiguration
{
    internal sealed class TargetSshConnection
    {
        private const int CurlMalformedUrl = 3;
        private const int CurlCouldNotConnect = 7;
        private const int CurlHttpError = 22;
        private const int CurlTimedOut = 28;
        private const int CommandNotFound = 127;

        private readonly JObject _target;

        private TargetSshConnection(JObject target)
        {
            _target = target;
        }

        public static Task<TargetSshConnection> ConnectAsync(string address, string userName, string password, int timeoutSeconds)
        {
            var target = SystemConfigurationSessionFactory.FindTarget(new[] { address }, userName, password);
            if (!((bool?)target["sshEnabled"] ?? true))
            {
                throw new SystemConfigurationException($"SSH is not enabled on {address}.", ErrorCode.ACCESS_DENIED);
            }
            return Task.FromResult(new TargetSshConnection(target));
        }

        public async Task<(int ExitCode, string StandardOut)> RunAsync(string command, int timeoutSeconds)
        {
            var curl = Regex.Match(command, @"^curl -LIsf -m (\d+) '((?:[^']|'\\'')*)'$");
            if (curl.Success)
            {
                return (await HeadAsync(curl.Groups[2].Value.Replace(@"'\''", "'"), int.Parse(curl.Groups[1].Value)), string.Empty);
            }
            var opkgInfo = Regex.Match(command, @"^opkg info --fields (\S+) (\S+)$");
            if (opkgInfo.Success)
            {
                return (0, OpkgInfo(opkgInfo.Groups[1].Value.Split(','), opkgInfo.Groups[2].Value));
            }
            return (CommandNotFound, string.Empty);
        }

        private async Task<int> HeadAsync(string url, int timeoutSeconds)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri))
            {
                return CurlMalformedUrl;
            }
            var reachableHosts = _target["reachableHosts"] as JArray;
            if (reachableHosts != null && !reachableHosts.Any(h => string.Equals((string)h, uri.Host, StringComparison.OrdinalIgnoreCase)
                || string.Equals((string)h, uri.Authority, StringComparison.OrdinalIgnoreCase)))
            {
                return CurlTimedOut;
            }
            using var client = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(timeoutSeconds) };
            try
            {
                using var response = await client.SendAsync(new HttpRequestMessage(HttpMethod.Head, uri));
                return (int)response.StatusCode >= 400 ? CurlHttpError : 0;
            }
            catch (HttpRequestException)
            {
                return CurlCouldNotConnect;
            }
            catch (TaskCanceledException)
            {
                return CurlTimedOut;
            }
        }

        private string OpkgInfo(string[] fields, string pattern)
        {
            var name = new Regex("^" + Regex.Escape(pattern).Replace(@"\*", ".*") + "$");
            var output = new StringBuilder();
            var packages = new[] { "repository", "installedSoftware" }
                .SelectMany(key => (_target[key] as JArray ?? new JArray()).OfType<JObject>())
                .Where(c => name.IsMatch((string)c["id"] ?? string.Empty))
                .GroupBy(c => (string)c["id"]);
            foreach (var package in packages)
            {
                output.AppendLine($"Package: {package.Key}");
                foreach (var field in fields)
                {
                    var values = package.First()[field.ToLowerInvariant()] as JArray;
                    if (values != null && values.Count > 0)
                    {
                        output.AppendLine($"{field}: {string.Join(", ", values)}");
                    }
                }
                output.AppendLine();
            }
            return output.ToString();
        }
    }
}
