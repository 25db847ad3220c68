/*
 * Drives an irrigator's valve-node network from a 100 ms timer. Each tick drains replies from the
 * I/O board into node and irrigator state and rebuilds the status messages. Unless paused, the
 * tick then sends one queued command, re-evaluates plan and mode from the I/O inputs, runs the
 * handler for the current State and applies state transitions. SendNextCommand walks the node list
 * sending rates, PWM periods or voltage requests, and interleaves GPS reads whose replies feed
 * CalculateABpositions and UpdateRates. Settings are saved to and restored from a stateData XML
 * document, and plans are found in per-plan folders under StoragePath. Construct the object and
 * then call Start; Dispose stops the timer before releasing the board, the remote client and the
 * router.
 */
using RestSharp.Validation;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using TALVIDEX.Units;
using TALVIDEX.Common;
using TALVIDEX.Common.GIS.Objects;
using TALVIDEX.Common.GIS;
using TALVIDEX.VRI.ApplicationPlan;
using TALVIDEX.VRI.RtuRouter;
using TALVIDEX.VRI;

namespace TALVIDEX.VRI
{
    /// <summary>
    /// Owns the single Irrigator and all timer-driven processing. DefinitionManager and IOmatrix
    /// are handed this instance, so its public fields also serve as shared configuration.
    /// </summary>
    public class StateMachine : IDisposable
    {
        /// <summary>
        /// Created once in the constructor and not reassigned here. The timer passes this same
        /// object to vriTimerCallback as its state argument.
        /// </summary>
        private Irrigator irrigator;

        //pivot setup stuff
        public TALVIDEX.Units.UnitConverter.Units units = new TALVIDEX.Units.UnitConverter.Units();

        /// <summary>
        /// Starts true, so the timer's state processing does nothing until Start clears it. Replies
        /// and status messages are still handled while paused.
        /// </summary>
        private Boolean paused = true;

        /// <summary>
        /// Calls vriTimerCallback every 100 ms after a 10 ms delay once Start runs. It is null
        /// before Start and after Dispose.
        /// </summary>
        private Timer mainTimer;

        /// <summary>
        /// Both LoadDefinition overloads set this to the result of the latest load attempt.
        /// </summary>
        public Boolean definitionLoaded = false;

        /// <summary>
        /// CheckMode runs this plan when neither the chemigation nor the effluent input is on. It
        /// is also written out as planName.
        /// </summary>
        public BaseApplicationPlan normalPlan;

        /// <summary>
        /// CheckMode loads this plan while the effluent input is on and chemigation is not. When it
        /// is null, that branch is skipped and the normal plan is used.
        /// </summary>
        public BaseApplicationPlan effluentPlan;

        /// <summary>
        /// Has top priority in CheckMode while the chemigation input is on. When it is null, that
        /// branch is skipped.
        /// </summary>
        public BaseApplicationPlan chemigationPlan;

        /// <summary>
        /// Records which of the three plans CheckMode selected last.
        /// </summary>
        public PlanMode planMode;

        /// <summary>
        /// When true, CheckMode runs every 5 ticks instead of every 21.
        /// </summary>
        private Boolean testMode = false;

        public Boolean enableRemoteControl = true;

        public Boolean enableReporting = true;

        public Boolean conserveDataUser = true;

        public Boolean conserveDataForce = true;

        /// <summary>
        /// UpdateAvailablePlans replaces this list as a whole each time it rescans the plan
        /// folders.
        /// </summary>
        public List<BaseApplicationPlan> availablePlans = new List<BaseApplicationPlan>();

        /// <summary>
        /// Prefix for every file path built here. It is joined by plain concatenation, so it must
        /// end with a backslash for names such as Plans\settings.xml to land inside it.
        /// </summary>
        public String StoragePath = "\\";

        /// <summary>
        /// UpdateStatusMessages clears and refills this list on every tick while holding
        /// messageLock.
        /// </summary>
        public List<StatusMessage> statusMessages = new List<StatusMessage>();

        /// <summary>
        /// Serial link to the I/O board: commands go out through it and replies are drained from
        /// its data queue. Dispose sets it to null.
        /// </summary>
        public IoBoardController IOControl;
        public RtuRouter.RtuRouter rtu_router;
        public IPhysicalController physical_controller;

        private bool _disposed = false;

        /// <summary>
        /// Used to build rtu_router in the constructor. LoadFromXmlDoc may replace this address and
        /// the port, then push both to the router with SetAddress.
        /// </summary>
        public String RtuSocketAddress = "app.myfieldnet.com";
        public int RtuSocketPort = Constants.RTUSOCKETPORT_DEFAULT;

        public string FieldNETApiAddress = "https://app.myfieldnet.com:7002";

        /// <summary>
        /// While true, SendNextCommand sends nothing. CheckNodesConnected holds it for the duration
        /// of its burst of availability queries.
        /// </summary>
        private Boolean pauseSending = false;
        /// <summary>
        /// Gives access to the board's running, irrigating, chemigate, effluent, field-plus,
        /// pressure and travel-speed inputs, plus the end-gun and speed outputs. It is created only
        /// after the definition has loaded.
        /// </summary>
        public IOmatrix iomatrix;

        public FieldNETClient fieldnetClient;

        /// <summary>
        /// Replaced by deserialisation only when settings are loaded with loadIOSettings set to
        /// true.
        /// </summary>
        public IOsettings iosettings = new IOsettings();

        /// <summary>
        /// The order here matters. The board is initialised first, then the router is built with
        /// the default address, then the definition is loaded, falling back to the .o copy if the
        /// main file fails. Only after that are iomatrix and the client created.
        /// </summary>
        public StateMachine(String storagePath, IoBoardController ioControl)
        {
            StoragePath = storagePath;
            irrigator = new Irrigator();

            IOControl = ioControl;

            if (IOControl != null)
            {
                IOControl.Initialise();
            }

            // Baud rate handed to the router.
            int bd = 9600;

            rtu_router = new RtuRouter.RtuRouter(RtuSocketAddress, RtuSocketPort, 1, bd);

            if (!LoadDefinition())
            {
                LoadDefinition(StoragePath + "Plans\\definition.vridef.o");
            }

            iomatrix = new IOmatrix(this);

            // The client is created here only if it is still unset after the definition load.
            if (fieldnetClient == null)
            {
                fieldnetClient = new FieldNETClient(this);
            }
        }

        /// <summary>
        /// Starts the router, clears paused and only then creates the timer, so the very first tick
        /// already sees paused as false.
        /// </summary>
        public void Start()
        {
            rtu_router.Start();
            paused = false;
            TimerCallback tcb = vriTimerCallback;
            mainTimer = new Timer(tcb, irrigator, 10, 100);
            fieldnetClient.Start();
        }

        /// <summary>
        /// On the finalizer path no managed member is touched; Dispose(false) only sets the
        /// disposed flag.
        /// </summary>
        ~StateMachine()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // Tell garbage collector to ignore finalizer (since we've already cleaned up).
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Repeat calls do nothing because of _disposed. The timer is stopped with Change before
        /// being disposed, so no new tick is scheduled while the board, client and router are
        /// released.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            if (disposing)
            {
                if (mainTimer != null)
                {
                    mainTimer.Change(Timeout.Infinite, Timeout.Infinite);
                    mainTimer.Dispose();
                    mainTimer = null;
                }

                // Nulling IOControl ends the loop in ProcessReplyData, which checks it for null
                // before each read.
                if (IOControl != null)
                { 
                    IOControl.Dispose();
                    IOControl = null;
                }

                if (fieldnetClient != null)
                {
                    fieldnetClient.Dispose();
                }

                if (rtu_router != null)
                {
                    rtu_router.Dispose();
                }
            }

            _disposed = true;
        }

        public Irrigator Irrigator
        {
            get
            {
                return this.irrigator;
            }
        }

        public Boolean Paused
        {
            get
            {
                return this.paused;
            }

            set
            {
                this.paused = value;
            }
        }

        public Boolean TestMode
        {
            get
            {
                return this.testMode;
            }

            set
            {
                this.testMode = value;
            }
        }

        /// <summary>
        /// When true, CheckState moves to Running without waiting for enough nodes to join.
        /// </summary>
        public Boolean Simulating { get; set; }

        /// <summary>
        /// Reads straight from IOControl, so it throws NullReferenceException once Dispose has
        /// nulled the board.
        /// </summary>
        public int SerialQueueSize
        {
            get
            {
                return IOControl.GetDataQueueLength();
            }
        }

        /// <summary>
        /// Null when there is no irrigator; otherwise the irrigator's current plan, which may
        /// itself be null.
        /// </summary>
        public BaseApplicationPlan CurrentRunningPlan
        {
            get
            {
                if (this.irrigator != null)
                {
                    return this.irrigator.currentPlan;
                }
                return null;
            }
        }

        /// <summary>
        /// Leaves iosettings unchanged. Returns false if the file cannot be read or parsed.
        /// </summary>
        public Boolean LoadSettings(String xmlFilePath)
        {
            return LoadFromXML(xmlFilePath, false);
        }

        public Boolean LoadSettings(String xmlFilePath, Boolean loadIOSettings)
        {
            return LoadFromXML(xmlFilePath, loadIOSettings);
        }

