using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Foundation;
using NationalInstruments.Restricted.Remote.Resources;
using NationalInstruments.DynamicProperties;
using NationalInstruments.SourceModel.Persistence;
using NationalInstruments.SystemDiagram.SourceModel;

namespace NationalInstruments.Restricted.Remote.SystemManagement
{
    /// <summary>
    /// A namespace schema for remote system management.
    /// </summary>
    [Preserve(AllMembers = true)]
    [ParsableNamespaceSchema(ParsableNamespaceName, CurrentVersion)]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public sealed class RemoteSystemManagementNamespaceSchema : NamespaceSchema
    {
        /// <summary>
        /// The XML namespace for the remote system management schema.
        /// </summary>
        public static readonly System.Xml.Linq.XNamespace XmlNamespace = System.Xml.Linq.XNamespace.Get(ParsableNamespaceName);

        /// <summary>
        /// The namespace name for the remote system management schema.
        /// </summary>
        public const string ParsableNamespaceName = "http://schemas.example/Remote/SystemManagement";
        /// <summary>
        /// Both Version and OldestCompatibleVersion come from this value, so changing it makes
        /// files written under the older version incompatible unless Mutations supplies upgrades.
        /// </summary>
        private const string CurrentVersion = "1.0.0f0";

        /// <summary>
        /// Initializes an instance of the <see cref="RemoteSystemManagementNamespaceSchema"/> class.
        /// </summary>
        public RemoteSystemManagementNamespaceSchema()
            : base(typeof(RemoteSystemManagementNamespaceSchema).Assembly)
        {
            Version = VersionExtensions.Parse(CurrentVersion);
            // Setting the oldest compatible version equal to the current version accepts only
            // files saved at exactly this schema version.
            OldestCompatibleVersion = VersionExtensions.Parse(CurrentVersion);
        }

        /// <inheritdoc/>
        public override string FeatureSetName
        {
            get { return LocalizedStrings.RemoteSystemManagement_FeatureSetName; }
        }

        /// <inheritdoc/>
        public override string NamespaceName
        {
            get { return ParsableNamespaceName; }
        }

        /// <inheritdoc/>
        public override IEnumerable<IXmlMutation> Mutations
        {
            get
            {
                // With no mutations there is no upgrade path, which stays consistent only while
                // OldestCompatibleVersion equals Version.
                return Enumerable.Empty<IXmlMutation>();
            }
        }
    }
}
