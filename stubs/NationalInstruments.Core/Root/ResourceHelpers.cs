// Stand-in for the host's ResourceHelpers: resources of an assembly, found by a type in it.
using System;

namespace NationalInstruments
{
    public static class ResourceHelpers
    {
        /// <summary>Gets the pack URI of a resource of the type's assembly.</summary>
        public static Uri MakeResourceUri(Type type, string path) =>
            new Uri($"pack://application:,,,/{type.Assembly.GetName().Name};component/{path}", UriKind.Absolute);

        /// <summary>Loads an image resource (an ImageSource in the host); the stand-in assemblies hold no images, so this is null.</summary>
        public static object LoadImage(Type type, string path) => null;
    }
}
