// Stand-in for the host's SystemsManager: this computer's systems-management service, over the stand-in
// network (StandInNetwork.Current). Minions are the targets whose "master" is this computer's host name;
// discovered systems are the targets that are "online". Registering, unregistering and jobs change the
// targets' JSON state and raise the events the service raises. Keys read besides the base keys:
//   thisComputer.managementServiceRunning (default true; false makes InitializeLocalServerInstance fail),
//   timeZone (Olson name, default "UTC"), utcOffset ("+hhmm", default "+0000"), clockOffsetSeconds (the
//   target clock minus this computer's), fqdn, systemImage {title, version} and installedSoftware [{id,
//   title, version, userVisible}] (grains and packages), resources [{uri, services, properties}] (System
//   API resources besides the derived "system" and "eth0" bags), failingFunctions {name: ErrorCode name},
//   restartSeconds (default 1) and restartReturns (default true), saltInstalled (default true; false: the
//   target has no agent, so the service neither discovers nor registers it).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using NationalInstruments.StandIn;
using NationalInstruments.SystemApi;
using NationalInstruments.SystemsManagement.Sms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.SystemsManagement
{
    public sealed class SystemsManager : ISystemsManager
    {
        /// <summary>The base keys of a target that are attributes of its "system" resource.</summary>
        private static readonly Dictionary<string, string> _systemBagKeys = new Dictionary<string, string>
        {
            ["DriverUserAlias0"] = "hostName",
            ["SystemUserComment"] = "comment",
            ["ModelNumber"] = "productId",
            ["ModelName"] = "productName",
            ["SerialNumber"] = "serialNumber",
            ["SystemDeviceClass"] = "deviceClass",
            ["VendorName"] = "vendorName",
            ["OperatingSystemArch"] = "operatingSystemArchitecture",
        };

        private static SystemsManager _instance;
        private static int _users;
        private readonly ConditionalWeakTable<JObject, StrongBox<DateTime>> _timestamps = new ConditionalWeakTable<JObject, StrongBox<DateTime>>();

        private SystemsManager()
        {
        }

        public event EventHandler<MinionUpdatedEventArgs> MinionUpdated;

        public event EventHandler<DiscoveredSystemsChangedEventArgs> DiscoveredSystemsChanged;

        public event EventHandler<UnregistrationEventArgs> UnregistrationCompleted;

        /// <summary>Gets or sets the scheduler the service's own background work runs on.</summary>
        public TaskScheduler TaskScheduler { get; set; }

        private static StandInNetwork Network => StandInNetwork.Current;

        private static string ThisHost => (string)Network.ThisComputer["hostName"];

        /// <summary>Connects to the local service; fails when the network says it does not run.</summary>
        public static SystemsManager InitializeLocalServerInstance()
        {
            if (!((bool?)Network.ThisComputer["managementServiceRunning"] ?? true))
            {
                throw new SystemsManagementException(ErrorCode.Fail, "The systems-management service is not running on this computer.");
            }
            _users++;
            return _instance ??= new SystemsManager();
        }

        /// <summary>Releases one connection to the local service.</summary>
        public static void ReleaseLocalServerInstance()
        {
            if (--_users <= 0)
            {
                _users = 0;
                _instance = null;
            }
        }

        public Task<IEnumerable<Minion>> GetMinionsAsync()
        {
            lock (Network.Lock)
            {
                return Task.FromResult<IEnumerable<Minion>>(Network.Systems.Where(IsMinion).Select(ToMinion).ToList());
            }
        }

        public Task<Minion> GetMinionAsync(string minionId)
        {
            lock (Network.Lock)
            {
                var target = FindMinion(minionId);
                return Task.FromResult(target == null ? null : ToMinion(target));
            }
        }

        public Task<IEnumerable<DiscoveredSystem>> GetDiscoveredSystemsAsync()
        {
            lock (Network.Lock)
            {
                return Task.FromResult<IEnumerable<DiscoveredSystem>>(Network.Systems.Where(t => IsOnline(t) && HasSalt(t)).Select(ToDiscoveredSystem).ToList());
            }
        }

        public Task<DiscoveredSystem> GetSystemInformationAsync(SystemCredentials systemCredentials)
        {
            lock (Network.Lock)
            {
                return Task.FromResult(ToDiscoveredSystem(FindAndLogIn(systemCredentials)));
            }
        }

        public Task<string> RegisterMinionAsync(SystemCredentials systemCredentials)
        {
            JObject target;
            lock (Network.Lock)
            {
                target = FindAndLogIn(systemCredentials);
                target["master"] = ThisHost;
                Touch(target);
            }
            var id = (string)target["id"];
            RaiseMinionUpdated(id, UpdatableMinionProperty.ConnectionInformation, UpdatableMinionProperty.Components, UpdatableMinionProperty.BagsWithResourceUris, UpdatableMinionProperty.Packages);
            RaiseDiscoveredSystemChanged(target);
            return Task.FromResult(id);
        }

        public Task UnregisterMinionAsync(string minionId, bool force)
        {
            JObject target;
            lock (Network.Lock)
            {
                target = FindMinion(minionId) ?? throw new SystemsManagementException(ErrorCode.SmsMinionIdNotFound, "No minion has the id " + minionId);
                target["master"] = string.Empty;
                Touch(target);
            }
            UnregistrationCompleted?.Invoke(this, new UnregistrationEventArgs(new[] { minionId }, ErrorCode.Success));
            RaiseDiscoveredSystemChanged(target);
            return Task.CompletedTask;
        }

        public async Task<Function> ExecuteJobAsync(string minionId, IFunctionRequest request, JobOptions options)
        {
            return (await ExecuteJobAsync(minionId, new[] { request }, options).ConfigureAwait(false))?.FirstOrDefault();
        }

        public Task<IEnumerable<Function>> ExecuteJobAsync(string minionId, IEnumerable<IFunctionRequest> requests, JobOptions options)
        {
            JObject target;
            List<Function> functions;
            bool stateChanged;
            lock (Network.Lock)
            {
                target = FindMinion(minionId) ?? throw new SystemsManagementException(ErrorCode.SmsMinionIdNotFound, "No minion has the id " + minionId);
                if (!IsOnline(target))
                {
                    // A job for a minion that is off line never completes: the service reports a timeout (null).
                    return Task.FromResult<IEnumerable<Function>>(null);
                }
                var before = target.ToString(Formatting.None);
                functions = requests.Select(r => new Function(r.Name, r.Arguments, Run(target, r))).ToList();
                stateChanged = before != target.ToString(Formatting.None) || (options?.RefreshProperties ?? RefreshableMinionProperties.None) != RefreshableMinionProperties.None;
                if (stateChanged)
                {
                    Touch(target);
                }
            }
            if (!IsOnline(target))
            {
                RaiseMinionUpdated(minionId, UpdatableMinionProperty.ConnectionInformation);
                ComeBackAfterRestart(target);
            }
            else if (stateChanged)
            {
                RaiseMinionUpdated(minionId, UpdatableMinionProperty.Components, UpdatableMinionProperty.BagsWithResourceUris, UpdatableMinionProperty.Packages);
            }
            return Task.FromResult<IEnumerable<Function>>(functions);
        }

        private void ComeBackAfterRestart(JObject target)
        {
            if (!((bool?)target["restartReturns"] ?? true))
            {
                return;
            }
            Task.Factory.StartNew(
                async () =>
                {
                    await Task.Delay(TimeSpan.FromSeconds((double?)target["restartSeconds"] ?? 1)).ConfigureAwait(false);
                    lock (Network.Lock)
                    {
                        target["online"] = true;
                        Touch(target);
                    }
                    RaiseMinionUpdated((string)target["id"], UpdatableMinionProperty.ConnectionInformation);
                },
                default,
                TaskCreationOptions.None,
                TaskScheduler ?? TaskScheduler.Default);
        }

        /// <summary>Runs one function against the target; the caller holds the network lock.</summary>
        private FunctionResult Run(JObject target, IFunctionRequest request)
        {
            var failure = (string)target["failingFunctions"]?[request.Name];
            if (failure != null)
            {
                return Failure(Enum.TryParse(failure, out ErrorCode code) ? code : ErrorCode.Fail, request.Name + " failed on " + (string)target["hostName"]);
            }
            var args = JArray.Parse(request.Arguments?.SerializedArgs ?? "[]");
            switch (request.Name)
            {
                case "system.set_computer_name":
                    target["hostName"] = (string)args[0];
                    return Success(true);
                case "system.set_computer_desc":
                    target["comment"] = (string)args[0];
                    return Success(true);
                case "timezone.get_zone":
                    return Success((string)target["timeZone"] ?? "UTC");
                case "timezone.get_offset":
                    return Success((string)target["utcOffset"] ?? "+0000");
                case "timezone.set_zone":
                    return SetTimeZone(target, (string)args[0]);
                case "system.get_system_date_time":
                    var now = DateTimeOffset.UtcNow.AddSeconds((double?)target["clockOffsetSeconds"] ?? 0).ToOffset(ParseOffset((string)args[0]));
                    return Success(now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
                case "system.set_system_date_time":
                    var time = new DateTimeOffset((int)args[0], (int)args[1], (int)args[2], (int)args[3], (int)args[4], (int)args[5], ParseOffset((string)args[6]));
                    target["clockOffsetSeconds"] = (time - DateTimeOffset.UtcNow).TotalSeconds;
                    return Success(true);
                case "nisysmgmt.grains_items":
                    return Success(JObject.FromObject(Grains(target)));
                case PopulateOrRefreshFunctionRequest.FunctionName:
                    return Populate(target, (JArray)args[0]);
                case SaveResourcesFunctionRequest.FunctionName:
                    return Save(target, JArray.Parse((string)args[1]));
                case SmsModule.CreateResourceFunctionName:
                    return CreateResource(target, (JObject)args[0], (bool)args[2]);
                case SmsModule.DeleteResourceFunctionName:
                    return OnResource(target, (string)args[0], false, entry => entry.Remove(), "Deleted {0} ({1}).", args);
                case SmsModule.ResetResourceFunctionName:
                    return OnResource(target, (string)args[0], true, entry => entry["lastReset"] = (string)args[1], "Reset {0} ({1}).", args);
                case SmsModule.SelfTestResourceFunctionName:
                    return OnResource(target, (string)args[0], true, entry => entry["lastSelfTest"] = (string)args[1], "Self-test of {0} ({1}) passed.", args);
                case SmsModule.SelfCalibrateResourceFunctionName:
                    return OnResource(target, (string)args[0], true, entry => entry["lastSelfCalibration"] = DateTime.UtcNow, "Self-calibrated {0}.", args);
                case SmsModule.RestartSystemFunctionName:
                    target["online"] = false;
                    return Success(true);
                default:
                    return Failure(ErrorCode.FunctionNotFound, "'" + request.Name + "' is not available on " + (string)target["hostName"]);
            }
        }

        private static FunctionResult SetTimeZone(JObject target, string olsonName)
        {
            if (string.IsNullOrEmpty(olsonName))
            {
                return Failure(ErrorCode.SmsInvalidParameter, "No time zone was given.");
            }
            target["timeZone"] = olsonName;
            if (TimeZoneInfo.TryFindSystemTimeZoneById(olsonName, out var zone))
            {
                var offset = zone.GetUtcOffset(DateTime.UtcNow);
                target["utcOffset"] = (offset < TimeSpan.Zero ? "-" : "+") + offset.ToString("hhmm", CultureInfo.InvariantCulture);
            }
            return Success(true);
        }

        private static TimeSpan ParseOffset(string offset)
        {
            var value = int.Parse(offset, CultureInfo.InvariantCulture);
            return new TimeSpan(value / 100, value % 100, 0);
        }

        private static FunctionResult Populate(JObject target, JArray resourceTags)
        {
            var bags = Bags(target).ToDictionary(b => b.ResourceUri);
            var populated = new JArray();
            foreach (var request in resourceTags.OfType<JObject>())
            {
                if (!bags.TryGetValue((string)request["uri"], out var resource))
                {
                    return Failure(ErrorCode.SmsInvalidParameter, "No resource " + (string)request["uri"]);
                }
                var tags = request["tags"].Select(t => PropertyBagJson.TagFromName((string)t)).ToList();
                populated.Add(new JObject { ["uri"] = resource.ResourceUri, ["properties"] = PropertyBagJson.ToJson(resource.Bag, tags) });
            }
            return Success(populated);
        }

        internal static FunctionResult Save(JObject target, JArray resources)
        {
            var uris = Bags(target).Select(b => b.ResourceUri).ToList();
            var details = new JArray();
            foreach (var resource in resources.OfType<JObject>())
            {
                var uri = (string)resource["uri"];
                var properties = (JObject)resource["properties"];
                if (!properties.HasValues)
                {
                    continue;
                }
                var known = uris.Contains(uri);
                if (known)
                {
                    foreach (var property in properties.Properties())
                    {
                        if (uri == "eth0" && property.Name == "TcpIPv4Address0")
                        {
                            // The first address is the one the target is reached at.
                            target["ipAddresses"] = new JArray(new[] { property.Value }.Concat(Addresses(target).Skip(1).Select(a => (JToken)a)));
                            continue;
                        }
                        var isBaseKey = uri == "system" && _systemBagKeys.ContainsKey(property.Name);
                        var holder = isBaseKey ? target : ResourceEntry(target, uri, true).Value<JObject>("properties");
                        holder[isBaseKey ? _systemBagKeys[property.Name] : property.Name] = property.Value;
                    }
                }
                details.Add(new JObject
                {
                    ["uri"] = uri,
                    ["status"] = (int)(known ? ErrorCode.Success : ErrorCode.SmsInvalidParameter),
                    ["detailedResult"] = known ? "Saved " + string.Join(", ", properties.Properties().Select(p => p.Name)) : "No resource " + uri,
                });
            }
            return Success(new JObject { ["resourceDetails"] = details });
        }

        private static FunctionResult CreateResource(JObject target, JObject properties, bool validateOnly)
        {
            var driver = (string)properties["DriverProgName0"];
            if (string.IsNullOrEmpty(driver))
            {
                return Failure(ErrorCode.SmsInvalidParameter, "The creation template names no driver (DriverProgName0).");
            }
            var uris = Bags(target).Select(b => b.ResourceUri).ToList();
            var uri = (string)properties["DriverUserAlias0"] ?? Enumerable.Range(1, uris.Count + 1).Select(i => driver + i).First(u => !uris.Contains(u));
            if (uris.Contains(uri))
            {
                return Failure(ErrorCode.SmsInvalidParameter, "A resource " + uri + " already exists.");
            }
            var created = new JObject { ["uri"] = uri, ["properties"] = properties };
            if (!validateOnly)
            {
                ((JArray)(target["resources"] ??= new JArray())).Add(created);
            }
            return Success(new JObject { ["detailedResult"] = (validateOnly ? "Could create " : "Created ") + uri, ["resources"] = new JArray(created) });
        }

        private static FunctionResult OnResource(JObject target, string uri, bool allowDerived, Action<JObject> change, string message, JArray args)
        {
            var listed = ResourceEntry(target, uri, false);
            var derived = uri == "system" || uri == "eth0";
            if (derived ? !allowDerived : listed == null)
            {
                return Failure(ErrorCode.SmsInvalidParameter, "No resource " + uri + " that allows this.");
            }
            change(listed ?? ResourceEntry(target, uri, true));
            var detail = string.Format(CultureInfo.InvariantCulture, message, uri, args.Count > 1 ? (string)args[1] : null);
            return Success(new JObject { ["detailedResult"] = detail });
        }

        internal static JObject ResourceEntry(JObject target, string uri, bool create)
        {
            var resources = (JArray)(target["resources"] ??= new JArray());
            var entry = resources.OfType<JObject>().FirstOrDefault(r => (string)r["uri"] == uri);
            if (entry == null && create)
            {
                resources.Add(entry = new JObject { ["uri"] = uri, ["properties"] = new JObject() });
            }
            return entry;
        }

        private static FunctionResult Success(JToken returnData)
        {
            return new FunctionResult(true, ErrorCode.Success, returnData.ToString(Formatting.None));
        }

        private static FunctionResult Failure(ErrorCode code, string message)
        {
            return new FunctionResult(false, code, new JObject { ["detailedResult"] = message }.ToString(Formatting.None));
        }

        private static bool IsOnline(JObject target) => (bool?)target["online"] ?? true;

        private static bool HasSalt(JObject target) => (bool?)target["saltInstalled"] ?? true;

        private static bool IsMinion(JObject target) => string.Equals((string)target["master"], ThisHost, StringComparison.OrdinalIgnoreCase);

        private static JObject FindMinion(string minionId) => Network.Systems.FirstOrDefault(t => (string)t["id"] == minionId && IsMinion(t));

        /// <summary>Finds the target by host name, else IP address, and checks the user name and password.</summary>
        private static JObject FindAndLogIn(SystemCredentials credentials)
        {
            var target = Network.FindSystem(credentials.HostName) ?? Network.FindSystem(credentials.IpAddress)
                ?? throw new SystemsManagementException(ErrorCode.SystemNotFound, "No system answers at " + (credentials.HostName ?? credentials.IpAddress));
            if (!IsOnline(target) || !HasSalt(target))
            {
                throw new SystemsManagementException(ErrorCode.CouldNotJoinSalt, (string)target["hostName"] + " does not answer.");
            }
            if ((string)target["userName"] != credentials.UserName || ((string)target["password"] ?? string.Empty) != (credentials.Password ?? string.Empty))
            {
                throw new SystemsManagementException(ErrorCode.InvalidCredentials, "The user name or password is wrong.");
            }
            return target;
        }

        private DateTime Stamp(JObject target) => _timestamps.GetValue(target, _ => new StrongBox<DateTime>(DateTime.UtcNow)).Value;

        /// <summary>Marks the target changed, with a time stamp later than the one before.</summary>
        private void Touch(JObject target)
        {
            var previous = Stamp(target);
            _timestamps.AddOrUpdate(target, new StrongBox<DateTime>(DateTime.UtcNow > previous ? DateTime.UtcNow : previous.AddTicks(1)));
        }

        private void RaiseMinionUpdated(string minionId, params UpdatableMinionProperty[] properties)
        {
            MinionUpdated?.Invoke(this, new MinionUpdatedEventArgs(minionId, properties));
        }

        private void RaiseDiscoveredSystemChanged(JObject target)
        {
            if (IsOnline(target))
            {
                DiscoveredSystem system;
                lock (Network.Lock)
                {
                    system = ToDiscoveredSystem(target);
                }
                DiscoveredSystemsChanged?.Invoke(this, new DiscoveredSystemsChangedEventArgs(Array.Empty<DiscoveredSystem>(), new[] { system }, Array.Empty<string>()));
            }
        }

        private DiscoveredSystem ToDiscoveredSystem(JObject target)
        {
            return new DiscoveredSystem
            {
                MinionId = (string)target["id"],
                Hostname = (string)target["hostName"],
                IPAddresses = Addresses(target),
                Comments = (string)target["comment"],
                ModelNumber = (int?)target["productId"] ?? 0,
                ModelName = (string)target["productName"],
                SerialNumber = (string)target["serialNumber"],
                DeviceClass = (string)target["deviceClass"],
                OperatingSystemFamily = (string)target["osFamily"],
                CpuArchitecture = (string)target["cpuArch"],
                VendorName = (string)target["vendorName"],
                Master = (string)target["master"],
                LastUpdatedTimestamp = Stamp(target),
            };
        }

        private Minion ToMinion(JObject target)
        {
            return new Minion
            {
                Id = (string)target["id"],
                ConnectionInformation = new ConnectionInformation { State = IsOnline(target) ? ConnectionState.OnLine : ConnectionState.OffLine },
                Grains = Grains(target),
                BagsWithResourceUris = Bags(target),
                LastUpdatedTimeStamp = Stamp(target),
                Packages = Software(target).ToDictionary(
                    c => (string)c["id"],
                    c => (IDictionary<string, object>)new Dictionary<string, object>
                    {
                        ["UserVisible"] = ((bool?)c["userVisible"] ?? true) ? "yes" : "no",
                        ["PackageVersion"] = (string)c["version"],
                        ["DisplayName"] = (string)c["title"] ?? (string)c["id"],
                        ["DisplayVersion"] = (string)c["version"],
                    }),
            };
        }

        private static IEnumerable<JObject> Software(JObject target) => (target["installedSoftware"] as JArray ?? new JArray()).OfType<JObject>();

        private static bool IsPasswordSet(JObject target) => !string.IsNullOrEmpty((string)target["password"]);

        private static List<string> Addresses(JObject target) => (target["ipAddresses"] as JArray ?? new JArray()).Select(a => (string)a).ToList();

        private static Dictionary<string, object> Grains(JObject target)
        {
            var grains = new Dictionary<string, object>
            {
                ["master"] = (string)target["master"] ?? string.Empty,
                ["os_family"] = (string)target["osFamily"],
                ["cpuarch"] = (string)target["cpuArch"],
                ["ipv4"] = Addresses(target),
                ["localhost"] = (string)target["hostName"],
                ["computer_desc"] = (string)target["comment"] ?? string.Empty,
                ["fqdn"] = (string)target["fqdn"] ?? (string)target["hostName"],
                ["is_superuser_password_set"] = IsPasswordSet(target),
            };
            if (target["systemImage"] is JObject image)
            {
                grains["nilrt_system_image_name"] = (string)image["title"];
                grains["nilrt_system_image_version"] = (string)image["version"];
            }
            return grains;
        }

        /// <summary>Builds the target's resources: "system" from the base keys and the password, "eth0" from the addresses, then the listed ones.</summary>
        internal static List<PropertyBagWithResourceUri> Bags(JObject target)
        {
            var system = new JObject(_systemBagKeys.Where(k => target[k.Value] != null).Select(k => new JProperty(k.Key, target[k.Value])));
            var addresses = Addresses(target);
            var network = new JObject(addresses.Select((a, i) => new JProperty(i == 0 ? "TcpIPv4Address0" : "TcpIPv4Address0+" + i, a)))
            {
                ["TcpIPv4AddressCount"] = addresses.Count,
            };
            var bags = new List<(string Uri, JObject Properties, IEnumerable<ServiceType> Services)>
            {
                ("system", system, new[] { ServiceType.SystemInterface }),
                ("eth0", network, new[] { ServiceType.Network, ServiceType.NetworkInterface }),
            };
            foreach (var resource in (target["resources"] as JArray ?? new JArray()).OfType<JObject>())
            {
                var services = (resource["services"] as JArray ?? new JArray()).Select(s => Enum.Parse<ServiceType>((string)s));
                var index = bags.FindIndex(b => b.Uri == (string)resource["uri"]);
                if (index >= 0)
                {
                    bags[index].Properties.Merge(resource["properties"] as JObject ?? new JObject());
                }
                else
                {
                    bags.Add(((string)resource["uri"], (JObject)resource["properties"]?.DeepClone() ?? new JObject(), services));
                }
            }
            // Has administrator password, as the grain is_superuser_password_set.
            system["0x0D026000"] = IsPasswordSet(target);
            return bags.Select(b => new PropertyBagWithResourceUri(PropertyBagJson.FromJson(b.Properties, b.Services), b.Uri)).ToList();
        }
    }
}
