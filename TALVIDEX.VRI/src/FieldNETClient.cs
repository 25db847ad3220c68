using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using Newtonsoft.Json;
using RestSharp;
using TALVIDEX.Common;
using TALVIDEX.VRI.ApplicationPlan;

namespace TALVIDEX.VRI
{
    /// <summary>
    /// The controller's client of the FieldNET API at StateMachine.FieldNETApiAddress. A worker
    /// thread posts status updates, takes the remote commands waiting for the controller and runs
    /// them, and keeps the definition in step with the server's copy.
    ///
    /// Paths, relative to the API address:
    ///   POST status           body {"updates":[...]} (StatusUpdate.StatusJO)
    ///   GET  commands         answer [{"command":..., "parameters":[{"name":..., "value":...}]}]
    ///   GET  definition       answer definition.json (404 when the server has none)
    ///   PUT  definition       body definition.json
    ///   PUT  plans/{name}     body the packaged plan (BaseApplicationPlan.GetBytesPackaged)
    ///   POST logs             multipart, file "file"
    /// Every request carries the header X-Hardware-Key (StateMachine.GetHardwareKey).
    ///
    /// Updates that could not be sent are kept as files under StoragePath\Reports (one file per
    /// update, named by its time in ticks) and sent oldest first when the server answers again.
    /// </summary>
    public class FieldNETClient : IDisposable
    {
        public enum ConnectionStatus
        {
            Offline,
            Online
        }

        // Seconds between passes of the worker; commands are taken on every pass.
        private const int PASS_SECONDS = 10;
        // Seconds between status updates, normally and when data is to be conserved.
        private const int STATUS_SECONDS = 10;
        private const int STATUS_SECONDS_CONSERVE = 60;
        // Minutes between updates that carry the static metadata (and definition syncs).
        private const int STATIC_MINUTES = 60;
        // Kept updates sent in one request.
        private const int MAX_UPDATES_PER_POST = 50;

        private StateMachine stateMachine;
        private RestClient client;
        private String hardwareKey = "";
        private String reportPath;

        private Thread worker;
        private AutoResetEvent wake = new AutoResetEvent(false);
        private volatile bool stopping = false;
        private volatile bool forceStatic = false;

        private ConnectionStatus status = ConnectionStatus.Offline;
        private TimeSpan maxStatusAge = TimeSpan.FromDays(30);

        private DateTime lastStatus = DateTime.MinValue;
        private DateTime lastStatic = DateTime.MinValue;

        // File names of the kept updates, oldest first.
        private List<String> keptFiles = new List<String>();
        private Object keptLock = new Object();
        private Object syncLock = new Object();

        // Plans in use before the last SWITCH_PLAN, by plan mode, for SWITCH_PLAN_REVERSE.
        private Dictionary<PlanMode, BaseApplicationPlan> previousPlans = new Dictionary<PlanMode, BaseApplicationPlan>();

        public FieldNETClient(StateMachine sm)
        {
            Initialise(sm);
        }

        /// <summary>
        /// Takes the API address and storage path from the state machine; called again when the
        /// definition changes the address.
        /// </summary>
        public void Initialise(StateMachine sm)
        {
            this.stateMachine = sm;

            try
            {
                RestClient c = new RestClient();
                c.BaseUrl = new Uri(sm.FieldNETApiAddress);
                c.Timeout = 30 * 1000;
                this.client = c;
            }
            catch (Exception ex)
            {
                this.client = null;
                Logger.Add("FieldNET address not usable: " + sm.FieldNETApiAddress + " " + ex.Message, LoggingTraceListener.LogLevel.Error);
            }

            try
            {
                this.hardwareKey = sm.GetHardwareKey("");
            }
            catch (Exception ex)
            {
                Logger.Add("FieldNET hardware key not found: " + ex.Message, LoggingTraceListener.LogLevel.Error);
            }

            this.reportPath = sm.StoragePath + "Reports" + Path.DirectorySeparatorChar;
            // A new server gets the static data and the definition on the next status update.
            this.lastStatic = DateTime.MinValue;

            lock (this.keptLock)
            {
                this.keptFiles = new List<String>();
                if (Directory.Exists(this.reportPath))
                {
                    foreach (String f in Directory.GetFiles(this.reportPath, "*.xml"))
                    {
                        this.keptFiles.Add(Path.GetFileName(f));
                    }
                    this.keptFiles.Sort(StringComparer.Ordinal);
                }
            }
        }

