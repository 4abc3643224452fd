// Stand-in for the host's IStringResourceProvider: a string dictionary that message descriptors name
// (exported with "ResourceDictionary" metadata).
using System.Resources;

namespace NationalInstruments.CommonModel
{
    public interface IStringResourceProvider
    {
        /// <summary>Gets the message texts, by message key.</summary>
        ResourceManager Descriptions { get; }
    }
}
