using Xunit;

namespace NationalInstruments.Remote.SystemManagement.Tests
{
    /// <summary>
    /// Tests that change the shared stand-in state (StandInNetwork.Current, feature toggles) run one
    /// at a time.
    /// </summary>
    [CollectionDefinition("StandIn")]
    public class StandInCollection
    {
    }
}
