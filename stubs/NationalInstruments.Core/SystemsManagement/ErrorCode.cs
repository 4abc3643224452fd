// Stand-in for the host's systems-management ErrorCode: status codes of the service (negative = error).
namespace NationalInstruments.SystemsManagement
{
    public enum ErrorCode
    {
        Success = 0,
        Fail = -1,
        Timeout = -2,
        FunctionNotFound = -3,
        InvalidCredentials = -4,
        CouldNotJoinSalt = -5,
        SystemNotFound = -6,
        SmsInvalidParameter = -7,
        SmsMinionIdNotFound = -8,
        SmsExecutionUnknownError = -9,
    }
}
