// Stand-in for the host's SystemApiCreationDeploymentResult: a creation's status and the created resource.
using NationalInstruments.SystemManagement;

namespace NationalInstruments.SystemApi.SystemManagement
{
    public class SystemApiCreationDeploymentResult : DeploymentResult
    {
        public SystemApiCreationDeploymentResult(int statusCode, string message)
            : this(statusCode, message, null)
        {
        }

        public SystemApiCreationDeploymentResult(int statusCode, string message, SystemApiResource createdResource)
            : base(statusCode, message)
        {
            CreatedResource = createdResource;
        }

        public SystemApiResource CreatedResource { get; }
    }
}