        /// <summary>
        /// If the irrigator accepts the plan, the state machine restarts at SetupRunOnce, settings
        /// are saved, rates are recalculated and the remote client is asked for a static update.
        /// Returns false if the irrigator rejects the plan or does not exist.
        /// </summary>
        public Boolean ChangeIrrigatorPlan(BaseApplicationPlan plan)
        {
            if (this.irrigator != null)
            {
                if (this.irrigator.ChangePlan(plan))
                {
                    // After this restart the next ticks stop travel (ProcessRunOnce), then pass
                    // back through Idle and Initialise before reaching Running.
                    this.irrigator.runtime.state = State.SetupRunOnce;
                    SaveSettingsXML();
                    UpdateRates(irrigator);

                    fieldnetClient.ForceOutOfBandStaticUpdate();

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Ignores a null plan and discards the result of ChangeIrrigatorPlan.
        /// </summary>
        public void ReloadPlan(BaseApplicationPlan plan)
        {
            if (plan != null)
            {
                ChangeIrrigatorPlan(plan);
            }
        }

        /// <summary>
        /// Changes the mode without resetting state. Rates are then recalculated and the client
        /// notified under the new mode.
        /// </summary>
        public void ChangeIrrigatorMode(IrrigatorMode mode)
        {
            if (this.irrigator != null)
            {
                this.irrigator.runtime.mode = mode;
                UpdateRates(irrigator);

                fieldnetClient.ForceOutOfBandStaticUpdate();
            }
        }

        /// <summary>
        /// Prevents overlapping ticks: a tick that finds the lock held is skipped entirely, not
        /// queued.
        /// </summary>
        Object processingTimerLock = new Object();

        private void vriTimerCallback(Object ob)
        {
            if (Monitor.TryEnter(processingTimerLock))
            {
                try
                {
                    Irrigator irrigator = (Irrigator)ob;

                    ProcessReplyData(irrigator);

                    UpdateStatusMessages();

                    if (!this.paused)
                    {
                        // Sends one command every third tick, which is about every 300 ms.
                        this.sendCnt++;
                        if (this.sendCnt > 2)
                        {
                            this.sendCnt = 0;
                            this.SendNextCommand();
                        }

                        // With no nodes the machine is held in SetupRunOnce, unless a manual plan
                        // is active or the irrigator is a lateral monitor.
                        if (irrigator.nodes.Count == 0)
                        {
                            if (irrigator.currentPlan == null || irrigator.currentPlan.GetType() != typeof(ManualApplicationPlan))
                            {
                                if (irrigator.Type != IrrigatorType.LateralMonitor)
                                {
                                    this.ChangeState(irrigator, State.SetupRunOnce);
                                }
                            }
                        }

                        // CheckMode runs once the counter exceeds this limit: every 21 ticks
                        // (about 2.1 s), or every 5 ticks in test mode.
                        int reloadCount = 20;

                        if (this.TestMode)
                        {
                            reloadCount = 4;
                        }

                        this.checkModeCounter++;
                        if (this.checkModeCounter > reloadCount)
                        {
                            this.checkModeCounter = 0;
                            this.CheckMode(irrigator);
                        }

                        // Runs the handler for the current state. Any state value not listed is
                        // reset to SetupRunOnce.
                        switch (irrigator.runtime.state)
                        {
                            case State.SetupRunOnce:
                                this.ProcessRunOnce(irrigator);
                                break;
                            case State.Idle:
                                this.ProcessIdle(irrigator);
                                break;
                            case State.Manual:
                                this.ProcessManual(irrigator);
                                break;
                            case State.Initialise:
                                this.ProcessInitialise(irrigator);
                                break;
                            case State.Running:
                                this.ProcessRunning(irrigator);
                                break;
                            default:
                                irrigator.runtime.state = State.SetupRunOnce;
                                break;
                        }

                        // Table sizes are requested on every unpaused tick. CheckState applies
                        // transitions after the handler has run, so a new state's handler first
                        // runs on the next tick.
                        GetTableSizes();
                        CheckState(irrigator);
                    }
                }
                finally
                {
                    Monitor.Exit(processingTimerLock);
                }
            }
        }

        /// <summary>
        /// Tick counters: each fires when it exceeds its limit and then restarts at 0, so a limit
        /// of N means every N+1 ticks.
        /// </summary>
        private Int32 checkModeCounter = 0;
        private Int32 initialiseCounter = 0;
        private Int32 sendCnt = 0;
        /// <summary>
        /// Selects the kind of frame SendNextCommand sends on the current pass through the nodes.
        /// It cycles through 0 to 6.
        /// </summary>
        public Int32 sendMode = 0;

        /// <summary>
        /// Runs on every tick spent in SetupRunOnce and keeps travel stopped.
        /// </summary>
        public void ProcessRunOnce(Irrigator ir)
        {
            SetTravelSpeed(0.0d);
        }

        private Int32 idleCounter = 0;

        /// <summary>
        /// Every 31 ticks this refreshes table sizes and node availability and sets the average
        /// flow rate to zero.
        /// </summary>
        public void ProcessIdle(Irrigator ir)
        {
            this.idleCounter++;
            if (this.idleCounter > 30)
            {
                idleCounter = 0;
                GetTableSizes();
                CheckNodesConnected();
                ir.runtime.currentAverageFlowRate = 0;
            }
        }

        /// <summary>
        /// Starts above its limit so the first Manual tick acts immediately.
        /// </summary>
        private Int32 manualCounter = 1000;

        /// <summary>
        /// Every 51 ticks this broadcasts the maximum value of 10000 for all four groups. It
        /// mirrors that value into every local group and zeroes each node's PWM frequency.
        /// </summary>
        public void ProcessManual(Irrigator ir)
        {
            this.manualCounter++;
            if (this.manualCounter > 50)
            {
                manualCounter = 0;

                BroadcastSetRate(10000, 10000, 10000, 10000);

                foreach (Node node in this.irrigator.nodes)
                {
                    foreach (SprinklerGroup group in node.sprinklerGroups)
                    {
                        group.ApplicationRate = 100.0d; //100.0 mm/hr - whatever
                        group.ApplicationValue = 10000;
                    }
                    node.PwmFrequency = 0.0d;
                }

                CheckNodesConnected();
                ir.runtime.currentAverageFlowRate = 0;
            }
        }

        /// <summary>
        /// Starts above 100 so GPS is polled on the first Initialise tick.
        /// </summary>
        private Int32 initGpsCounter = 105;

        /// <summary>
        /// Every 101 ticks this asks the nodes for GPS fixes, broadcasts a randomise command and
        /// refreshes availability. Every 51 ticks it logs the state and the network size.
        /// </summary>
        public void ProcessInitialise(Irrigator ir)
        {
            this.initGpsCounter++;
            if (this.initGpsCounter > 100)
            {
                this.initGpsCounter = 0;
                GetAllGpsPositions(ir);
                BroadcastRandomise();
                LogNodesConnected();
                this.CheckNodesConnected();
            }

            this.initialiseCounter++;
            if (this.initialiseCounter > 50)
            {
                this.initialiseCounter = 0;
                Logger.Add("State:" + ir.runtime.state + " Nodes:" + ir.runtime.NetworkSize, LoggingTraceListener.LogLevel.Info);
            }
        }

        /// <summary>
        /// Both counters start high, so the first Running tick logs, saves and recalculates
        /// frequencies at once.
        /// </summary>
        private Int32 runningCounter2 = 60000;
        private Int32 runningCounter3 = 60000;

        /// <summary>
        /// Every 43 ticks this logs and re-checks the nodes and saves settings. Every 3001 ticks
        /// (about five minutes at 100 ms) it recalculates PWM frequencies.
        /// </summary>
        public void ProcessRunning(Irrigator ir)
        {
            this.runningCounter2++;
            if (this.runningCounter2 > 42)
            {
                this.runningCounter2 = 0;
                LogNodesConnected();
                this.CheckNodesConnected();
                this.SaveSettingsXML();
                Logger.Add("State:" + ir.runtime.state + " Nodes:" + ir.runtime.NetworkSize, LoggingTraceListener.LogLevel.Debug);
            }
            this.runningCounter3++;
            if (this.runningCounter3 > 3000)
            {
                this.runningCounter3 = 0;
                ir.CalculateFrequencies();
            }

        }

        /// <summary>
        /// Applies transitions after the state handler has run. Several checks can fire in one call
        /// and a later ChangeState overrides an earlier one; for example, in Idle the running input
        /// wins over a manual plan.
        /// </summary>
        private void CheckState(Irrigator ir)
        {
            State state = ir.runtime.state;

            switch (state)
            {
                case State.SetupRunOnce:
                    // Leaves SetupRunOnce as soon as at least one node is known.
                    if (ir.nodes.Count > 0)
                    {
                        this.ChangeState(ir, State.Idle);
                    }
                    else
                    {
                        return;
                    }
                    break;
                case State.Idle:
                    if (ir.currentPlan != null && ir.currentPlan.GetType() == typeof(ManualApplicationPlan))
                    {
                        this.ChangeState(ir, State.Manual);
                    }

                    // The running input from iomatrix is what moves the machine from Idle into the
                    // Initialise phase.
                    if (this.iomatrix.GetRunningStatus())
                    {
                        this.ChangeState(ir, State.Initialise);
                    }
                    else
                    {
                        return;
                    }
                    break;
                case State.Manual:
                    if (ir.currentPlan != null && ir.currentPlan.GetType() != typeof(ManualApplicationPlan))
                    {
                        this.ChangeState(ir, State.Idle);
                    }
                    else
                    {
                        return;
                    }
                    break;
                case State.Initialise:
                    if (ir.currentPlan != null && ir.currentPlan.GetType() == typeof(ManualApplicationPlan))
                    {
                        this.ChangeState(ir, State.Manual);
                    }
                    if (!this.iomatrix.GetRunningStatus())
                    {
                        this.ChangeState(ir, State.Idle);
                    }

                    // The required node count is the total minus a quarter, using integer
                    // division. For example, 10 nodes gives 10 - 2 = 8, and 3 nodes gives 3 - 0 =
                    // 3.
                    int size = ir.nodes.Count - ir.nodes.Count / 4;

                    // A lateral monitor needs no joined nodes, because NetworkSize >= 0 always
                    // passes.
                    if (ir.Type == IrrigatorType.LateralMonitor)
                    {
                        size = 0;
                    }

                    // This test runs even after the checks above have set Manual or Idle, so it
                    // can still move the state to Running in the same call.
                    if (ir.runtime.NetworkSize >= size || this.Simulating)
                    {
                        this.ChangeState(ir, State.Running);
                    }
                    else
                    {
                        return;
                    }
                    break;
                case State.Running:
                    if (ir.currentPlan != null && ir.currentPlan.GetType() == typeof(ManualApplicationPlan))
                    {
                        this.ChangeState(ir, State.Manual);
                    }
                    if (!this.iomatrix.GetRunningStatus())
                    {
                        this.ChangeState(ir, State.Idle);
                    }

                    int size2 = ir.nodes.Count - ir.nodes.Count / 4;

                    if (ir.Type == IrrigatorType.LateralMonitor)
                    {
                        size2 = 0;
                    }

                    // Too few nodes sends the machine back to Initialise by direct assignment,
                    // which skips ChangeState's CalculateFrequencies. Frequencies are recalculated
                    // when Running is entered again.
                    if (ir.runtime.NetworkSize < size2 && !this.Simulating)
                    {
                        ir.runtime.state = State.Initialise;
                    }
                    break;
            }
        }

        /// <summary>
        /// Applies the side effects of a transition. Entering Initialise recalculates frequencies,
        /// and entering Running first broadcasts randomise and then recalculates them. Other states
        /// are set as given.
        /// </summary>
        private void ChangeState(Irrigator ir, State state)
        {
            switch (state)
            {
                case State.SetupRunOnce:
                    ir.runtime.state = State.SetupRunOnce;
                    break;

                case State.Idle:
                    ir.runtime.state = State.Idle;
                    break;

                case State.Initialise:
                    ir.CalculateFrequencies();
                    ir.runtime.state = State.Initialise;
                    break;

                case State.Manual:
                    ir.runtime.state = State.Manual;
                    break;

                case State.Running:
                    BroadcastRandomise();
                    ir.CalculateFrequencies();
                    ir.runtime.state = State.Running;
                    break;
            }
        }

        /// <summary>
        /// Periodic re-evaluation. It reads pressure, chooses the plan from the chemigate and
        /// effluent inputs, collects active field-plus inputs and picks the irrigator mode. It then
        /// drives both end guns and, in Running or Initialise, sets the travel speed.
        /// </summary>
        private void CheckMode(Irrigator ir)
        {
            // Fixed reference point that the B position is compared against below.
            Point br = new Point(1502598.0 - 0.3, 5130036.0 + 0.0239);
            // Converts currentAngle from radians to degrees and takes 630 minus it. An angle of 0
            // gives 630, wrapped to 270; an angle of pi gives 450, wrapped to 90.
            double angleInDegrees = 630.0 - ir.runtime.currentAngle * 180.0 / System.Math.PI;

            // Each of these checks adds or subtracts 360 at most once.
            if (angleInDegrees < 0.0)
            {
                angleInDegrees = angleInDegrees + 360.0;
            }
            if (angleInDegrees > 360.0)
            {
                angleInDegrees = angleInDegrees - 360.0;
            }

            //limit to 0 - 360
            if (angleInDegrees > 360.0)
            {
                angleInDegrees = angleInDegrees - 360.0;
            }
            ir.runtime.currentPressure = this.iomatrix.GetPressureValue();

            // Plan priority is chemigation, then effluent, then normal. A plan is loaded only when
            // it differs from the running plan, and loading it restarts the state machine at
            // SetupRunOnce.
            if (this.iomatrix.GetChemigateState() == InputState.On && this.chemigationPlan != null)
            {
                this.planMode = PlanMode.Chemigate;

                if (this.CurrentRunningPlan != this.chemigationPlan)
                {
                    this.loadPlan(this.chemigationPlan);
                }
            }
            else
            {
                if (this.iomatrix.GetEffluentState() == InputState.On && this.effluentPlan != null)
                {
                    this.planMode = PlanMode.Effluent;

                    if (this.CurrentRunningPlan != this.effluentPlan)
                    {
                        this.loadPlan(this.effluentPlan);
                    }
                }
                else
                {
                    this.planMode = PlanMode.Normal;

                    // If normalPlan is null, loadPlan returns false and the running plan stays in
                    // place.
                    if (this.CurrentRunningPlan != this.normalPlan)
                    {
                        this.loadPlan(this.normalPlan);
                    }
                }
            }

            // Only inputs whose field-plus configuration is enabled count. The new list replaces
            // the previous one on every run.
            List<FieldPlusType> fieldPlus = new List<FieldPlusType>();

            if (ir.fieldPlus1.Enabled && this.iomatrix.GetFieldPlus1() == InputState.On)
            {
                fieldPlus.Add(FieldPlusType.FieldPlus1);
            }

            if (ir.fieldPlus2.Enabled && this.iomatrix.GetFieldPlus2() == InputState.On)
            {
                fieldPlus.Add(FieldPlusType.FieldPlus2);
            }

            if (ir.fieldPlus3.Enabled && this.iomatrix.GetFieldPlus3() == InputState.On)
            {
                fieldPlus.Add(FieldPlusType.FieldPlus3);
            }

            if (ir.fieldPlus4.Enabled && this.iomatrix.GetFieldPlus4() == InputState.On)
            {
                fieldPlus.Add(FieldPlusType.FieldPlus4);
            }

            this.irrigator.runtime.fieldPlusActive = fieldPlus;

            // Pivot unless the I/O mode input reports lateral. Centre, Lateral and LateralMonitor
            // irrigator types override that input.
            bool isPivot = this.iomatrix.GetIrrigatorMode() == IrrigatorMode.Lateral ? false : true;

            if (ir.Type == IrrigatorType.Centre)
            {
                isPivot = true;
            }

            if (ir.Type == IrrigatorType.Lateral || ir.Type == IrrigatorType.LateralMonitor)
            {
                isPivot = false;
            }

            // Mode priority is reverse pivot first: the B position lies within 25 units of br and
            // the angle lies strictly between 13 and 220 degrees. Next comes field-plus if any
            // field-plus input is active, then pivot or lateral. ChangeIrrigatorMode is only
            // called when the mode actually changes.
            if (TALVIDEX.Common.GIS.Functions.distance(ir.runtime.currentBPosition, br) < 25 && angleInDegrees > 13 && angleInDegrees < 220)
            {
                if (ir.runtime.mode != IrrigatorMode.ReversePivot)
                {
                    this.ChangeIrrigatorMode(IrrigatorMode.ReversePivot);
                }
            }
            else if (irrigator.runtime.fieldPlusActive.Count > 0)
            {
                if (ir.runtime.mode != IrrigatorMode.FieldPlus)
                {
                    this.ChangeIrrigatorMode(IrrigatorMode.FieldPlus);
                }
            }
            else
            {
                if (isPivot)
                {
                    if (ir.runtime.mode != IrrigatorMode.Pivot)
                    {
                        this.ChangeIrrigatorMode(IrrigatorMode.Pivot);
                    }
                }
                else if (ir.runtime.mode != IrrigatorMode.Lateral)
                {
                    this.ChangeIrrigatorMode(IrrigatorMode.Lateral);
                }
            }

            // travelSpeed is 60 on every path and is used only in the log line.
            double travelSpeed = 60;

            double actualTSpeed = 0.0d;

            // End gun 1 is forced on when it has no configuration. When enabled it follows
            // OutputOn; when disabled it takes DefaultState.
            if (this.irrigator.endGun1 != null)
            {
                if (this.irrigator.endGun1.Enabled)
                {
                    if (this.irrigator.endGun1.OutputOn)
                    {
                        this.SetEndgun1(true);
                    }
                    else
                    {
                        this.SetEndgun1(false);
                    }
                }
                else
                {
                    this.SetEndgun1(this.irrigator.endGun1.DefaultState);
                }
            }
            else
            {
                this.SetEndgun1(true);
            }

            // End gun 2 follows the same rules as end gun 1.
            if (this.irrigator.endGun2 != null)
            {
                if (this.irrigator.endGun2.Enabled)
                {
                    if (this.irrigator.endGun2.OutputOn)
                    {
                        this.SetEndgun2(true);
                    }
                    else
                    {
                        this.SetEndgun2(false);
                    }
                }
                else
                {
                    this.SetEndgun2(this.irrigator.endGun2.DefaultState);
                }
            }
            else
            {
                this.SetEndgun2(true);
            }

            // Pivot, field-plus and lateral modes use the B-end speed, and reverse pivot uses the
            // A-end speed. A percent-based plan or dry running forces a value of 1.0.
            if (ir.runtime.state == State.Running || ir.runtime.state == State.Initialise)
            {
                if (ir.runtime.mode == IrrigatorMode.Pivot || ir.runtime.mode == IrrigatorMode.FieldPlus || ir.runtime.mode == IrrigatorMode.Lateral)
                {
                    travelSpeed = 60;
                    actualTSpeed = ir.runtime.currentBspeed;
                }
                else if (ir.runtime.mode == IrrigatorMode.ReversePivot)
                {
                    travelSpeed = 60;
                    actualTSpeed = ir.runtime.currentAspeed;
                }

                if (ir.currentPlan != null)
                {
                    if (ir.currentPlan.ApplicationType == ApplicationType.VRI_Percent_Based || !this.iomatrix.GetIrrigatingStatus())
                    {
                        travelSpeed = 60;
                        actualTSpeed = 1.0;
                    }
                }

                // In Initialise a zero speed is not sent, so travel is not stopped there. In
                // Running any value, including 0, is sent.
                if (ir.runtime.state != State.Initialise || actualTSpeed != 0.0)
                {
                    this.SetTravelSpeed(actualTSpeed);
                }
            }

            // The mode and direction in this log line come from IOControl directly, not from
            // iomatrix.
            Logger.Add("Mode:" + ir.runtime.mode + " Speed:" + actualTSpeed.ToString("0.0") + "/" + travelSpeed + " Mode:" + this.IOControl.GetIrrigatorMode() + " Direction:" + this.IOControl.GetTravelDirection(), LoggingTraceListener.LogLevel.Debug);
        }

        /// <summary>
        /// Held while statusMessages is cleared and rebuilt.
        /// </summary>
        private Object messageLock = new Object();

        /// <summary>
        /// Rebuilds the messages on every tick from the irrigating input, panel and board
        /// availability, the plan type and the age of the client's stored records.
        /// </summary>
        public void UpdateStatusMessages()
        {
            lock (this.messageLock)
            {
                //check for various conditions
                this.statusMessages.Clear();

                //check if the traveling is controlled
                if (!this.iomatrix.GetIrrigatingStatus())
                {
                    //add the status message saying the speed is not controlled when the irrigator is running dry
                    this.statusMessages.Add(new StatusMessage("Speed is not controlled when irrigator is running Dry", StatusMessageType.Notice));
                }

                // The panel warning applies only when the I/O settings say a pivot controller is
                // in use.
                if (this.iosettings.IsUsingPivotController && (this.rtu_router != null) && !this.rtu_router.Available)
                {
                    this.statusMessages.Add(new StatusMessage("Irrigator Panel not connected!", StatusMessageType.Warning));
                }

                if (!this.IOControl.Available)
                {
                    this.statusMessages.Add(new StatusMessage("I/O Board not connected!", StatusMessageType.Error));
                }

                if ((this.irrigator != null) && (this.irrigator.currentPlan != null) && (this.irrigator.currentPlan.ApplicationType == ApplicationType.VRI_Percent_Based))
                {
                    this.statusMessages.Add(new StatusMessage("Speed is not controlled when irrigator is running a percent-based plan.", StatusMessageType.Notice));
                }

                // Age of the oldest stored status record. The two warnings appear only while the
                // client is offline and past half the retention period; with a MaxStatusAge of 30
                // days they start after 15 days.
                TimeSpan sinceOldest = DateTime.Now - fieldnetClient.FindOldestStatus();

                if ((fieldnetClient.Status != FieldNETClient.ConnectionStatus.Online) && (sinceOldest.TotalDays > 0.5 * fieldnetClient.MaxStatusAge.TotalDays))
                {
                    this.statusMessages.Add(new StatusMessage("FieldNET connection has been down for " + Math.Round(sinceOldest.TotalDays) + " days", StatusMessageType.Warning));
                    this.statusMessages.Add(new StatusMessage("Irrigation records are deleted after " + Math.Round(fieldnetClient.MaxStatusAge.TotalDays) + " days", StatusMessageType.Warning));
                }
            }
        }

        /// <summary>
        /// Drains every queued reply from the board and dispatches on the command byte. Each case
        /// checks the payload length before reading, and a reply with an unexpected length is
        /// dropped without notice.
        /// </summary>
        public void ProcessReplyData(Irrigator ir)
        {
            // One buffer is reused for every reply, so bytes beyond the current payload keep
            // values from earlier, longer replies; the handlers check len for this reason. A
            // payload longer than 300 bytes makes CopyTo throw.
            Byte[] data = new Byte[300];

            while (this.IOControl != null && this.IOControl.GetDataQueueLength() > 0)
            {
                Command command = this.IOControl.GetDataQueueNext();

                if (command != null)
                {
                    command.data.CopyTo(data, 0);
                    byte c = command.command;
                    int len = command.data.Length;
                    switch (c)
                    {
                        // table sizes response.
                        case (byte)Constants.NetworkFunctions.REPLY_NETWORKTABLESIZES:
                            // The routing table size is big-endian in bytes 0 and 1 (0x01, 0x2C
                            // gives 300). Byte 2 is the neighbour table size.
                            if (len == 3)
                            {
                                ir.runtime.routingTableSize = data[0] * 256 + data[1];
                                ir.runtime.neighbourTableSize = data[2];
                            }
                            break;
                        // gps response
                        case (byte)Constants.NetworkFunctions.REPLY_INFO_GPS_AND_SRC:
                            // Payload length selects the format: 17 bytes is the single-precision
                            // layout and 25 bytes is the double-precision one.
                            if (len == 17)
                            {
                                this.ProcessGpsInfoAndSource(ir, data);
                            }
                            else if (len == 25)
                            {
                                this.ProcessGpsInfoAndSourceNew(ir, data);
                            }
                            break;
                        // Controller availability reply
                        case (byte)Constants.ControllerFunctions.COORD_REPLY_ADDRESS_AVAIL:
                            // Byte 0 is a flag and bytes 1 to 8 are the node MAC. A flag of 128 or
                            // more (high bit set) marks the node available; anything lower marks
                            // it unavailable.
                            if (len == 9)
                            {
                                byte[] macBytes = new byte[8];
                                for (int i2 = 1; i2 < 9; i2++)
                                {
                                    macBytes[i2 - 1] = data[i2];
                                }

                                MAC mac = new MAC();
                                mac.MACbytes = macBytes;

                                Node node = this.irrigator.FindNode(mac);
                                if (node != null)
                                {
                                    if (data[0] > 127)
                                    {
                                        node.Available = true;
                                    }
                                    else
                                    {
                                        node.Available = false;
                                    }
                                }
                            }

                            break;
                        // Controller state change reply
                        case 0x36:
                            break;
                        // Data ack reply
                        case (byte)Constants.ControllerFunctions.COORD_REPLY_DATA_ACK:
                            // The 8-byte payload is the MAC of the node that sent the
                            // acknowledgement.
                            if (len == 8)
                            {
                                byte[] macBytes = new byte[8];
                                for (int i2 = 0; i2 < 8; i2++)
                                {
                                    macBytes[i2] = data[i2];
                                }

                                ProcessDataAck(ir, macBytes);
                            }
                            break;
                        // Accept group application rates reply
                        case 0x80:
                            if (len == 11)
                            {
                            }
                            break;
                        // Get Node node parameters reply
                        case (byte)Constants.NetworkFunctions.REPLY_INFO_VOLTAGE:
                            // Bytes 0 to 7 are the MAC and bytes 8 and 9 are a big-endian value in
                            // hundredths. For example, 0x04, 0xB0 gives 1200, stored as 12.00.
                            if (len == 10)
                            {
                                int size = data[8] * 256 + data[9];
                                byte[] macBytes = new byte[8];
                                for (int i2 = 0; i2 < 8; i2++)
                                {
                                    macBytes[i2] = data[i2];
                                }

                                MAC mac = new MAC();
                                mac.MACbytes = macBytes;

                                Node node = this.irrigator.FindNode(mac);
                                if (node != null)
                                {
                                    node.Voltage = ((double)size / 100);
                                }
                            }
                            break;
                        // Any other reply is logged at Info level and discarded.
                        default:
                            Logger.Add("Unknown command: " + c, LoggingTraceListener.LogLevel.Info);
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Process GPS information from a node - new version with doubles for position.
        /// </summary>
        /// <param name="ir">Irrigator object</param>
        /// <param name="data">data recieved</param>
        private void ProcessGpsInfoAndSourceNew(Irrigator ir, Byte[] data)
        {
            // Payload layout: bytes 0 to 7 are latitude and bytes 8 to 15 longitude, as big-endian
            // doubles in radians. Byte 16 is quality and bytes 17 to 24 are the node MAC.
            MAC m = new MAC();
            m.MACbytes = new byte[8];

            for (int i = 0; i < 8; i++)
            {
                m.MACbytes[i] = data[i + 17];
            }

            Node node = ir.FindNode(m);

            Point p = new Point();
            Byte[] buffer = new byte[16];
            // Reversing all 16 bytes converts each big-endian double to BitConverter's order on a
            // little-endian host and also swaps the two values. As a result, buffer offset 8 holds
            // latitude and offset 0 holds longitude.
            for (int n = 0; n < 16; n++)
            {
                buffer[n] = data[15 - n];
            }

            p = new Point();
            p.Latitude = BitConverter.ToDouble(buffer, 8);
            // Multiplying by 180/pi converts radians to degrees; for example, 0.5 rad gives about
            // 28.6479 degrees.
            p.Latitude *= 57.29577951308232d;
            p.Longitude = BitConverter.ToDouble(buffer, 0);
            p.Longitude *= 57.29577951308232d;
            p.dValue = (int)data[16];
            p.time = DateTime.Now;

            if (this.irrigator != null)
            {
                // The quality of the latest fix from any node is stored on the irrigator, even if
                // that fix is rejected below.
                this.irrigator.gpsQuality = (int)p.dValue;
            }

            // Fills Easting and Northing from the irrigator's coordinate system. The acceptance
            // test below depends on these values.
            ir.coordinateSystem.CalculateEastNorth(p);

            string gpsData = "" + DateTime.Now.ToString("HH:mm:ss.ff") + ": Rcvd GPS: Lat:" + Math.Round(p.Latitude, 5) + " Lon:" + Math.Round(p.Longitude, 5) + " Qual:" + Math.Round(p.dValue,2) + " East:" + Math.Round(p.Easting, 1) + " Nor:" + Math.Round(p.Northing, 1) + " Node:" + m;

            Console.WriteLine(gpsData);
            Logger.Add(gpsData, LoggingTraceListener.LogLevel.Info);

            // Nothing is stored when the MAC matches no node or when no plan is loaded.
            if (node != null && ir.currentPlan != null)
            {
                double dist = Functions.distance(ir.currentPlan.CentralPoint, p);
                // A fix is stored only for a known node, within 20000 units of the plan centre,
                // and with neither easting nor northing exactly 0. A rejected fix is only logged.
                if (dist < 20000 && p.Easting != 0 && p.Northing != 0)
                {
                    node.AddToGpsPositionArray(p);

                    // Rates are recalculated only when CalculateABpositions returns true.
                    if (ir.CalculateABpositions())
                    {
                        this.UpdateRates(ir);
                    }
                }
                else
                {
                    Logger.Add("Invalid gps coordinate, dist: " + dist + ", centre: " + ir.currentPlan.CentralPoint.Easting + ", " + ir.currentPlan.CentralPoint.Northing, LoggingTraceListener.LogLevel.Error);
                }
            }
        }

        /// <summary>
        /// Process GPS information from a node.
        /// </summary>
        /// <param name="ir">Irrigator object</param>
        /// <param name="data">data recieved</param>
        private void ProcessGpsInfoAndSource(Irrigator ir, Byte[] data)
        {
            // Payload layout: bytes 0 to 3 are latitude and bytes 4 to 7 longitude, as big-endian
            // floats in radians. Byte 8 is quality and bytes 9 to 16 are the node MAC.
            MAC m = new MAC();
            m.MACbytes = new byte[8];

            for (int i = 0; i < 8; i++)
            {
                m.MACbytes[i] = data[i + 9];
            }

            Node node = ir.FindNode(m);

            Point p = new Point();
            Byte[] buffer = new byte[8];
            // Reversing the 8 bytes puts latitude at buffer offset 4 and longitude at offset 0,
            // both in little-endian order.
            for (int n = 0; n < 8; n++)
            {
                buffer[n] = data[7 - n];
            }

            p = new Point();
            // Each float is converted to degrees in double arithmetic, because Math.PI promotes
            // the expression.
            p.Latitude = BitConverter.ToSingle(buffer, 4) * 180.0f / Math.PI;
            p.Longitude = BitConverter.ToSingle(buffer, 0) * 180.0f / Math.PI;
            p.dValue = (int)data[8];
            p.time = DateTime.Now;

            if (this.irrigator != null)
            {
                this.irrigator.gpsQuality = (int)p.dValue;
            }

            ir.coordinateSystem.CalculateEastNorth(p);

            string gpsData = "" + DateTime.Now.ToString("HH:mm:ss.ff") + ": Rcvd GPS: Lat:" + Math.Round(p.Latitude, 5) + " Lon:" + Math.Round(p.Longitude, 5) + " Qual:" + Math.Round(p.dValue,2) + " East:" + Math.Round(p.Easting,1) + " Nor:" + Math.Round(p.Northing, 1) + " Node:" + m;

            Console.WriteLine(gpsData);
            Logger.Add(gpsData, LoggingTraceListener.LogLevel.Info);

            // Uses the same acceptance rules as the double-precision handler, but a rejected fix
            // is not logged here.
            if (node != null && ir.currentPlan != null && Functions.distance(ir.currentPlan.CentralPoint, p) < 20000 && p.Easting != 0 && p.Northing != 0)
            {
                node.AddToGpsPositionArray(p);

                if (ir.CalculateABpositions())
                {
                    this.UpdateRates(ir);
                }
            }
        }

        /// <summary>
        /// Handle data ack.
        /// </summary>
        /// <param name="ir">Irrigator object</param>
        /// <param name="data">data recieved</param>
        private void ProcessDataAck(Irrigator ir, Byte[] data)
        {
            // Counts acknowledgements per node. A MAC that matches no node is ignored.
            MAC m = new MAC();
            m.MACbytes = new byte[8];

            for (int i = 0; i < 8; i++)
            {
                m.MACbytes[i] = data[i];
            }

            Node node = ir.FindNode(m);
            if (node != null)
            {
                node.PacketsAcked++;
            }
        }

        /// <summary>
        /// Returns 0 when there is no plan or the A speed is not positive. Otherwise it returns the
        /// iomatrix travel speed for a percent-based plan or dry running, and the calculated A
        /// speed in all other cases.
        /// </summary>
        public double GetApositionTravelSpeed()
        {
            if (this.irrigator.currentPlan != null && this.irrigator.runtime.currentAspeed > 0.0)
            {
                if (this.irrigator.currentPlan.ApplicationType == ApplicationType.VRI_Percent_Based || !this.iomatrix.GetIrrigatingStatus())
                {
                    return this.iomatrix.GetTravelSpeed();
                }
                else
                {
                    return this.irrigator.runtime.currentAspeed;
                }
            }

            return 0.0d;
        }

        /// <summary>
        /// Follows the same rules as GetApositionTravelSpeed, using the B speed.
        /// </summary>
        public double GetBpositionTravelSpeed()
        {
            if (this.irrigator.currentPlan != null && this.irrigator.runtime.currentBspeed > 0)
            {
                if (this.irrigator.currentPlan.ApplicationType == ApplicationType.VRI_Percent_Based || !this.iomatrix.GetIrrigatingStatus())
                {
                    return this.iomatrix.GetTravelSpeed();
                }
                else
                {
                    return this.irrigator.runtime.currentBspeed;
                }
            }

            return 0.0d;
        }

        /// <summary>
        /// Sets the drive speed. Uses the ADC convertor to set a proportional voltage based 
        /// on the speed of the pivot. 
        /// </summary>
        /// <param name="speed_proportion">The speed proportion; 0 means stop the pivot, 1=max speed.</param>
        public void SetTravelSpeed(Double speed_proportion)
        {
            this.iomatrix.SetTravelSpeed(speed_proportion);
        }
        
        /// <summary>
        /// Set the endgun state
        /// </summary>
        /// <param name="state">State: true to on, false to off</param>
        public void SetEndgun1(Boolean state)
        {
            this.iomatrix.SetEndGun1(state);
        }

        /// <summary>
        /// Set the endgun2 state
        /// </summary>
        /// <param name="state">State: true to on, false to off</param>
        public void SetEndgun2(Boolean state)
        {
            this.iomatrix.SetEndGun2(state);
        }

        /// <summary>
        /// Do the required processing to recalculate the application rates.
        /// </summary>
        /// <param name="ir">Irrigator.</param>
        public void UpdateRates(Irrigator ir)
        {
            // The three calculations run in a fixed order: rates, then speed, then values. Any
            // exception ends the update without logging.
            try
            {
                DateTime dt1 = DateTime.Now;
                ir.CalculateNewRates();
                DateTime dt2 = DateTime.Now;
                ir.FindNewSpeed();
                DateTime dt3 = DateTime.Now;
                ir.CalculateNewValues();
                DateTime dt4 = DateTime.Now;

                // TimeSpan.Milliseconds is only the millisecond component, so a step taking 1.2 s
                // is logged as 200 ms.
                Logger.Add("Rate calcs took " + (dt2 - dt1).Milliseconds + " ms, " + "Speed calcs took " + (dt3 - dt2).Milliseconds + " ms, " + "Value calcs took " + (dt4 - dt3).Milliseconds + " ms", LoggingTraceListener.LogLevel.Debug);
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Sends an availability query to every node. The replies arrive later through
        /// ProcessReplyData, which sets Node.Available.
        /// </summary>
        private void CheckNodesConnected()
        {
            try
            {
                this.pauseSending = true;
                foreach (Node node in this.irrigator.nodes)
                {
                    // The frame is the node's 8-byte MAC followed by a zero byte, 9 bytes in all.
                    Byte[] b = new byte[9];
                    node.GetMAC().MACbytes.CopyTo(b, 0);
                    b[8] = 0x00;

                    this.IOControl.SendCommandController((byte)Constants.ControllerFunctions.COORD_FUNC_ADDRESS_AVAIL, 9, b);
                }
                this.pauseSending = false;
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception checking connected nodes: " + e.ToString());
                Logger.Add("Exception checking connected nodes: " + e.ToString(), LoggingTraceListener.LogLevel.Error);
            }
            finally
            {
                this.pauseSending = false;
            }
        }

        private void LogNodesConnected()
        {
            // Builds a single line such as "Nd 1: Y, Nd 2: N, ", numbering nodes from 1 in list
            // order.
            string conn = "";
            int cnt = 1;
            foreach (Node node in this.irrigator.nodes)
            {
                conn += "Nd " + cnt + ": ";
                if (node.Available)
                    conn += "Y, ";
                else
                    conn += "N, ";

                cnt++;
            }

            Logger.Add(conn, LoggingTraceListener.LogLevel.Debug);
        }

        private void GetTableSizes()
        {
            try
            {
                // The reply is handled in ProcessReplyData as REPLY_NETWORKTABLESIZES. Send
                // failures are ignored.
                Byte[] b = new byte[0];
                this.IOControl.SendCommandController((byte)Constants.ControllerFunctions.COORD_FUNC_GETTABLESIZES, 0, b);
            }
            catch (Exception e)
            {
                // Do nothing
            }
        }

        public void BroadcastRandomise()
        {
            // The opcode is sent twice in a 2-byte frame to the address in m.
            MAC m = new MAC("0000000000000000");
            Byte[] b = new byte[2];
            b[0] = (byte)Constants.NetworkFunctions.COMMAND_VALVE_RANDOMISE;
            b[1] = (byte)Constants.NetworkFunctions.COMMAND_VALVE_RANDOMISE;
            this.IOControl.SendCommandNetwork(m.MACbytes, b, 2);
        }

        public void BroadcastSetFreq(ushort freq)
        {
            MAC m = new MAC("0000000000000000");
            // The frame is the opcode, the frequency's high byte, its low byte, then the opcode
            // again. For example, 1000 (0x03E8) gives middle bytes 0x03, 0xE8.
            Byte[] b = new byte[4];
            b[0] = (byte)Constants.NetworkFunctions.COMMAND_VALVE_SETFREQ;

            byte[] temp = BitConverter.GetBytes(freq);

            b[1] = temp[1];
            b[2] = temp[0];
            b[3] = (byte)Constants.NetworkFunctions.COMMAND_VALVE_SETFREQ;               

            this.IOControl.SendCommandNetwork(m.MACbytes, b, 4);
        }

        public void BroadcastSetRate(ushort rate1, ushort rate2, ushort rate3, ushort rate4)
        {
            MAC m = new MAC("0000000000000000");
            // The frame is the opcode, four rates as big-endian ushorts each clamped to 10000,
            // then the opcode again, 10 bytes in all. For example, 12000 is sent as 10000, which
            // is 0x27, 0x10.
            Byte[] b = new byte[10];
            b[0] = (byte)Constants.NetworkFunctions.COMMAND_VALVE_SETRATE;

            ushort r = rate1;
            if (r > 10000)
            {
                r = (ushort)10000;
            }

            byte[] temp = BitConverter.GetBytes(r);

            b[1] = temp[1];
            b[2] = temp[0];

            r = rate2;
            if (r > 10000)
            {
                r = (ushort)10000;
            }

            temp = BitConverter.GetBytes(r);

            b[3] = temp[1];
            b[4] = temp[0];

            r = rate3;
            if (r > 10000)
            {
                r = (ushort)10000;
            }

            temp = BitConverter.GetBytes(r);

            b[5] = temp[1];
            b[6] = temp[0];

            r = rate4;
            if (r > 10000)
            {
                r = (ushort)10000;
            }

            temp = BitConverter.GetBytes(r);

            b[7] = temp[1];
            b[8] = temp[0];

            b[9] = (byte)Constants.NetworkFunctions.COMMAND_VALVE_SETRATE;

            this.IOControl.SendCommandNetwork(m.MACbytes, b, 10);
        }

        ///<summary>
        /// Send the application rates to a node.
        /// </summary>
        /// <param name="nd">The Node to send rates to.</param>
        public void SendRates(Node nd)
        {
            // Uses the same 10-byte layout as BroadcastSetRate, filled from this node's groups.
            // Slots start at index 1 and advance by two, so at most four groups fit; null groups
            // take no slot, and unused slots stay zero.
            Byte[] frame = new Byte[10];

            int tm = 0;
            frame[tm++] = (byte)Constants.NetworkFunctions.COMMAND_VALVE_SETRATE;
            foreach (SprinklerGroup group in nd.GetSprinklers())
            {
                // tm reaches 9 after four groups, which ends the loop.
                if (tm > 8)
                {
                    break;
                }

                if (group != null)
                {
                    ushort val = group.ApplicationValue;

                    if (val > 10000)
                    {
                        val = 10000;
                    }

                    // Requires a current plan. With Simple_On_Off, any non-zero value becomes full
                    // (10000) and zero stays 0.
                    if (this.irrigator.currentPlan.ApplicationType == ApplicationType.Simple_On_Off)
                    {
                        if (val > 0)
                        {
                            val = 10000;
                        }
                        else
                        {
                            val = 0;
                        }
                    }

                    Byte[] temp = BitConverter.GetBytes(val);

                    frame[tm++] = temp[1];
                    frame[tm++] = temp[0];
                }
            }

            frame[9] = (byte)Constants.NetworkFunctions.COMMAND_VALVE_SETRATE;

            this.IOControl.SendCommandNetwork(nd.GetMAC().MACbytes, frame, 10);
        }

        /// <summary>
        /// Send the PWM frequency to a node.
        /// </summary>
        /// <param name="nd">The Node to send rates to.</param>
        public void SendFrequency(Node nd)
        {
            Byte[] frame = new Byte[4];
            // The same opcode as in BroadcastSetFreq. The value sent is PwmPeriod,
            // high byte first.
            frame[0] = (byte)Constants.NetworkFunctions.COMMAND_VALVE_SETFREQ;
            // Sends the first two bytes BitConverter returns for PwmPeriod, with temp[1] before
            // temp[0].
            Byte[] temp = BitConverter.GetBytes(nd.PwmPeriod);

            frame[1] = temp[1];
            frame[2] = temp[0];
            frame[3] = (byte)Constants.NetworkFunctions.COMMAND_VALVE_SETFREQ;
            
            this.IOControl.SendCommandNetwork(nd.GetMAC().MACbytes, frame, 4);
        }

        /// <summary>
        /// Send the request voltage command to a node.
        /// </summary>
        /// <param name="nd">The Node to send rates to.</param>
        public void SendVoltageRequest(Node nd)
        {
            // Single-byte request. The answer comes back as REPLY_INFO_VOLTAGE and sets
            // Node.Voltage.
            Byte[] frame = new Byte[1];
            frame[0] = (byte)Constants.NetworkFunctions.COMMAND_INFO_VOLTAGE;

            this.IOControl.SendCommandNetwork(nd.GetMAC().MACbytes, frame, 1);
        }

        // Request a GPS position from a node.
        public void GetGpsPosition(Node nd)
        {
            // The opcode is sent twice. The answer arrives as REPLY_INFO_GPS_AND_SRC.
            Byte[] frame = new Byte[2];
            frame[0] = (byte)Constants.NetworkFunctions.COMMAND_GPS_READ;
            frame[1] = (byte)Constants.NetworkFunctions.COMMAND_GPS_READ;

            this.IOControl.SendCommandNetwork(nd.GetMAC().MACbytes, frame, 2);
        }

        // Request a GPS position from the local board.
        public void GetLocalGpsPosition()
        {
            this.IOControl.SendCommandController(64, 0, new byte[0]);
        }

        /// <summary>
        /// Get GPS pos from all nodes in network.
        /// </summary>
        /// <param name="ir">Irrigator object</param>
        /// <returns></returns>
        public Boolean GetAllGpsPositions(Irrigator ir)
        {
            // A lateral monitor reads only the board's own GPS. Otherwise every node with the GPS
            // feature is asked. Always returns true.
            if (ir.Type == IrrigatorType.LateralMonitor)
            { 
                this.GetLocalGpsPosition();
                return true;
            }

            for (int c = 0; c < ir.nodes.Count; c++)
            {
                Node node = ir.nodes[c];

                if (node.FindFeature(NodeFeature.GPS))
                { 
                    this.GetGpsPosition(node);
                }
            }

            return true;
        }

        /// <summary>
        /// Counts calls toward the GPS slots; from 8 upward, each call reads one GPS node.
        /// </summary>
        private int insertGPSsend = 0;
        private const int GPSSENDNUM = 8;
        /// <summary>
        /// Index of the node addressed last. Starting at 9999 makes the first call wrap to node 0
        /// and advance sendMode.
        /// </summary>
        public Int32 position = 9999;
        /// <summary>
        /// Counts every call. Starting above 1000 lets the first sendMode 6 pass go ahead.
        /// </summary>
        public int limitFrequencyCount = 1005;

        public void SendNextCommand()
        {
            // Sends at most one frame per call, interleaving GPS reads with a round-robin over all
            // nodes. Exceptions are printed and end the call.
            if (!this.pauseSending)
            {
                try
                {
                    this.limitFrequencyCount++;

                    this.insertGPSsend++;
                    if (this.insertGPSsend >= GPSSENDNUM)
                    {
                        List<Node> gpsNodes = this.irrigator.FindGpsNodes();

                        // With two GPS nodes the cycle runs as follows: 7 calls of round-robin
                        // traffic, call 8 reads GPS node 0, call 9 reads GPS node 1, and call 10
                        // finds index 2 out of range and resets without sending. An unavailable
                        // GPS node also uses up its slot without a send.
                        int gpspos = this.insertGPSsend - 8;
                        if (gpspos >= gpsNodes.Count)
                        {
                            this.insertGPSsend = 0;
                        }
                        else
                        {
                            Node nd = gpsNodes[gpspos];
                            if (nd.Available)
                            {
                                this.GetGpsPosition(nd);
                                nd.PacketsTotal++;
                            }
                        }
                    }
                    else
                    {
                        // Move to next node
                        position++;

                        // Move back to first node if beyond last one
                        if (position >= this.irrigator.nodes.Count)
                        {
                            // Each full pass over the nodes advances sendMode. On reaching 6, the
                            // frequency pass runs only if at least 1000 calls have passed since
                            // the last one; otherwise sendMode drops straight to 0.
                            position = 0;
                            this.sendMode++;
                            if (this.sendMode == 6)
                            {
                                if (this.limitFrequencyCount < 1000)
                                {
                                    this.sendMode = 0;
                                }
                                else
                                {
                                    this.limitFrequencyCount = 0;
                                }
                            }
                        }

                        // After a mode 6 pass, the next wrap takes sendMode to 7, which resets it
                        // to 0.
                        if (this.sendMode > 6)
                        {
                            this.sendMode = 0;
                        }

                        if (this.irrigator.nodes.Count > 0)
                        {
                            Node nd = this.irrigator.nodes[position];
                            // In modes 0 to 2, 4 and 5, available nodes get rates once the machine
                            // is Running and rates are calculated, and get PWM periods before
                            // that. Mode 3 asks every node for voltage, and mode 6 sends PWM
                            // periods. Unavailable nodes get a voltage request in every mode
                            // except when no frame is chosen.
                            if (this.sendMode != 6 && this.sendMode != 3 && this.irrigator.runtime.state == State.Running && irrigator.RatesCalculated)
                            {
                                if (nd.Available)
                                {
                                    this.SendRates(nd);
                                }
                                else
                                {
                                    this.SendVoltageRequest(nd);
                                }
                            }
                            else if (this.sendMode == 6)
                            {
                                if (nd.Available)
                                {
                                    this.SendFrequency(nd);
                                }
                                else
                                {
                                    this.SendVoltageRequest(nd);
                                }
                            }
                            else if (this.sendMode == 3)
                            {
                                this.SendVoltageRequest(nd);
                            }
                            else
                            {
                                if (nd.Available)
                                {
                                    this.SendFrequency(nd);
                                }
                                else
                                {
                                    this.SendVoltageRequest(nd);
                                }
                            }

                            // Every round-robin send counts toward the node's total.
                            // Acknowledgements are counted separately in ProcessDataAck.
                            nd.PacketsTotal++;
                        }
                    }
                }
                catch (Exception e)
                {
                    System.Console.WriteLine("SendNextCommand Exception: " + e.Message);
                }
            }
        }

        public List<BaseApplicationPlan> UpdateAvailablePlans()
        {
            // Rebuilds the list from disk on every call: a manual plan first, then, for each
            // folder under Plans, an XML plan named after the folder and a JSON plan read from the
            // folder. Each is added only if valid, so one folder can add both.
            List<BaseApplicationPlan> l = new List<BaseApplicationPlan>();

            ManualApplicationPlan mapl = new ManualApplicationPlan();
            l.Add(mapl);

            DirectoryInfo planLocations = new DirectoryInfo(this.StoragePath + "Plans");
            if (planLocations.Exists)
            {
                DirectoryInfo[] subdirs = planLocations.GetDirectories();
                foreach (DirectoryInfo dir in subdirs)
                {

                    FileInfo planFile = new FileInfo(dir.FullName + "\\" + dir.Name + ".xml");
                    if (planFile.Exists)
                    {
                        TgaApplicationPlan p = new TgaApplicationPlan(planFile);
                        if (p.IsValid)
                        {
                            p.deleted = false;
                            l.Add(p);
                        }
                    }

                    //look for json plan as well
                    JsonApplicationPlan jp = new JsonApplicationPlan(dir);
                    if (jp.IsValid)
                    {
                        l.Add(jp);
                    }
                }
            }

            this.availablePlans = l;

            return l;
        }

        public void SaveSettingsXML()
        {
            try
            {
                // Writes the same document twice, to settings.xml and settingsBackup.xml. Any
                // failure is discarded.
                this.writeXML(this.StoragePath + "Plans\\settings.xml");
                this.writeXML(this.StoragePath + "Plans\\settingsBackup.xml");
            }
            catch (Exception ex)
            {

            }
        }

        public Boolean loadPlan(BaseApplicationPlan plan)
        {
            // Returns false for null or when the irrigator rejects the plan. Success restarts the
            // state machine through ChangeIrrigatorPlan.
            if (plan != null)
            {
                if (ChangeIrrigatorPlan(plan))
                {
                    return true;
                }
            }

            return false;
        }

        public XmlDocument GetXmlDoc()
        {
            // Builds the stateData document that LoadFromXmlDoc reads back, so element names must
            // match the XPaths there. Plan names are left out when a plan is null, while IOControl
            // and rtu_router must exist.
            XmlDocument doc = new XmlDocument();

            //an XML element
            XmlElement ourElement = doc.CreateElement("stateData");

            //a child of ourElement
            XmlElement child = doc.CreateElement("planName");
            if (this.normalPlan != null)
            {
                child.InnerText = this.normalPlan.Name;
                ourElement.AppendChild(child);
            }

            child = doc.CreateElement("effluentPlanName");
            if (this.effluentPlan != null)
            {
                child.InnerText = this.effluentPlan.Name;
                ourElement.AppendChild(child);
            }

            child = doc.CreateElement("chemigationPlanName");
            if (this.chemigationPlan != null)
            {
                child.InnerText = this.chemigationPlan.Name;
                ourElement.AppendChild(child);
            }

         
            child = doc.CreateElement("mode");
            // The mode is written by enum name and matched by name when loading.
            child.InnerText = this.irrigator.runtime.mode.ToString();
            ourElement.AppendChild(child);

            if (this.units != null)
            {
                this.units.AppendData(doc, ourElement);
            }

            child = doc.CreateElement("comPort");
            child.InnerText = this.IOControl.ComPort().ToString();
            ourElement.AppendChild(child);

            child = doc.CreateElement("enableReporting");
            child.InnerText = this.enableReporting.ToString();
            ourElement.AppendChild(child);

            child = doc.CreateElement("enableRemoteControl");
            child.InnerText = this.enableRemoteControl.ToString();
            ourElement.AppendChild(child);

            child = doc.CreateElement("conserveDataUser");
            child.InnerText = this.conserveDataUser.ToString();
            ourElement.AppendChild(child);

            child = doc.CreateElement("conserveDataForce");
            child.InnerText = this.conserveDataForce.ToString();
            ourElement.AppendChild(child);

            child = doc.CreateElement("rtuRouterComPort");
            child.InnerText = this.rtu_router.ComPort.ToString();
            ourElement.AppendChild(child);

            child = doc.CreateElement("rtuSocketAddress");
            child.InnerText = this.RtuSocketAddress;
            ourElement.AppendChild(child);

            child = doc.CreateElement("rtuSocketPort");
            child.InnerText = this.RtuSocketPort.ToString();
            ourElement.AppendChild(child);

            child = doc.CreateElement("fieldNETApiAddress");
            child.InnerText = this.FieldNETApiAddress;
            ourElement.AppendChild(child);

            // Adds the IOsettings data under the same root. It is read back only when
            // loadIOSettings is true.
            this.iosettings.AppendData(doc, ourElement);

            //add our element to the document
            doc.AppendChild(ourElement);

            //write the document
            return doc;
        }

        public string GetXmlString()
        {
            return this.GetXmlDoc().OuterXml;
        }

        private Object writingXMLlock = new Object();

        public Boolean writeXML(String filePath)
        {
            // The path must contain a backslash; without one, LastIndexOf returns -1 and Substring
            // throws.
            if (Directory.Exists(filePath.Substring(0, filePath.LastIndexOf('\\'))))
            {
                // If another write holds the lock, this call skips writing and still returns true.
                // Errors during the write are logged, and true is returned as well.
                if (Monitor.TryEnter(this.writingXMLlock))
                {
                    try
                    {
                        // The document first goes to path.tmp with write-through. Then the old .o
                        // copy is deleted, the current file is renamed to .o, and the temp file is
                        // copied into place.
                        string tempfilePath = filePath + ".tmp";
                        string oldfilePath = filePath + ".o";

                        if (File.Exists(tempfilePath))
                        {
                            File.Delete(tempfilePath);
                        }

                        FileStream fileStream = new FileStream(tempfilePath, FileMode.Create, FileSystemRights.Modify, FileShare.None, 8, FileOptions.WriteThrough);

                        XmlDocument doc = GetXmlDoc();
                        // GetXmlDoc always appends the root element, so this holds whenever the
                        // document was built.
                        if (doc.ChildNodes.Count > 0)
                        {
                            doc.Save(fileStream);

                            fileStream.Close();

                            if (File.Exists(oldfilePath))
                            {
                                File.Delete(oldfilePath);
                            }

                            if (File.Exists(filePath))
                            {
                                File.Move(filePath, oldfilePath);
                            }

                            // The copy happens only for a non-empty temp file; the previous
                            // contents remain available in the .o file in any case.
                            if (File.Exists(tempfilePath) && new FileInfo(tempfilePath).Length > 0)
                            {
                                TALVIDEX.Common.Utilities.UnbufferedFileCopy.CopyFileUnbuffered(tempfilePath, filePath);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Console.Out.WriteLine(e.ToString());
                        Logger.Add("Error saving xml: " + e.ToString(), LoggingTraceListener.LogLevel.Error);
                    }
                    finally
                    {
                        Monitor.Exit(this.writingXMLlock);
                    }
                }
            }
            else
            {
                return false;
            }

            return true;
        }
        
        public Boolean LoadFromXML(String filePath, Boolean loadIOSettings)
        {
            try
            {
                // Returns false for an unreadable or malformed file; otherwise returns whatever
                // LoadFromXmlDoc returns.
                XmlDocument doc = new XmlDocument();
                doc.Load(filePath);
                return this.LoadFromXmlDoc(doc, loadIOSettings);
            }
            catch (Exception ex)
            {
            }
            return false;
        }

        public String GetInnerTextFromXml(String filePath, String nodePosition)
        {
            try
            {
                // Returns the inner text of the first node matching the XPath, or an empty string
                // when the node is missing or the file cannot be loaded.
                XmlDocument doc = new XmlDocument();
                doc.Load(filePath);

                doc.PreserveWhitespace = false;
                XmlNode item = doc.SelectSingleNode(nodePosition);

                if (item != null)
                {
                    return item.InnerText;
                }
            }
            catch (Exception e)
            {

            }

            return "";
        }

        public Boolean LoadFromXmlDoc(XmlDocument doc, Boolean loadIOSettings)
        {
            try
            {
                // A missing planName returns false with nothing changed, and a planName that
                // matches no plan returns true with nothing changed. Otherwise fields are applied
                // in order, so a parse error partway through (such as a non-numeric comPort)
                // returns false with the earlier fields already updated.
                doc.PreserveWhitespace = false;
                XmlNode item = doc.SelectSingleNode("stateData/planName");
                string text = "";

                if (item != null)
                {
                    text = item.InnerText;
                }
                else
                {
                    return false;
                }

                text = text.Trim();

                // The lookup rescans the plan folders through UpdateAvailablePlans.
                BaseApplicationPlan np = this.GetApplicationPlan(text);

                if (np != null)
                {
                    this.normalPlan = np;

                    item = doc.SelectSingleNode("stateData/effluentPlanName");
                    text = "";
                    if (item != null)
                    {
                        text = item.InnerText;
                    }
                    // A name that matches no available plan sets effluentPlan to null.
                    this.effluentPlan = this.GetApplicationPlan(text);

                    item = doc.SelectSingleNode("stateData/chemigationPlanName");
                    text = "";
                    if (item != null)
                    {
                        text = item.InnerText;
                    }
                    this.chemigationPlan = this.GetApplicationPlan(text);


                    item = doc.SelectSingleNode("stateData/mode");

                    if (item != null)
                    {
                        String modeStr = item.InnerText;

                        // Only an exact match with an enum name changes the mode; an unknown name
                        // keeps the current mode.
                        foreach (IrrigatorMode mode in Utilities.GetEnumValues(typeof(IrrigatorMode)))
                        {
                            if (mode.ToString() == modeStr)
                            {
                                this.irrigator.runtime.mode = mode;
                            }
                        }
                    }

                    item = doc.SelectSingleNode("stateData/units");
                    if (item != null)
                    {
                        TALVIDEX.Units.UnitConverter.Units u = new TALVIDEX.Units.UnitConverter.Units();
                        u.LoadFromXML(item);
                        this.units = u;
                    }

                    // The board's COM port number defaults to 4 when the element is absent.
                    int cpt = 4;
                    item = doc.SelectSingleNode("stateData/comPort");
                    if (item != null)
                    {
                        cpt = int.Parse(item.InnerText);
                    }
                    else
                    {
                        cpt = 4;
                    }

                    IOControl.ChangeComPort(cpt);

                    item = doc.SelectSingleNode("stateData/enableReporting");
                    if (item != null)
                    {
                        this.enableReporting = Boolean.Parse(item.InnerText);
                    }

                    item = doc.SelectSingleNode("stateData/enableRemoteControl");
                    if (item != null)
                    {
                        this.enableRemoteControl = Boolean.Parse(item.InnerText);
                    }

                    item = doc.SelectSingleNode("stateData/conserveDataUser");
                    if (item != null)
                    {
                        this.conserveDataUser = Boolean.Parse(item.InnerText);
                    }

                    item = doc.SelectSingleNode("stateData/conserveDataForce");
                    if (item != null)
                    {
                        this.conserveDataForce = Boolean.Parse(item.InnerText);
                    }

                    // The router's serial port defaults to 1 and is passed as "COM" plus the
                    // number, so 3 becomes COM3.
                    int rtuComPort = 1;
                    item = doc.SelectSingleNode("stateData/rtuRouterComPort");
                    if (item != null)
                    {
                        rtuComPort = int.Parse(item.InnerText);
                    }

                    // These replace the FieldNET servers the definition named (loaded in the constructor).
                    item = doc.SelectSingleNode("stateData/rtuSocketAddress");
                    if (item != null)
                    {
                        this.RtuSocketAddress = item.InnerText;
                    }

                    item = doc.SelectSingleNode("stateData/rtuSocketPort");
                    if (item != null)
                    {
                        this.RtuSocketPort = int.Parse(item.InnerText);
                    }

                    item = doc.SelectSingleNode("stateData/fieldNETApiAddress");
                    // The client is re-initialised only when the address actually changes.
                    if (item != null && item.InnerText != this.FieldNETApiAddress)
                    {
                        this.FieldNETApiAddress = item.InnerText;
                        this.fieldnetClient.Initialise(this);
                    }

                    // On every load that reaches this point, the router receives the final address
                    // and port and is started again.
                    this.rtu_router.SetAddress(this.RtuSocketAddress, this.RtuSocketPort);
                    this.rtu_router.ChangeSerialPort("COM" + rtuComPort);
                    this.rtu_router.Start();

                    if (loadIOSettings)
                    {
                        item = doc.SelectSingleNode("stateData/IOsettings");

                        if (item != null)
                        {
                            // Deserialises the stored IOsettings element and replaces the current
                            // settings object.
                            XmlSerializer x = new XmlSerializer(typeof(IOsettings));
                            System.IO.StringReader sr = new System.IO.StringReader(item.OuterXml);
                            this.iosettings = (IOsettings)x.Deserialize(sr);
                        }
                    }

                    // Loading the normal plan already saves settings inside ChangeIrrigatorPlan,
                    // and they are saved again here.
                    if (this.loadPlan(this.normalPlan))
                    {
                        this.SaveSettingsXML();
                    }
                }
            }
            catch (Exception ex)
            {
                return false;
            }

            return true;
        }

        public bool CheckUpdateDefinitionFile()
        {
            return DefinitionManager.CheckUpdateDefinitionFile(this, this.StoragePath + "Plans\\definition.vridef");
        }

        public Boolean LoadDefinition()
        {
            //Default to local
            this.definitionLoaded = this.LoadDefinition(this.StoragePath + "Plans\\definition.vridef");
            return this.definitionLoaded;
        }

        public Boolean LoadDefinition(String filePath)
        {
            this.definitionLoaded = DefinitionManager.LoadDefinitionFile(this, filePath);
            return this.definitionLoaded;
        }

        public Boolean SaveDefinition()
        {
            return this.SaveDefinition(this.StoragePath + "Plans\\definition.vridef");
        }

        public Boolean SaveDefinition(String filePath)
        {
            return DefinitionManager.SaveDefinitionFile(this, filePath);
        }

        public void SyncDefintionFieldNET()
        {
            fieldnetClient.SyncDefintionThreaded();
        }

        public BaseApplicationPlan GetApplicationPlan(String name)
        {
            // Removes every ".xml" from the name, so "north.xml" matches a plan named "north". The
            // first plan with an equal Name wins, the list is rebuilt from disk on each call, and
            // a null name throws.
            if (name.EndsWith(".xml"))
            {
                name = name.Replace(".xml", "");
            }

            foreach (BaseApplicationPlan plan in this.UpdateAvailablePlans())
            {
                if (plan.Name == name)
                {
                    return plan;
                }
            }

            return null;
        }

        public void RunUpdater(string updateName)
        {
            try
            {
                // Embedded quotes are removed and the whole name is wrapped in quotes, so the
                // updater receives it as one argument; null becomes an empty quoted argument. A
                // failure to start is logged.
                updateName = "\"" + (updateName ?? "").Replace("\"", "") + "\"";
                System.Diagnostics.Process.Start(this.StoragePath + "VRIController\\Updater.exe", updateName);
            }
            catch (Exception ex)
            {
                Logger.Add("Failed to run Updater.exe:" + ex.ToString(), LoggingTraceListener.LogLevel.Error);
            }
        }

        public void RunUpdaterFromZip(string updateFileName)
        {
            // Uses the same quoting as RunUpdater, passed after -f. A failure to start propagates
            // to the caller.
            updateFileName = "\"" + (updateFileName ?? "").Replace("\"", "") + "\"";
            System.Diagnostics.Process.Start(this.StoragePath + "VRIController\\Updater.exe", "-f " + updateFileName);
        }

        public String GetHardwareKey(String extra)
        {
            // Takes the MAC of adapters whose PNP device id contains PCI\, and when several match,
            // the last one enumerated wins. With no match, "00" is used. The result is the MD5 of
            // that text plus extra.
            String macAddresses = "00";

            ManagementObjectSearcher mos = new ManagementObjectSearcher("Select MACAddress,PNPDeviceID FROM Win32_NetworkAdapter WHERE MACAddress IS NOT NULL AND PNPDeviceID IS NOT NULL");

            foreach (ManagementObject mo in mos.Get())
            {
                if (mo["PNPDeviceID"].ToString().Contains(@"PCI\"))
                {
                    macAddresses = mo["MACAddress"].ToString().Replace(":", string.Empty);
                }
            }

            return GetMd5Hash(macAddresses + extra);
        }

        private static string GetMd5Hash(string input)
        {
            // Convert the input string to a byte array and compute the hash.
            byte[] data = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(input));

            // Create a new Stringbuilder to collect the bytes
            // and create a string.
            StringBuilder sBuilder = new StringBuilder();

            // Loop through each byte of the hashed data 
            // and format each one as a hexadecimal string.
            for (int i = 0; i < data.Length; i++)
            {
                // Each byte gives two lowercase hex digits, so 0x0A becomes "0a" and the 16 hash
                // bytes give 32 characters.
                sBuilder.Append(data[i].ToString("x2"));
            }

            // Return the hexadecimal string.
            return sBuilder.ToString();
        }
    }
}