        /// <summary>
        /// Starts the worker; does nothing when it already runs.
        /// </summary>
        public void Start()
        {
            if (this.worker != null && this.worker.IsAlive)
            {
                return;
            }
            this.stopping = false;
            this.worker = new Thread(this.Run);
            this.worker.IsBackground = true;
            this.worker.Name = "FieldNETClient";
            this.worker.Start();
        }

        public void Dispose()
        {
            this.stopping = true;
            this.wake.Set();
            if (this.worker != null && this.worker != Thread.CurrentThread)
            {
                this.worker.Join(5000);
            }
            this.worker = null;
        }

        public ConnectionStatus Status
        {
            get
            {
                return this.status;
            }
        }

        /// <summary>
        /// Kept updates older than this are deleted.
        /// </summary>
        public TimeSpan MaxStatusAge
        {
            get
            {
                return this.maxStatusAge;
            }
        }

        /// <summary>
        /// Time of the oldest update not yet sent, or now when every update has been sent.
        /// </summary>
        public DateTime FindOldestStatus()
        {
            lock (this.keptLock)
            {
                if (this.keptFiles.Count > 0)
                {
                    return new DateTime(Int64.Parse(Path.GetFileNameWithoutExtension(this.keptFiles[0])));
                }
            }
            return DateTime.Now;
        }

        /// <summary>
        /// Makes the worker send an update with the static metadata at once, out of band.
        /// </summary>
        public void ForceOutOfBandStaticUpdate()
        {
            this.forceStatic = true;
            this.wake.Set();
        }

        public void SyncDefintionThreaded()
        {
            Thread t = new Thread(this.SyncDefinition);
            t.IsBackground = true;
            t.Start();
        }

        /// <summary>
        /// The first pass sends the static metadata, and so also syncs the definition.
        /// </summary>
        private void Run()
        {
            while (!this.stopping)
            {
                try
                {
                    this.Pass();
                }
                catch (Exception ex)
                {
                    Logger.Add("FieldNET client error: " + ex.Message, LoggingTraceListener.LogLevel.Error);
                }
                this.wake.WaitOne(PASS_SECONDS * 1000);
            }
        }

        /// <summary>
        /// One pass: an out-of-band update if one was asked for, a status update when due, the
        /// kept updates, then the commands.
        /// </summary>
        private void Pass()
        {
            DateTime now = DateTime.Now;

            if (this.forceStatic)
            {
                this.forceStatic = false;
                StatusUpdate su = new StatusUpdate();
                if (su.LoadFromStateMachine(this.stateMachine, true, true))
                {
                    // Out-of-band updates show the present state only and are not kept.
                    su.disableArchive = true;
                    // Not counted as the hourly static update: that one also syncs the definition.
                    this.PostStatus(new List<StatusUpdate> { su });
                }
            }

            int statusSeconds = (this.stateMachine.conserveDataUser || this.stateMachine.conserveDataForce) ? STATUS_SECONDS_CONSERVE : STATUS_SECONDS;
            if (this.stateMachine.enableReporting && (now - this.lastStatus).TotalSeconds >= statusSeconds)
            {
                this.lastStatus = now;
                bool sendStatic = (now - this.lastStatic).TotalMinutes >= STATIC_MINUTES;
                StatusUpdate su = new StatusUpdate();
                if (su.LoadFromStateMachine(this.stateMachine, sendStatic, false))
                {
                    this.Keep(su);
                    if (sendStatic)
                    {
                        this.lastStatic = now;
                        this.SyncDefinition();
                    }
                }
            }

            this.SendKept();

            this.TakeCommands();
        }

        #region Status updates

        private void Keep(StatusUpdate su)
        {
            if (!Directory.Exists(this.reportPath))
            {
                Directory.CreateDirectory(this.reportPath);
            }
            String name = su.datetime.Ticks.ToString("D19") + ".xml";
            if (StatusUpdate.Serialize(su, this.reportPath + name))
            {
                lock (this.keptLock)
                {
                    this.keptFiles.Add(name);
                    this.keptFiles.Sort(StringComparer.Ordinal);
                }
            }
        }

