// Stand-in for the host's usage-data logging: user actions and their metadata (the stand-in sends no usage data).
using System.Collections.Generic;
using NationalInstruments.Core;

namespace NationalInstruments.UsageDataLogging
{
    public sealed class UserActionMetadata
    {
        private readonly Dictionary<string, object> _customMetadata = new Dictionary<string, object>();

        public void AddCustomMetadata(string name, string value) => _customMetadata[name] = value;

        public void AddCustomMetadata(string name, bool value) => _customMetadata[name] = value;
    }

    public static class UserActionMetadataHelper
    {
        public static UserActionMetadata Create(string actionName, CommandSourceType source, string origin) => new UserActionMetadata();
    }

    public static class UserActionUsageEvent
    {
        public static void LogUserAction(UserActionMetadata metadata)
        {
        }
    }
}
