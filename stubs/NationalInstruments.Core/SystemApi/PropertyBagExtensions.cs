// Stand-in for the host's property bag helpers used by discovery and resource change services.
using System;
using NationalInstruments.SourceModel;

namespace NationalInstruments.SystemApi
{
    public static class PropertyBagExtensions
    {
        /// <summary>
        /// Writes the descriptor's new value of the symbol, converted, into the attribute; does
        /// nothing when the descriptor does not change the symbol. The stand-in writes a request
        /// and a deployment alike.
        /// </summary>
        public static void UpdateBagFromChangeDescriptor<T>(this PropertyBag bag, AttributeTag tag, DynamicPropertySymbol<T> symbol,
            ResourceChangeDescriptor changeDescriptor, Func<T, object> convert, bool isDeployment = false)
        {
            if (changeDescriptor.TryGetNewValue(symbol, out var value))
            {
                bag.SetProperty(tag, convert(value));
            }
        }

        /// <summary>Gets the name of the item for the resource: its alias, else its first address.</summary>
        public static string GetDiscoveryAddressItemUniqueName(this IReadOnlyPropertyBag bag)
        {
            var alias = (string)bag.GetPropertyOrDefault(AttributeTag.DriverUserAlias0, string.Empty);
            return alias.Length > 0 ? alias : (string)bag.GetPropertyOrDefault(NetworkAttribute.TcpIPv4Address0, string.Empty);
        }
    }
}