        /// <summary>
        /// Deletes kept updates older than MaxStatusAge, then sends the rest oldest first, a batch
        /// per request, until one fails.
        /// </summary>
        private void SendKept()
        {
            DateTime oldestKept = DateTime.Now - this.maxStatusAge;
            while (true)
            {
                List<String> batch = new List<String>();
                lock (this.keptLock)
                {
                    while (this.keptFiles.Count > 0 && new DateTime(Int64.Parse(Path.GetFileNameWithoutExtension(this.keptFiles[0]))) < oldestKept)
                    {
                        File.Delete(this.reportPath + this.keptFiles[0]);
                        this.keptFiles.RemoveAt(0);
                    }
                    for (int i = 0; i < this.keptFiles.Count && i < MAX_UPDATES_PER_POST; i++)
                    {
                        batch.Add(this.keptFiles[i]);
                    }
                }
                if (batch.Count == 0)
                {
                    return;
                }

                List<StatusUpdate> updates = new List<StatusUpdate>();
                foreach (String name in batch)
                {
                    StatusUpdate su = StatusUpdate.DeSerialize(this.reportPath + name);
                    if (su != null && su.status != null)
                    {
                        updates.Add(su);
                    }
                }

                if (updates.Count > 0 && !this.PostStatus(updates))
                {
                    return;
                }

                lock (this.keptLock)
                {
                    foreach (String name in batch)
                    {
                        File.Delete(this.reportPath + name);
                        this.keptFiles.Remove(name);
                    }
                }
            }
        }

        private bool PostStatus(List<StatusUpdate> updates)
        {
            StatusUpdate.StatusJO body = new StatusUpdate.StatusJO();
            foreach (StatusUpdate su in updates)
            {
                foreach (StatusUpdate.UpdateJO u in su.status.updates)
                {
                    u.archived = !su.disableArchive;
                    body.updates.Add(u);
                }
            }

            RestRequest request = this.NewRequest("status", Method.POST);
            request.AddParameter("application/json", JsonConvert.SerializeObject(body), ParameterType.RequestBody);
            return this.Execute(request) != null;
        }

        /// <summary>
        /// Deletes every kept update (CLEAR_REPORT_CACHE).
        /// </summary>
        private void ClearKept()
        {
            lock (this.keptLock)
            {
                foreach (String name in this.keptFiles)
                {
                    File.Delete(this.reportPath + name);
                }
                this.keptFiles.Clear();
            }
        }

        #endregion

        #region Remote commands

        private void TakeCommands()
        {
            IRestResponse response = this.Execute(this.NewRequest("commands", Method.GET));
            if (response == null || String.IsNullOrEmpty(response.Content))
            {
                return;
            }

            List<RemoteCommand> commands = JsonConvert.DeserializeObject<List<RemoteCommand>>(response.Content);
            if (commands == null)
            {
                return;
            }
            foreach (RemoteCommand c in commands)
            {
                try
                {
                    Logger.Add("FieldNET command: " + c.command, LoggingTraceListener.LogLevel.Info);
                    this.RunCommand(c);
                }
                catch (Exception ex)
                {
                    Logger.Add("FieldNET command " + c.command + " failed: " + ex.Message, LoggingTraceListener.LogLevel.Error);
                }
            }
        }

        private static String Value(RemoteCommand c, String name)
        {
            RemoteCommand.Parameter p = c.GetParameter(name);
            return p != null ? p.value : null;
        }

