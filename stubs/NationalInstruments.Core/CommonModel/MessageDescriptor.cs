// Stand-in for the host's MessageDescriptor: names a message by its string dictionary and key; equal
// when both match.
using System;

namespace NationalInstruments.CommonModel
{
    public sealed class MessageDescriptor : IEquatable<MessageDescriptor>
    {
        public MessageDescriptor(string resourceDictionaryName, string messageKey)
        {
            ResourceDictionaryName = resourceDictionaryName;
            MessageKey = messageKey;
        }

        public string ResourceDictionaryName { get; }

        public string MessageKey { get; }

        public static bool operator ==(MessageDescriptor left, MessageDescriptor right) => Equals(left, right);

        public static bool operator !=(MessageDescriptor left, MessageDescriptor right) => !Equals(left, right);

        public bool Equals(MessageDescriptor other)
        {
            return other is not null && other.ResourceDictionaryName == ResourceDictionaryName && other.MessageKey == MessageKey;
        }

        public override bool Equals(object obj) => Equals(obj as MessageDescriptor);

        public override int GetHashCode() => HashCode.Combine(ResourceDictionaryName, MessageKey);

        public override string ToString() => ResourceDictionaryName + "." + MessageKey;
    }
}
