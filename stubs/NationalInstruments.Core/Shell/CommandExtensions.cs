// Stand-in for the host's command extensions: a command shown with a small image.
using System.Windows.Media;
using NationalInstruments.Core;

namespace NationalInstruments.Shell
{
    public static class CommandExtensions
    {
        /// <summary>Gets the command to show with the image; the stand-in panes show no images, so this is the command.</summary>
        public static ICommandEx SetSmallImageSource(this ICommandEx command, ImageSource image) => command;
    }
}
