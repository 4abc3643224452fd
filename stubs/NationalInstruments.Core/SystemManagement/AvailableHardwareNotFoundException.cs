// Stand-in for the host's AvailableHardwareNotFoundException: no hardware answered at the address.

namespace NationalInstruments.SystemManagement
{
    public class AvailableHardwareNotFoundException : RegistrationException
    {
        public AvailableHardwareNotFoundException()
            : base("No hardware answered at the address.")
        {
        }
    }
}