        /// <summary>
        /// Runs one command on the state machine.
        /// Parameters: UPDATE_SOFTWARE name; SWITCH_PLAN plan_name [plan_mode Normal|Effluent|
        /// Chemigate]; SWITCH_PLAN_REVERSE [plan_mode] (back to the plan before the last switch);
        /// DELETE_PLAN plan_name; LOG_LEVEL level (the metadata's logging_level scale);
        /// REPORT_LEVEL reporting_mode, force_conserve_data (true|false, either may be left out);
        /// ENABLE_SEPARATE_PLANS enabled (false: effluent and chemigation run the normal plan);
        /// UPLOAD_LOG_FILE file_name (relative to the storage path).
        /// </summary>
        private void RunCommand(RemoteCommand c)
        {
            StateMachine sm = this.stateMachine;
            switch (c.command)
            {
                case RemoteCommand.CommandTypes.UPDATE_SOFTWARE:
                    sm.RunUpdater(Value(c, "name"));
                    break;

                case RemoteCommand.CommandTypes.FORCE_STATIC_UPDATE:
                    this.ForceOutOfBandStaticUpdate();
                    break;

                case RemoteCommand.CommandTypes.SWITCH_PLAN:
                    {
                        BaseApplicationPlan plan = sm.GetApplicationPlan(Value(c, "plan_name") ?? "");
                        if (plan != null)
                        {
                            PlanMode mode = PlanModeOf(c);
                            this.previousPlans[mode] = this.GetPlan(mode);
                            this.SetPlan(mode, plan);
                        }
                    }
                    break;

                case RemoteCommand.CommandTypes.SWITCH_PLAN_REVERSE:
                    {
                        PlanMode mode = PlanModeOf(c);
                        if (this.previousPlans.ContainsKey(mode))
                        {
                            BaseApplicationPlan plan = this.previousPlans[mode];
                            this.previousPlans[mode] = this.GetPlan(mode);
                            this.SetPlan(mode, plan);
                        }
                    }
                    break;

                case RemoteCommand.CommandTypes.SYNC_PLANS:
                    foreach (BaseApplicationPlan plan in sm.UpdateAvailablePlans())
                    {
                        if (plan.directory != null && !plan.deleted && plan.sync == null)
                        {
                            RestRequest request = this.NewRequest("plans/{name}", Method.PUT);
                            request.AddUrlSegment("name", plan.Name);
                            request.AddParameter("application/octet-stream", plan.GetBytesPackaged(), ParameterType.RequestBody);
                            if (this.Execute(request) != null)
                            {
                                plan.sync = DateTime.UtcNow.ToString("o");
                            }
                        }
                    }
                    break;

                case RemoteCommand.CommandTypes.CLEAR_SYNC_FLAGS:
                    foreach (BaseApplicationPlan plan in sm.UpdateAvailablePlans())
                    {
                        plan.sync = null;
                    }
                    break;

                case RemoteCommand.CommandTypes.DELETE_PLAN:
                    {
                        BaseApplicationPlan plan = sm.GetApplicationPlan(Value(c, "plan_name") ?? "");
                        if (plan != null && plan.directory != null)
                        {
                            plan.deleted = true;
                        }
                    }
                    break;

                case RemoteCommand.CommandTypes.LOG_LEVEL:
                    LoggingTraceListener.Level = (LoggingTraceListener.LogLevel)(Int32.Parse(Value(c, "level")) + 1);
                    this.ForceOutOfBandStaticUpdate();
                    break;

                case RemoteCommand.CommandTypes.SOFT_RESET:
                    sm.LoadDefinition();
                    sm.UpdateAvailablePlans();
                    sm.ReloadPlan(sm.CurrentRunningPlan);
                    break;

                case RemoteCommand.CommandTypes.HARD_RESET:
                    if (Environment.OSVersion.Platform == PlatformID.Unix)
                    {
                        Process.Start("shutdown", "-r now");
                    }
                    else
                    {
                        Process.Start("shutdown", "/r /t 0");
                    }
                    break;

                case RemoteCommand.CommandTypes.CLEAR_REPORT_CACHE:
                    this.ClearKept();
                    break;

                case RemoteCommand.CommandTypes.REPORT_LEVEL:
                    if (Value(c, "reporting_mode") != null)
                    {
                        sm.enableReporting = Boolean.Parse(Value(c, "reporting_mode"));
                    }
                    if (Value(c, "force_conserve_data") != null)
                    {
                        sm.conserveDataForce = Boolean.Parse(Value(c, "force_conserve_data"));
                    }
                    sm.SaveSettingsXML();
                    this.ForceOutOfBandStaticUpdate();
                    break;

                case RemoteCommand.CommandTypes.ENABLE_SEPARATE_PLANS:
                    if (!Boolean.Parse(Value(c, "enabled") ?? "true"))
                    {
                        sm.effluentPlan = null;
                        sm.chemigationPlan = null;
                        sm.SaveSettingsXML();
                        this.ForceOutOfBandStaticUpdate();
                    }
                    break;

                case RemoteCommand.CommandTypes.UPLOAD_LOG_FILE:
                    {
                        String fileName = sm.StoragePath + Value(c, "file_name");
                        RestRequest request = this.NewRequest("logs", Method.POST);
                        request.AddFile("file", File.ReadAllBytes(fileName), Path.GetFileName(fileName), "text/plain");
                        this.Execute(request);
                    }
                    break;
            }
        }

