/*
 * Exposes, through a MEF export, a string resource provider whose descriptions come from the
 * generated RemoteSystemCompilerErrors resources, and defines two warning descriptors keyed into
 * that dictionary. The export metadata and the constant carry the same dictionary name.
 */
using System;
using System.Resources;
using System.ComponentModel.Composition;

using NationalInstruments.CommonModel;
using NationalInstruments.Restricted.Remote;
using ResDictName = NationalInstruments.Restricted.Remote.Resources.RemoteSystemCompilerErrors;

namespace NationalInstruments.Remote.SystemManagement.Skyline
{
    [Export(typeof(IStringResourceProvider))]
    [ExportMetadata("ResourceDictionary", "RemoteSystemCompilerErrors")]
    internal class RemoteSystemErrorProvider : IStringResourceProvider
    {
        private const string ResourceDictionaryName = "RemoteSystemCompilerErrors";

        public static readonly MessageDescriptor TargetHasBlankPasswordWarning = CreateMessageDescriptor(nameof(TargetHasBlankPasswordWarning));

        public static readonly MessageDescriptor SafeModeWarning = CreateMessageDescriptor(nameof(SafeModeWarning));

        /// <summary>
        /// Each descriptor's key comes from nameof on its field, so renaming a field changes the
        /// resource key it looks up.
        /// </summary>
        private static MessageDescriptor CreateMessageDescriptor(string messageKey)
        {
            return new MessageDescriptor(ResourceDictionaryName, messageKey);
        }

        public ResourceManager Descriptions
        {
            get { return ResDictName.ResourceManager; }
        }

        /// <summary>
        /// Returns null, so this provider supplies no attribute titles.
        /// </summary>
        public ResourceManager AttributeTitles
        {
            get { return null; }
        }

        public Func<string, object, string> AttributeValuesTranslator
        {
            get { return null; }
        }
    }
}
