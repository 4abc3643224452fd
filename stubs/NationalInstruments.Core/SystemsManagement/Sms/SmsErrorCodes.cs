// Stand-in for the host's SmsErrorCodes: status codes of the System API module of the service.
namespace NationalInstruments.SystemsManagement.Sms
{
    public static class SmsErrorCodes
    {
        /// <summary>The service returned data that could not be used.</summary>
        public const ErrorCode InvalidData = (ErrorCode)(-20);
    }
}
