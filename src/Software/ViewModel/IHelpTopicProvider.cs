namespace NationalInstruments.Remote.SystemManagement.Software.ViewModel
{
    /// <summary>
    /// Abstracts a component that provides help topics.
    /// </summary>
    internal interface IHelpTopicProvider
    {
        /// <summary>
        /// Navigates a help host to view the given topic.
        /// </summary>
        /// <param name="topic"> The help topic to view. </param>
        void DisplayHelpTopic(string topic);
    }
}
