using NationalInstruments.Core.IO;
using System;

namespace NationalInstruments.Remote.SystemManagement.Software.View
{
    /// <summary>
    /// This class holds the image resources used in the dialog.
    /// </summary>
    internal static class DialogImages
    {
        /// <summary>
        /// The path is relative to the assembly that holds DialogImages.
        /// </summary>
        private const string ResourcePathPrefix = "SystemManagement/Software/View/Images";

        private static Uri MakeResourceUri(string imageName) => ResourceHelpers.MakeResourceUri(typeof(DialogImages), LongPath.Combine(ResourcePathPrefix, imageName));

        /// <summary>
        /// Built once when the class is first used; the image file must be embedded at this path.
        /// </summary>
        public static readonly Uri SuccessImage = MakeResourceUri("Success_16x16.xml");
    }
}
