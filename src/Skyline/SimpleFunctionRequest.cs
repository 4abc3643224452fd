using Newtonsoft.Json;
using NationalInstruments.SystemsManagement;
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace NationalInstruments.Remote.SystemManagement.Skyline
{
    internal sealed class SimpleFunctionRequest : IFunctionRequest
    {
        public SimpleFunctionRequest(string functionName, params object[] argumentValues)
        {
            Name = functionName;
            Arguments = new SimpleArgs(argumentValues);
        }

        public string Name { get; }

        public IFunctionArgs Arguments { get; }

        private class SimpleArgs : IFunctionArgs
        {
            public SimpleArgs(object[] argumentValues)
            {
                // For arguments (5, "abc", true) this yields [5,"abc","True"], because a bool
                // falls through to the quoted invariant string form; an empty argument array
                // yields [].
                SerializedArgs = "[" + string.Join(",", argumentValues.Select(FormatValue)) + "]";
            }

            public string SerializedArgs { get; }

            private string FormatValue(object value)
            {
                if (value is int)
                {
                    return ((int)value).ToString(CultureInfo.InvariantCulture);
                }

                var stringValue = value as string;
                if (stringValue != null)
                {
                    using (var stringWriter = new StringWriter())
                    using (var jsonWriter = new JsonTextWriter(stringWriter))
                    {
                        jsonWriter.StringEscapeHandling = StringEscapeHandling.EscapeNonAscii;
                        jsonWriter.WriteValue(stringValue);
                        return stringWriter.ToString();
                    }
                }

                return FormattableString.Invariant($"\"{value}\"");
            }
        }
    }
}