        private static PlanMode PlanModeOf(RemoteCommand c)
        {
            String mode = Value(c, "plan_mode");
            return mode != null ? (PlanMode)Enum.Parse(typeof(PlanMode), mode, true) : PlanMode.Normal;
        }

        private BaseApplicationPlan GetPlan(PlanMode mode)
        {
            switch (mode)
            {
                case PlanMode.Effluent:
                    return this.stateMachine.effluentPlan;
                case PlanMode.Chemigate:
                    return this.stateMachine.chemigationPlan;
                default:
                    return this.stateMachine.normalPlan;
            }
        }

        /// <summary>
        /// Sets the plan for a plan mode; the state machine loads it when that mode is active.
        /// </summary>
        private void SetPlan(PlanMode mode, BaseApplicationPlan plan)
        {
            switch (mode)
            {
                case PlanMode.Effluent:
                    this.stateMachine.effluentPlan = plan;
                    break;
                case PlanMode.Chemigate:
                    this.stateMachine.chemigationPlan = plan;
                    break;
                default:
                    this.stateMachine.normalPlan = plan;
                    break;
            }
            this.stateMachine.SaveSettingsXML();
            this.ForceOutOfBandStaticUpdate();
        }

        #endregion

        #region Definition

        /// <summary>
        /// The newer definition wins: a higher version on the server is written to the state
        /// machine and saved; a higher local version (or none on the server) is sent.
        /// </summary>
        private void SyncDefinition()
        {
            lock (this.syncLock)
            {
                try
                {
                    StateMachine sm = this.stateMachine;
                    // Raises the local version when the running definition differs from the file.
                    sm.CheckUpdateDefinitionFile();

                    IRestResponse response = this.Execute(this.NewRequest("definition", Method.GET), HttpStatusCode.NotFound);
                    if (response == null)
                    {
                        return;
                    }

                    Definition server = new Definition();
                    bool serverHas = response.StatusCode != HttpStatusCode.NotFound && server.LoadFromJSON(response.Content);

                    if (serverHas && server.Version > sm.Irrigator.DefinitionVersion)
                    {
                        server.WriteToStateMachine(sm);
                        sm.SaveDefinition();
                        Logger.Add("Definition version " + server.Version + " taken from FieldNET", LoggingTraceListener.LogLevel.Info);
                    }
                    else if (!serverHas || server.Version < sm.Irrigator.DefinitionVersion)
                    {
                        Definition local = new Definition();
                        local.LoadFromStateMachine(sm);
                        RestRequest request = this.NewRequest("definition", Method.PUT);
                        request.AddParameter("application/json", local.ToJSON(), ParameterType.RequestBody);
                        this.Execute(request);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Add("Definition sync failed: " + ex.Message, LoggingTraceListener.LogLevel.Error);
                }
            }
        }

        #endregion

        #region HTTP

        private RestRequest NewRequest(String resource, Method method)
        {
            RestRequest request = new RestRequest(resource, method);
            request.AddHeader("X-Hardware-Key", this.hardwareKey);
            return request;
        }

        /// <summary>
        /// Sends the request and sets Status. Returns the response when the server answered with
        /// success (or with one of the accepted codes), else null.
        /// </summary>
        private IRestResponse Execute(RestRequest request, params HttpStatusCode[] accepted)
        {
            RestClient c = this.client;
            if (c == null)
            {
                this.status = ConnectionStatus.Offline;
                return null;
            }

            IRestResponse response = c.Execute(request);
            if (response.ResponseStatus != ResponseStatus.Completed)
            {
                this.status = ConnectionStatus.Offline;
                Logger.Add("FieldNET " + request.Resource + ": " + response.ErrorMessage, LoggingTraceListener.LogLevel.Debug);
                return null;
            }

            this.status = ConnectionStatus.Online;
            int code = (int)response.StatusCode;
            if ((code >= 200 && code < 300) || Array.IndexOf(accepted, response.StatusCode) >= 0)
            {
                return response;
            }
            Logger.Add("FieldNET " + request.Resource + ": HTTP " + code, LoggingTraceListener.LogLevel.Warning);
            return null;
        }

        #endregion
    }
}
