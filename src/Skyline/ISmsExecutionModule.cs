using System.Collections.Generic;
using System.Threading.Tasks;
using NationalInstruments.SystemApi;
using NationalInstruments.SystemManagement;
using NationalInstruments.SystemsManagement;

namespace NationalInstruments.Remote.SystemManagement.Skyline
{
    internal interface ISmsExecutionModule : IExecutionModule
    {
        /// <summary>
        /// Asynchronously save system api resources on a minion.
        /// </summary>
        /// <param name="minionId">The minion id.</param>
        /// <param name="resources">The resource Uri and saved properties to be commited.</param>
        /// <param name="options">The settings for the function.</param>
        /// <returns>A DeploymentResult indicating the result of the operation.</returns>
        Task<DeploymentResult> SaveSystemApiResourcesAsync(string minionId, IEnumerable<PropertyBagWithResourceUri> resources, JobOptions options);

        /// <summary>
        /// Creates any resource asynchronously. 
        /// This API has the same behavior as the CreateResource method found in all drivers,
        /// except that this API allows you to create resources on remote systems.
        /// </summary>
        /// <param name="minionId">Minion id.</param>
        /// <param name="creationTemplate">
        /// A resource creation template used to create the resource.
        /// Required key/value pairs {ResourceName:{value}, DriverName:{value}, DriverType:{value} (SystemApi, IVI)}
        /// Another required key/value pair IviInitialize:{value} (true or false) is required if the driver type is IVI
        /// </param>
        /// <param name="expertUri">
        /// The expert URI to the resource. If this is null, then by convention, the created resource will expert itself attached to the root.
        /// For example, if expertUri==null and the resource name was "my",then the resource will attach itself to the root with the URI my.
        /// </param>
        /// <param name="validateOnly">
        /// This is a test mode that will not actually do anything, but will simulate if the operation was able to complete.
        /// </param>
        /// <param name="options">The settings for the function.</param>
        /// <returns>A CreateResourceFunctionResult indicating the created resource's expert URI that can be shared between clients.</returns>
        Task<NationalInstruments.SystemsManagement.Sms.CreateResourceFunctionResult> CreateResourceAsync(string minionId, PropertyBag creationTemplate, string expertUri, bool validateOnly, JobOptions options);

        /// <summary>
        /// Deletes any resource asynchronously.
        /// </summary>
        /// <param name="minionId">Minion id.</param>
        /// <param name="resourceToDelete">The expert URI to the resource to be deleted.</param>
        /// <param name="mode">The delete mode.</param>
        /// <param name="options">The settings for the function.</param>
        /// <returns>A DeleteResourceFunctionResult indicating the result of the operation.</returns>
        Task<NationalInstruments.SystemsManagement.Sms.DeleteResourceFunctionResult> DeleteResourceAsync(string minionId, string resourceToDelete, DeleteMode mode, JobOptions options);

        /// <summary>
        /// Runs the SelfTest method on a resource asynchronously.
        /// </summary>
        /// <param name="minionId">Minion id.</param>
        /// <param name="resourceToSelfTest">The expert URI to the resource that you wish to self test.</param>
        /// <param name="mode">The mode that the self test will run in.</param>
        /// <param name="options">The settings for the function.</param>
        /// <returns>A SelfTestResourceFunctionResult indicating the result of the operation.</returns>
        Task<NationalInstruments.SystemsManagement.Sms.SelfTestResourceFunctionResult> SelfTestResourceAsync(string minionId, string resourceToSelfTest, SelfTestMode mode, JobOptions options);

        /// <summary>
        /// Runs the SelfCalibrate method on a resource asynchronously.
        /// </summary>
        /// <param name="minionId">Minion id.</param>
        /// <param name="resourceToSelfCalibrate">The expert URI to the resource that you wish to self calibrate.</param>
        /// <param name="options">The settings for the function.</param>
        /// <returns>A SelfCalibrateResourceFunctionResult indicating the result of the operation.</returns>
        Task<NationalInstruments.SystemsManagement.Sms.SelfCalibrateResourceFunctionResult> SelfCalibrateResourceAsync(string minionId, string resourceToSelfCalibrate, JobOptions options);

        /// <summary>
        /// Runs the reset method on a resource asynchronously.
        /// </summary>
        /// <param name="minionId">Minion id.</param>
        /// <param name="resourceToReset">The expert URI to the resource that you wish to reset.</param>
        /// <param name="mode">The mode that the reset will run in.</param>
        /// <param name="options">The settings for the function.</param>
        /// <returns>A ResetResourceFunctionResult indicating the result of the operation.</returns>
        Task<NationalInstruments.SystemsManagement.Sms.ResetResourceFunctionResult> ResetResourceAsync(string minionId, string resourceToReset, ResetMode mode, JobOptions options);

        /// <summary>
        /// Populates and refreshes the minion registry.
        /// </summary>
        /// <param name="minionId">Minion id.</param>
        /// <param name="resourceTags">The resource tags.</param>
        /// <param name="options">The settings for the function.</param>
        /// <returns>A PopulateOrRefreshFunctionResult indicating the result of the operation.</returns>
        Task<NationalInstruments.SystemsManagement.Sms.PopulateOrRefreshFunctionResult> PopulateOrRefreshAsync(
            string minionId,
            NationalInstruments.SystemsManagement.Sms.ResourceTags resourceTags,
            JobOptions options);

        /// <summary>
        /// Restarts the minon.
        /// </summary>
        /// <param name="minionId">Minion id.</param>
        /// <param name="options">The settings for the function.</param>
        /// <returns>A FunctionResult indicating the result of the operation.</returns>
        Task<FunctionResult> RestartSystemAsync(string minionId, JobOptions options);

        /// <summary>
        /// Refresh all grains for the minion.
        /// </summary>
        /// <param name="minionId">Minion id.</param>
        /// <param name="options">The settings for the function.</param>
        /// <returns>A FunctionResult indicating the result of the operation.</returns>
        Task<FunctionResult> RefreshGrainsAsync(string minionId, JobOptions options);
    }
}
