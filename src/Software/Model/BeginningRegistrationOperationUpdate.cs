/*
 * Stateless update that marks the start of registration by calling the visitor's
 * WhenBeginningRegistration method.
 */
namespace NationalInstruments.Remote.SystemManagement.Software.Model
{
    internal sealed class BeginningRegistrationOperationUpdate : ISystemOperationUpdate
    {
        /// <summary>
        /// This is the only instance, since the constructor is private; it holds no state.
        /// </summary>
        public static readonly BeginningRegistrationOperationUpdate Instance = new BeginningRegistrationOperationUpdate();

        private BeginningRegistrationOperationUpdate()
        {
        }

        public void Visit(SystemOperationUpdateVisitor visitor)
        {
            visitor.WhenBeginningRegistration();
        }
    }
}
