/*
 * Runs system-management jobs on a minion through a systems manager, layering date/time, time
 * zone, hostname and comment handling over the standard populate and save functions.
 * InitializeIfNeededAsync stores the manager that the job and pass-through methods use, so it has
 * to complete before them. On the system resource, populate swaps date/time tags for three query
 * functions run in the same job, then parses their answers into the populate result's bag. Save
 * turns selected changed system tags into dedicated functions, clears their changed flags so the
 * generic save skips them, and adds matching refresh flags to the job options.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using NationalInstruments.SystemsManagement;
using NationalInstruments.SystemsManagement.Sms;
using NationalInstruments.SystemApi;
using NationalInstruments.Restricted.Remote.Resources;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.Remote.SystemManagement.Skyline
{
    [Export(typeof(ISmsExecutionModule))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class SmsExecutionModule : ISmsExecutionModule, IExecutionModule
    {
        /// <summary>
        /// Function names sent in job requests; the three getters are also matched against returned
        /// function names when the populate results are parsed.
        /// </summary>
        public const string SetHostnameFunctionName = "system.set_computer_name";
        public const string SetCommentFunctionName = "system.set_computer_desc";
        public const string GetDateTimeFunctionName = "system.get_system_date_time";
        public const string SetDateTimeFunctionName = "system.set_system_date_time";
        public const string GetTimeOffsetFunctionName = "timezone.get_offset";
        public const string GetTimeZoneFunctionName = "timezone.get_zone";
        public const string SetTimeZoneFunctionName = "timezone.set_zone";

        private readonly SystemsManagerProvider _systemsManagerProvider;
        /// <summary>
        /// Assigned only by InitializeIfNeededAsync and null until then.
        /// </summary>
        private ISystemsManager _systemsManager;

        [ImportingConstructor]
        public SmsExecutionModule(SystemsManagerProvider systemsManagerProvider)
        {
            _systemsManagerProvider = systemsManagerProvider;
        }

        public async Task InitializeIfNeededAsync()
        {
            // Each call asks the provider again and replaces the stored manager.
            _systemsManager = await _systemsManagerProvider.InitializeLocalServerInstanceAsync();
        }

        public async Task<PopulateOrRefreshFunctionResult> PopulateOrRefreshAsync(string minionId, ResourceTags resourceTags, JobOptions options)
        {
            IReadOnlyList<IFunctionRequest> requests = GenerateFunctionRequestsForPopulate(resourceTags);

            // There are no functions to run, so return an invalid response (i.e. analogous to running 0 functions successfully).
            if (!requests.Any())
            {
                return new PopulateOrRefreshFunctionResult(ErrorCode.FunctionNotFound, true, 0, Enumerable.Empty<PropertyBagWithResourceUri>());
            }

            // Date/time queries and the populate request run in one job; a null job result comes
            // back as a timeout exception from ExecuteJobAsync.
            IEnumerable<Function> functions = await ExecuteJobAsync(minionId, requests, options);
            return CombinePopulateAndDateTimeFunctionResults(functions, resourceTags.ResourceUri);
        }

        // a function request for date/time is added with time zone as this is the time zone we receive the time in
        private IReadOnlyList<IFunctionRequest> GenerateFunctionRequestsForPopulate(ResourceTags resourceTags)
        {
            // Capacity covers the three date/time queries plus one populate request.
            var requests = new List<IFunctionRequest>(4);

            // Date/time tags get special handling only on the system bag resource; on any other
            // resource they stay in the populate request unchanged.
            bool hasDateTimeTags = resourceTags.ResourceUri == MinionManagerConstants.SystemBagResourceUri && resourceTags.TagsToPopulate.Any(IsDateTimeTag);
            ResourceTags modifiedResourceTags = null;
            if (hasDateTimeTags)
            {
                // The "+0000" argument goes with the " Z" suffix appended during parsing, so the
                // returned date/time string is read as UTC.
                requests.Add(new SimpleFunctionRequest(GetDateTimeFunctionName, "+0000"));
                requests.Add(new SimpleFunctionRequest(GetTimeOffsetFunctionName));
                requests.Add(new SimpleFunctionRequest(GetTimeZoneFunctionName));

                IEnumerable<AttributeTag> nonDateTimeTags = resourceTags.TagsToPopulate.Where(t => !IsDateTimeTag(t));
                // When every requested tag is a date/time tag, modifiedResourceTags stays null and
                // no populate request is added. Example: tags {CurrentTime, X} on the system
                // resource give three date/time requests plus a populate request for {X} alone,
                // while tags {CurrentTime} give only the three.
                if (nonDateTimeTags.Any())
                {
                    // create a ResourceTags that excludes date/time tags
                    modifiedResourceTags = new ResourceTags(resourceTags.ResourceUri, nonDateTimeTags);
                }
            }
            else
            {
                // there are no date/time tags to worry about, so we can use tags as is.
                modifiedResourceTags = resourceTags;
            }

            // Covers both the null case above and a caller that passed no tags at all; in the
            // latter case the list stays empty and the caller returns FunctionNotFound.
            if (modifiedResourceTags != null && modifiedResourceTags.TagsToPopulate.Any())
            {
                var populateOrRefreshFunctionRequest = new PopulateOrRefreshFunctionRequest(modifiedResourceTags.ToEnumerable());
                requests.Add(populateOrRefreshFunctionRequest);
            }

            return requests;
        }

        private bool IsDateTimeTag(AttributeTag tag)
        {
            // These three tags are filled from the date/time functions rather than by populate,
            // and the same three are written back in CombinePopulateAndDateTimeFunctionResults.
            return tag == SystemAttribute.CurrentTime || tag == SystemAttribute.CurrentTimeOffset || tag == SystemAttribute.TimeZoneOlson;
        }

        private PopulateOrRefreshFunctionResult CombinePopulateAndDateTimeFunctionResults(IEnumerable<Function> functions, string resourceUri)
        {
            // find the populate function result (if present) to merge in with the date and time function results
            Function populateFunction = functions.FirstOrDefault(x => x.Name == PopulateOrRefreshFunctionRequest.FunctionName);
            // A populate function that is absent or has null return data leaves populateResult
            // null.
            PopulateOrRefreshFunctionResult populateResult = populateFunction?.Result.SerializedReturnData != null
                ? PopulateOrRefreshFunctionResult.GetSpecificResult(populateFunction.Result)
                : null;

            DateTime dateTimeUtc;
            int utcOffsetSeconds;
            string olsonTimeZone;

            // All three date/time functions must succeed and parse; otherwise the bag is left as
            // populate returned it.
            if (TryGetDateTimeAndZoneFromFunctions(functions, out dateTimeUtc, out utcOffsetSeconds, out olsonTimeZone))
            {
                // munge relevant data into either the result we got from legacy SMS or a completely new result that only contains results for date/time functions
                PropertyBag bag = populateResult?.Resources.FirstOrDefault()?.Bag;
                // With no populate result, no resource in it, or a null first bag, a fresh Success
                // result is built that holds only the date/time values for resourceUri.
                if (bag == null)
                {
                    bag = new PropertyBag();
                    IEnumerable<PropertyBagWithResourceUri> resources = new PropertyBagWithResourceUri(bag, resourceUri).ToEnumerable();
                    populateResult = new PopulateOrRefreshFunctionResult(ErrorCode.Success, true, 0, resources);
                }

                // These assignments overwrite anything already stored under the same tags in that
                // bag.
                bag[SystemAttribute.CurrentTime] = dateTimeUtc;
                bag[SystemAttribute.CurrentTimeOffset] = utcOffsetSeconds;
                bag[SystemAttribute.TimeZoneOlson] = olsonTimeZone;
            }

            // Null is reached only when neither populate data nor a complete set of date/time
            // values came back.
            return populateResult ?? new PopulateOrRefreshFunctionResult(SmsErrorCodes.InvalidData, false, null, Enumerable.Empty<PropertyBagWithResourceUri>());
        }

        private bool TryGetDateTimeAndZoneFromFunctions(IEnumerable<Function> functions, out DateTime dateTimeUtc, out int utcOffsetSeconds, out string olsonTimeZone)
        {
            string dateTimeString = null;
            string timeOffsetString = null;
            utcOffsetSeconds = 0;
            dateTimeUtc = default(DateTime);
            olsonTimeZone = null;

            // Failed functions are skipped, so their strings stay null and the method returns
            // false; if a name repeats, the last successful result wins.
            foreach (var function in functions.Where(f => f.Result.Success))
            {
                switch (function.Name)
                {
                    case GetDateTimeFunctionName:
                        dateTimeString = GetResultString(function);
                        break;
                    case GetTimeOffsetFunctionName:
                        timeOffsetString = GetResultString(function);
                        break;
                    case GetTimeZoneFunctionName:
                        olsonTimeZone = GetResultString(function);
                        break;
                }
            }

            try
            {
                if (!string.IsNullOrEmpty(dateTimeString) && !string.IsNullOrEmpty(timeOffsetString) && !string.IsNullOrEmpty(olsonTimeZone))
                {
                    // convert "+0000" string into an integer number of seconds.
                    TimeSpan timeOffset = ParseTimeOffset(timeOffsetString);
                    // Example: offset "-1130" parses to -11:30, which is -41400 seconds.
                    utcOffsetSeconds = (int)timeOffset.TotalSeconds;
                    // Appending " Z" marks the string as UTC, and AdjustToUniversal keeps the
                    // parsed value in UTC instead of converting it to local time.
                    dateTimeUtc = DateTime.Parse($"{dateTimeString} Z", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
                    return true;
                }

                return false;
            }
            catch (FormatException)
            {
                // An unparsable offset and an unparsable date string both end here as false
                // instead of propagating.
                return false;
            }
        }

        private string GetResultString(Function function)
        {
            string stringValue = function.Result.SerializedReturnData;
            // Only values that both start and end with a quote are unwrapped: the JSON text
            // "Europe/Paris" with its quotes becomes Europe/Paris, while a bare number string is
            // returned unchanged.
            if (stringValue[0] == '"' && stringValue[stringValue.Length - 1] == '"')
            {
                // strings from SMS will be returned in quotes. trim them off.
                return stringValue.Substring(1, stringValue.Length - 2);
            }

            return stringValue;
        }

        private static TimeSpan ParseTimeOffset(string offsetString)
        {
            // int.Parse accepts the leading sign, so "+0530" is 530 and "-0700" is -700; division
            // and remainder keep the sign on both parts, giving 5 h 30 min and -7 h 0 min.
            var offset = int.Parse(offsetString, CultureInfo.InvariantCulture);
            int hours = offset / 100;
            int minutes = offset % 100;

            // The length check rejects forms such as "+530" that parse but lack the sign-plus-hhmm
            // shape; a non-numeric string has already thrown FormatException in int.Parse.
            if (offsetString.Length != 5 || Math.Abs(hours) >= 24 || Math.Abs(minutes) >= 60)
            {
                throw new FormatException("Unexpected UTC time offset string: \"" + offsetString + "\". The expected format is (+/-)hhmm, e.g., '+0000', '-0700', '-1130'");
            }

            return new TimeSpan(hours, minutes, 0);
        }

        public async Task<DeploymentResult> SaveSystemApiResourcesAsync(string minionId, IEnumerable<PropertyBagWithResourceUri> resources, JobOptions options)
        {
            RefreshableMinionProperties minionPropertiesToRefresh;
            IEnumerable<IFunctionRequest> functionRequests = GetFunctionRequestsForSave(resources, out minionPropertiesToRefresh);
            // A new JobOptions is assigned rather than changing the caller's, with the needed
            // refresh flags ORed into any the caller already requested.
            if (minionPropertiesToRefresh != RefreshableMinionProperties.None)
            {
                // refresh the appropriate properties
                options = new JobOptions() {
                    Timeout = options.Timeout,
                    UseQueue = options.UseQueue,
                    RefreshProperties = options.RefreshProperties | minionPropertiesToRefresh
                };
            }

            IEnumerable<Function> results = await ExecuteJobAsync(minionId, functionRequests, options);
            // Each function contributes one or more deployment results, and Aggregate combines
            // them into the single returned result.
            return DeploymentResult.Aggregate(results.SelectMany(GetDeploymentResultsForSaveFunction));
        }

        private IEnumerable<IFunctionRequest> GetFunctionRequestsForSave(IEnumerable<PropertyBagWithResourceUri> resources, out RefreshableMinionProperties minionPropertiesToRefresh)
        {
            minionPropertiesToRefresh = RefreshableMinionProperties.None;
            // Capacity covers the four special system functions plus the generic save function.
            var functionRequests = new List<IFunctionRequest>(5);

            // Find system resource if it exists.
            PropertyBagWithResourceUri systemResource = resources.FirstOrDefault(x => x.ResourceUri == MinionManagerConstants.SystemBagResourceUri);
            if (systemResource != null)
            {
                // add special functions for attributes that aren't supported by the standard SMS module.
                bool affectsGrainsData;
                // This must run before the ChangedTags check below: it clears the changed flags it
                // handles, so a bag whose only changes were these tags yields no save function and
                // no Resources refresh.
                AddSpecialFunctionsForSystem(systemResource.Bag, functionRequests, out affectsGrainsData);

                // if something we did affects the info we get from grains, the resource may need to be refreshed on the client
                if (affectsGrainsData)
                {
                    minionPropertiesToRefresh |= RefreshableMinionProperties.Grains;
                }
            }

            // continue with normal SMS deployment code.
            if (resources.Any(x => x.Bag.ChangedTags.Any()))
            {
                // add a function for replicate
                var replicateFunction = new SaveResourcesFunctionRequest(resources);
                functionRequests.Add(replicateFunction);
                minionPropertiesToRefresh |= RefreshableMinionProperties.Resources;
            }

            return functionRequests;
        }

        private void AddSpecialFunctionsForSystem(PropertyBag bag, IList<IFunctionRequest> functionRequests, out bool affectsGrainsData)
        {
            affectsGrainsData = false;

            // The changed tags are copied into a set before any flag is cleared below, so clearing
            // one does not affect the later checks.
            HashSet<AttributeTag> tags = bag.ChangedTags.ToHashSet();

            // Only hostname and comment changes mark grains data as affected; time zone and clock
            // changes do not.
            if (tags.Contains(AttributeTag.DriverUserAlias0))
            {
                affectsGrainsData = true;

                string hostname = (string)bag[AttributeTag.DriverUserAlias0];
                functionRequests.Add(new SimpleFunctionRequest(SetHostnameFunctionName, hostname));

                // consume the tag
                bag.SetPropertyChanged(AttributeTag.DriverUserAlias0, false);
            }

            if (tags.Contains(AttributeTag.SystemUserComment))
            {
                affectsGrainsData = true;

                string comment = (string)bag[AttributeTag.SystemUserComment];
                functionRequests.Add(new SimpleFunctionRequest(SetCommentFunctionName, comment));

                // consume the tag
                bag.SetPropertyChanged(AttributeTag.SystemUserComment, false);
            }

            if (tags.Contains(SystemAttribute.TimeZoneOlson))
            {
                string olsonTimeZone = (string)bag[SystemAttribute.TimeZoneOlson];
                functionRequests.Add(new SimpleFunctionRequest(SetTimeZoneFunctionName, olsonTimeZone));

                // consume the tag so the old SMS code doesn't try to use it
                bag.SetPropertyChanged(SystemAttribute.TimeZoneOlson, false);
            }

            if (tags.Contains(SystemAttribute.CurrentTime))
            {
                DateTime dateTime = (DateTime)bag[SystemAttribute.CurrentTime];
                // The time is sent as separate year, month, day, hour, minute and second integers
                // plus "+0000", so the bag value's fields are applied as UTC whatever its Kind,
                // and fractions of a second are dropped.
                functionRequests.Add(new SimpleFunctionRequest(SetDateTimeFunctionName, dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, dateTime.Second, "+0000"));

                // consume the tag so the old SMS code doesn't try to use it
                bag.SetPropertyChanged(SystemAttribute.CurrentTime, false);
            }
        }

        private IEnumerable<DeploymentResult> GetDeploymentResultsForSaveFunction(Function function)
        {
            FunctionResult result = function.Result;
            // Per-resource details are read only from a successful save function; every other
            // function, the special ones included, falls through to a single result built from its
            // status code.
            if (result.Success && function.Name == SaveResourcesFunctionRequest.FunctionName)
            {
                var specificResult = SaveResourcesFunctionResult.GetSpecificResult(result);

                if (specificResult.ResourceDetails != null)
                {
                    return specificResult.ResourceDetails.Select(d => new DeploymentResult((int)d.Status, d.DetailedResult));
                }
            }

            var errorCode = (ErrorCode)result.StatusCode;
            // The localized non-ASCII hint is attached only for a plain Fail status whose
            // arguments contain a character above code 127.
            string verboseErrorMessage = (errorCode == ErrorCode.Fail && ArgumentsContainNonAscii(function.Arguments)) ? LocalizedStrings.SaveWithNonAsciiArgument_JobFailed : null;

            return new DeploymentResult((int)errorCode, verboseErrorMessage).ToEnumerable();
        }

        /// <summary>
        /// Returns whether the function arguments contain non-ascii characters.
        /// </summary>
        /// <remarks>
        /// This helper is focused on the save function only, but the caller passes it the general function
        /// arguments interface to allow deserializing the arguments since save arguments return null.
        /// </remarks>
        private bool ArgumentsContainNonAscii(IFunctionArgs arguments)
        {
            // The shape of the function arguments calculated by SMS is [functionName, argsJson, options],
            // so we deserialize as an array of objects and check the string values.
            using (var stringReader = new StringReader(arguments.SerializedArgs))
            using (var jsonReader = new JsonTextReader(stringReader))
            {
                var serializer = new JsonSerializer();
                var deserializedArgs = serializer.Deserialize<object[]>(jsonReader);
                var nonAsciiValues = deserializedArgs.OfType<string>();

                return nonAsciiValues.Any(s => s.Any(c => c > 127));
            }
        }

        /// <see cref="ISmsExecutionModule.CreateResourceAsync"/>
        public Task<CreateResourceFunctionResult> CreateResourceAsync(string minionId, PropertyBag creationTemplate, string expertUri, bool validateOnly, JobOptions options)
        {
            // The creation template and expert URI are paired into one resource for the shared SMS
            // helper.
            var resourceToCreate = new PropertyBagWithResourceUri(creationTemplate, expertUri);
            return SmsModule.CreateResourceAsync(_systemsManager, minionId, resourceToCreate, validateOnly, options);
        }

        /// <see cref="ISmsExecutionModule.DeleteResourceAsync"/>
        public Task<DeleteResourceFunctionResult> DeleteResourceAsync(string minionId, string resourceToDelete, DeleteMode mode, JobOptions options)
        {
            return SmsModule.DeleteResourceAsync(_systemsManager, minionId, resourceToDelete, mode, options);
        }

        /// <see cref="ISmsExecutionModule.ResetResourceAsync"/>
        public Task<ResetResourceFunctionResult> ResetResourceAsync(string minionId, string resourceToReset, ResetMode mode, JobOptions options)
        {
            return SmsModule.ResetResourceAsync(_systemsManager, minionId, resourceToReset, mode, options);
        }

        /// <see cref="ISmsExecutionModule.RestartSystemAsync"/>
        public Task<FunctionResult> RestartSystemAsync(string minionId, JobOptions options)
        {
            return SmsModule.RestartSystemAsync(_systemsManager, minionId, options);
        }

        /// <see cref="ISmsExecutionModule.SelfCalibrateResourceAsync"/>
        public Task<SelfCalibrateResourceFunctionResult> SelfCalibrateResourceAsync(string minionId, string resourceToSelfCalibrate, JobOptions options)
        {
            return SmsModule.SelfCalibrateResourceAsync(_systemsManager, minionId, resourceToSelfCalibrate, options);
        }

        /// <see cref="ISmsExecutionModule.SelfTestResourceAsync"/>
        public Task<SelfTestResourceFunctionResult> SelfTestResourceAsync(string minionId, string resourceToSelfTest, SelfTestMode mode, JobOptions options)
        {
            return SmsModule.SelfTestResourceAsync(_systemsManager, minionId, resourceToSelfTest, mode, options);
        }

        public async Task<FunctionResult> RefreshGrainsAsync(string minionId, JobOptions options)
        {
            // Requests the grains items and ORs the Grains flag into options, so every call asks
            // for a Grains refresh.
            var request = new SimpleFunctionRequest("nisysmgmt.grains_items");
            options.RefreshProperties |= RefreshableMinionProperties.Grains;

            var result = await _systemsManager.ExecuteJobAsync(minionId, request, options);
            return result.Result;
        }

        private async Task<IEnumerable<Function>> ExecuteJobAsync(string minionId, IEnumerable<IFunctionRequest> requests, JobOptions options)
        {
            IEnumerable<Function> functions = await _systemsManager.ExecuteJobAsync(minionId, requests, options);
            // A null list from the manager is treated as a timed-out job and thrown as a
            // SystemsManagementException with Timeout, so callers never receive null.
            if (functions == null)
            {
                throw new SystemsManagementException(ErrorCode.Timeout);
            }

            return functions;
        }
    }
}
