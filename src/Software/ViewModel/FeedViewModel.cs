namespace NationalInstruments.Remote.SystemManagement.Software.ViewModel
{
    internal class FeedViewModel
    {
    }
}
