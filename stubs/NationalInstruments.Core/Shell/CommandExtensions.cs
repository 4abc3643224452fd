// Stand-in for the host's command extensions: a command shown with a small image.
using NationalInstruments.Core;

namespace NationalInstruments.Shell
{
    public static class CommandExtensions
    {
        /// <summary>Gets the command to show with the image (an ImageSource in the host); the stand-in panes show no images, so this is the command.</summary>
        public static ICommandEx SetSmallImageSource(this ICommandEx command, object image) => command;
    }
}
