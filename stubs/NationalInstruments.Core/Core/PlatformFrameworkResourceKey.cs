// Stand-in for the host's PlatformFrameworkResourceKey: the type whose assembly holds the host's shared images.
namespace NationalInstruments.Core
{
    public sealed class PlatformFrameworkResourceKey
    {
    }
}
