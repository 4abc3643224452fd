// Stand-in for the host's NamespaceSchema: the versioning of one XML namespace of saved files.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace NationalInstruments.DynamicProperties
{
    public abstract class NamespaceSchema
    {
        protected NamespaceSchema(Assembly assembly)
        {
        }

        /// <summary>Gets or sets the current version.</summary>
        public Version Version { get; protected set; }

        /// <summary>Gets or sets the oldest version that can still be read.</summary>
        public Version OldestCompatibleVersion { get; protected set; }

        public abstract string FeatureSetName { get; }

        public abstract string NamespaceName { get; }

        public abstract IEnumerable<IXmlMutation> Mutations { get; }
    }
}
