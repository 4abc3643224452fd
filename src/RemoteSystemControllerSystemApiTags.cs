/*
 * Maps each remote controller setting to a boolean System API attribute tag. The resource change
 * service pairs each tag with the same-named symbol, in one or both directions.
 */
using NationalInstruments.SystemApi;

namespace NationalInstruments.Remote.SystemManagement
{
    internal static class RemoteSystemControllerSystemApiTags
    {
        /// <summary>
        /// Used only when reading from the bag, never when applying a change.
        /// </summary>
        public static readonly AttributeTag IsSshEnabledTag = new AttributeTag(0x14000000, PropertyType.Bool);
        public static readonly AttributeTag UserDirectedSafeModeSwitch = new AttributeTag(0x0D15E000, PropertyType.Bool);
        public static readonly AttributeTag ConsoleOutSwitch = new AttributeTag(0x0D15F000, PropertyType.Bool);
        public static readonly AttributeTag DisableRTStartupApp = new AttributeTag(0x14002000, PropertyType.Bool);
        public static readonly AttributeTag DisableFpgaStartupApp = new AttributeTag(0x05105000, PropertyType.Bool);
        public static readonly AttributeTag LabVIEWProjectAccess = new AttributeTag(0x13000000, PropertyType.Bool);
        public static readonly AttributeTag EnableEmbeddedUI = new AttributeTag(0x14004000, PropertyType.Bool);
    }
}
