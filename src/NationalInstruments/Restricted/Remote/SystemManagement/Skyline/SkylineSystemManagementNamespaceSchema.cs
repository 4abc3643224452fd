using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using NationalInstruments.Core;
using NationalInstruments.DynamicProperties;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Persistence;
using System.Xml.Linq;

namespace NationalInstruments.Restricted.Remote.SystemManagement.Skyline
{
    /// <summary>
    /// The namespace schema for the Skyline system management namespace.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
    [Foundation.Preserve(AllMembers = true)]
    [ParsableNamespaceSchema(ParsableNamespaceName, CurrentVersion)]
    public sealed class SkylineSystemManagementNamespaceSchema : NamespaceSchema
    {
        /// <summary>
        /// The XML namespace.
        /// </summary>
        public static readonly XNamespace XmlNamespace = XNamespace.Get(ParsableNamespaceName);

        /// <summary>
        /// The current version of the parsable. Don't change without prior agreement.
        /// </summary>
        private const string CurrentVersion = "1.0.0f0";

        /// <summary>
        /// Version and oldest compatible version are both the current version, so a file written
        /// under any other schema version is not accepted as compatible. There are also no
        /// mutations to upgrade it.
        /// </summary>
        public SkylineSystemManagementNamespaceSchema()
            : base(Assembly.GetExecutingAssembly())
        {
            // CurrentVersion is a string and is parsed into a version by an extension method.
            Version = CurrentVersion.Parse();
            OldestCompatibleVersion = CurrentVersion.Parse();
        }

        /// <summary>
        /// This is a display name shown to users. Changing it does not affect the namespace URI
        /// used in saved files.
        /// </summary>
        public override string FeatureSetName => "Skyline system managment";

        /// <summary>
        /// The namespace.
        /// </summary>
        public const string ParsableNamespaceName = "http://www.vendor.example/Skyline/SystemManagement";

        /// <inheritdoc/>
        public override string NamespaceName => ParsableNamespaceName;

        /// <inheritdoc/>
        public override IEnumerable<IXmlMutation> Mutations => Enumerable.Empty<IXmlMutation>();
    }
}
