// Stand-in for the host's BindsToModelDefinitionType: the kinds of document a factory serves.
using System;

namespace NationalInstruments.SourceModel.Envoys
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class BindsToModelDefinitionTypeAttribute : Attribute
    {
        public BindsToModelDefinitionTypeAttribute(string definitionType)
        {
            DefinitionType = definitionType;
        }

        /// <summary>Gets the name of the definition type.</summary>
        public string DefinitionType { get; }
    }
}
