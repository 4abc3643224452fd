namespace NationalInstruments.Remote.SystemManagement.Software.Model
{
    /// <summary>
    /// Provides details about how a remote system is behaving.
    /// </summary>
    internal interface ISystemOperationUpdate
    {
        /// <summary>
        /// Visits the observer of this event with an appropriate function to use for details of this event.
        /// </summary>
        /// <param name="visitor"> The visitor object to dispatch the particular event to. </param>
        void Visit(SystemOperationUpdateVisitor visitor);
    }
}
