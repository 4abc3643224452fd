// Stand-in for the host's SmsModule: the System API operations of the systems-management service, each
// sent as one function of a job to the minion.
using System;
using System.Threading.Tasks;
using NationalInstruments.StandIn;
using NationalInstruments.SystemApi;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.SystemsManagement.Sms
{
    public static class SmsModule
    {
        public const string CreateResourceFunctionName = "sysapi.create_resource";
        public const string DeleteResourceFunctionName = "sysapi.delete_resource";
        public const string ResetResourceFunctionName = "sysapi.reset_resource";
        public const string SelfTestResourceFunctionName = "sysapi.self_test_resource";
        public const string SelfCalibrateResourceFunctionName = "sysapi.self_calibrate_resource";
        public const string RestartSystemFunctionName = "system.restart";

        public static Task<CreateResourceFunctionResult> CreateResourceAsync(ISystemsManager systemsManager, string minionId, PropertyBagWithResourceUri resource, bool validateOnly, JobOptions options)
        {
            return RunAsync(systemsManager, minionId, options, r => new CreateResourceFunctionResult(r), CreateResourceFunctionName, PropertyBagJson.ToJson(resource.Bag), resource.ResourceUri, validateOnly);
        }

        public static Task<DeleteResourceFunctionResult> DeleteResourceAsync(ISystemsManager systemsManager, string minionId, string resourceUri, DeleteMode mode, JobOptions options)
        {
            return RunAsync(systemsManager, minionId, options, r => new DeleteResourceFunctionResult(r), DeleteResourceFunctionName, resourceUri, mode.ToString());
        }

        public static Task<ResetResourceFunctionResult> ResetResourceAsync(ISystemsManager systemsManager, string minionId, string resourceUri, ResetMode mode, JobOptions options)
        {
            return RunAsync(systemsManager, minionId, options, r => new ResetResourceFunctionResult(r), ResetResourceFunctionName, resourceUri, mode.ToString());
        }

        public static Task<SelfTestResourceFunctionResult> SelfTestResourceAsync(ISystemsManager systemsManager, string minionId, string resourceUri, SelfTestMode mode, JobOptions options)
        {
            return RunAsync(systemsManager, minionId, options, r => new SelfTestResourceFunctionResult(r), SelfTestResourceFunctionName, resourceUri, mode.ToString());
        }

        public static Task<SelfCalibrateResourceFunctionResult> SelfCalibrateResourceAsync(ISystemsManager systemsManager, string minionId, string resourceUri, JobOptions options)
        {
            return RunAsync(systemsManager, minionId, options, r => new SelfCalibrateResourceFunctionResult(r), SelfCalibrateResourceFunctionName, resourceUri);
        }

        public static Task<FunctionResult> RestartSystemAsync(ISystemsManager systemsManager, string minionId, JobOptions options)
        {
            return RunAsync(systemsManager, minionId, options, r => r, RestartSystemFunctionName);
        }

        private static async Task<T> RunAsync<T>(ISystemsManager systemsManager, string minionId, JobOptions options, Func<FunctionResult, T> makeResult, string functionName, params object[] arguments)
        {
            var function = await systemsManager.ExecuteJobAsync(minionId, new StandInFunctionRequest(functionName, arguments), options).ConfigureAwait(false);
            if (function == null)
            {
                throw new SystemsManagementException(ErrorCode.Timeout);
            }
            return makeResult(function.Result);
        }
    }
}
