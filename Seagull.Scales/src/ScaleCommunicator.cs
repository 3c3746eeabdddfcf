/*
 * Polls a scale over a serial or TCP connection, parses each reply through an IScale protocol,
 * decides stability and tare, and publishes the result as WeightUpdated events. StartConnection
 * opens the link and starts a polling timer. Each tick stops the timer and sends one weight
 * command, and StartNextRequest restarts the timer once the reply is handled, so the next poll
 * waits for the current reply. m_expectedScaleResponseType tells ScaleDataReceived how to read
 * incoming bytes, and m_threadSyncObject serializes the timers, the data handler and the public
 * calls. Results go through SetCurrentWeight, which wakes a dedicated thread that raises the
 * event. A watchdog timer publishes an empty, unstable weight and restarts polling when replies
 * stop.
 */
using System;
using System.Threading;
using System.Timers;

using Seagull.Scales.Properties;

using Timer = System.Timers.Timer;

namespace Seagull.Scales
{
    public class ScaleCommunicator
    {
        /// <summary>
        /// Tells ScaleDataReceived how to parse the next bytes; with None, any reply only restarts
        /// polling.
        /// </summary>
        private enum ExpectedScaleResponseType
        {
            None,
            StableWeight,
            ImmediateWeight,
            TareWeight,
            TareCommandAcknowledgment
        }

        /// <summary>
        /// Initial tracker capacity; StartConnection replaces it with StableWeightPeriod /
        /// PollingInterval + 1.
        /// </summary>
        private const int NumberOfRecentWeightReadingsToTrack = 100;
        private IScale m_protocol;
        private IScaleConnection m_connectionInterface;
        private ProtocolSettings m_protocolSettings;

        public event EventHandler<WeightUpdatedEventArgs> WeightUpdated;
        public event EventHandler<ScaleDataReceivedEventArgs> DataReceived;
        public event EventHandler<ScaleDataReceivedEventArgs> DataSent;
        /// <summary>
        /// Created in the constructor and started in StartConnection; it waits on
        /// m_stableWeightReady and raises WeightUpdated away from the timer and data threads.
        /// </summary>
        private Thread m_fireEventThread;
        /// <summary>
        /// Auto-reset: several Set calls before the fire thread wakes give one wake-up, which
        /// carries only the latest stored values.
        /// </summary>
        private AutoResetEvent m_stableWeightReady = new AutoResetEvent(false);

        // Capture related
        private WeightTracker m_weightTracker = new WeightTracker(NumberOfRecentWeightReadingsToTrack);

        // Watch dog timer
        private int m_dataReceivedTimeout = 2000;
        private Timer m_watchDogTimer = new Timer();

        // Polling
        private Timer m_pollingTimer = new Timer();
        /// <summary>
        /// The command sent on each polling tick and the response type expected for it;
        /// StartConnection picks both from autoCapture and the scale's commands.
        /// </summary>
        private byte[] m_getWeightCommand;
        private ExpectedScaleResponseType m_getWeightCommandResponseType;

        // Tare
        private TareMethod m_tareMethod;
        /// <summary>
        /// The last weight reading, kept while a tare request is outstanding so that the tare reply
        /// can be combined with it.
        /// </summary>
        private Weight m_tempNetWeight = null;
        private Weight m_tempGrossWeight = null;
        private Weight m_netWeight = null;
        private Weight m_tareWeight = null;
        /// <summary>
        /// Software tare used in Simulate mode; it is applied to each incoming net before
        /// publishing.
        /// </summary>
        private Weight m_emulatedTareWeight = null;
        private bool m_stable = false;
        private bool m_tempStable = false;

        private ExpectedScaleResponseType m_expectedScaleResponseType;

        /// <summary>
        /// m_threadSyncObject serializes timer callbacks, the data handler and the public
        /// connection and tare calls. m_capturedValueSyncObject guards the writes in
        /// SetCurrentWeight and the fire thread's reads of the published values.
        /// </summary>
        private object m_threadSyncObject = new object();
        private object m_capturedValueSyncObject = new object();

        // Timestamp of last scale data received.
        private DateTime m_lastReceivedTimestamp = DateTime.MinValue;

        /// <summary>
        /// Taken from the constructing thread and assigned to the timer, data and fire threads, so
        /// culture-dependent work there uses the creator's UI culture.
        /// </summary>
        private System.Globalization.CultureInfo m_currentCulture;

        public ScaleCommunicator()
        {
            m_currentCulture = Thread.CurrentThread.CurrentUICulture;

            m_watchDogTimer.Elapsed += OnWatchDogTimerElapsed;
            m_pollingTimer.Elapsed += OnPollingTimerElapsed;
            m_fireEventThread = new Thread(FireEventThreadRoutine);
        }

        public IScale Protocol
        {
            get { return m_protocol; }
        }

        public TareMethod TareMethod
        {
            get { return m_tareMethod; }
        }

        /// <summary>
        /// When true, polling ticks, watchdog checks and event publishing do nothing, but replies
        /// are still parsed. The polling timer keeps ticking, so polling resumes on the first tick
        /// after unpausing.
        /// </summary>
        public bool Paused
        {
            get;
            set;
        }

        /// <summary>
        /// Attached to every WeightUpdated event; it reflects the polling command even for values
        /// that came from tare replies or watchdog resets.
        /// </summary>
        private WeightCommandType WeightCommandType
        {
            get
            {
                if (m_getWeightCommandResponseType == ExpectedScaleResponseType.StableWeight)
                {
                    return WeightCommandType.StableWeight;
                }
                else
                {
                    return WeightCommandType.ImmediateWeight;
                }
            }
        }

        //-------------------------------------------------
        // Public methods
        //-------------------------------------------------
        public TareMethod StartConnection(IScale protocol,
                                          ScaleDefinition scaleDefinition,
                                          bool autoCapture)
        {
            // Resets the published and tare state. If a protocol is given, it opens the matching
            // connection, sets timing, picks the poll command and tare method, sends any
            // clear-tare and initialize commands, and starts polling. It returns the tare method
            // in use. With a null protocol nothing is opened and Simulate is returned.
            lock (m_threadSyncObject)
            {
                m_protocol = protocol;
                m_netWeight = null;
                m_tareWeight = null;
                m_tempNetWeight = null;
                m_tempGrossWeight = null;
                m_emulatedTareWeight = null;

                if (m_protocol != null)
                {
                    // Create the appropriate comm interface type.
                    if (scaleDefinition.PortSettings is SerialPortSettings)
                    {
                        m_connectionInterface = new SerialConnection();
                    }
                    else
                    {
                        // Every settings type other than SerialPortSettings gets a TCP connection.
                        m_connectionInterface = new TcpConnection();
                    }

                    // Soft configure
                    m_protocol.CurrentUnit = scaleDefinition.WeightUnits;

                    // Connection Interface
                    m_connectionInterface.OpenConnection(scaleDefinition.PortSettings);
                    // Replies arriving before setup finishes block on m_threadSyncObject until
                    // this method returns, so they see the final expected type.
                    m_connectionInterface.DataReceived += ScaleDataReceived;

                    // Make a deep copy of protocol settings
                    m_protocolSettings = (ProtocolSettings)scaleDefinition.ProtocolSettings.Clone();

                    m_fireEventThread.CurrentUICulture = m_currentCulture;
                    m_fireEventThread.Start();

                    m_weightTracker.Flush();
                    // There is one slot for each polling interval in the stability period, plus
                    // one. For example, 1000 ms / 200 ms + 1 = 6 readings; integer division drops
                    // any remainder.
                    m_weightTracker.MaxReadings = (m_protocolSettings.StableWeightPeriod / m_protocolSettings.PollingInterval) + 1;
                    m_pollingTimer.Interval = m_protocolSettings.PollingInterval;
                    // The watchdog timeout is six polling intervals, checked every three. With 200
                    // ms polling, a silence over 1200 ms is noticed by a check that runs every 600
                    // ms.
                    m_dataReceivedTimeout = m_protocolSettings.PollingInterval * 6;
                    m_watchDogTimer.Interval = m_dataReceivedTimeout / 2;

                    if (autoCapture)
                    {
                        // For auto capture, the stable command is used only when stability is left
                        // to the scale and the scale has that command. Otherwise immediate
                        // readings are polled and the PC judges stability.
                        if (m_protocolSettings.StableWeightMethod == StableWeightMethod.UsePC || !m_protocol.HasStableWeightCommand)
                        {
                            m_getWeightCommand = m_protocol.ImmediateWeightCommand;
                            m_getWeightCommandResponseType = ExpectedScaleResponseType.ImmediateWeight;
                        }
                        else
                        {
                            m_getWeightCommand = m_protocol.StableWeightCommand;
                            m_getWeightCommandResponseType = ExpectedScaleResponseType.StableWeight;
                        }
                    }
                    else
                    {
                        // Without auto capture the immediate command is preferred, falling back to
                        // the stable command.
                        if (m_protocol.HasImmediateWeightCommand)
                        {
                            m_getWeightCommand = m_protocol.ImmediateWeightCommand;
                            m_getWeightCommandResponseType = ExpectedScaleResponseType.ImmediateWeight;
                        }
                        else
                        {
                            m_getWeightCommand = m_protocol.StableWeightCommand;
                            m_getWeightCommandResponseType = ExpectedScaleResponseType.StableWeight;
                        }
                    }

                    // Figure out what the tare method to use will be.
                    if (m_protocolSettings.TareMethod == TareMethod.Default)
                    {
                        // Default resolves to the scale's tare when the protocol allows it,
                        // otherwise to the software tare.
                        if (m_protocol.CanUseScaleTare())
                        {
                            m_tareMethod = TareMethod.UseScale;
                        }
                        else
                        {
                            m_tareMethod = TareMethod.Simulate;
                        }
                    }
                    else
                    {
                        m_tareMethod = m_protocolSettings.TareMethod;
                    }

                    // With the expected type set to None, the reply to this command, like the
                    // initialize reply below, is not parsed; it only restarts polling.
                    if (m_protocol.HasClearTareWeightCommand && m_tareMethod == TareMethod.Simulate)
                    {
                        SendData(m_protocol.ClearTareWeightCommand);
                        m_expectedScaleResponseType = ExpectedScaleResponseType.None;
                    }

                    if (m_protocol.HasInitializeCommand)
                    {
                        SendData(m_protocol.InitializeCommand);
                        m_expectedScaleResponseType = ExpectedScaleResponseType.None;
                    }
                    // Starts the polling timer, so the first weight command goes out one polling
                    // interval later.
                    StartNextRequest();

                    // Start the watch dog timer.
                    m_watchDogTimer.Start();

                    return m_tareMethod;
                }
                return TareMethod.Simulate;
            }
        }

        /// <summary>
        /// Stops both timers, aborts the fire thread and closes the connection under the lock.
        /// Clearing the expected type and nulling m_connectionInterface make late replies and
        /// polling ticks do nothing.
        /// </summary>
        public void StopConnection()
        {
            lock (m_threadSyncObject)
            {
                // Shut Down all the threads and timers and close the port.
                m_expectedScaleResponseType = ExpectedScaleResponseType.None;

                m_watchDogTimer.Stop();
                m_pollingTimer.Stop();
                // FireEventThreadRoutine catches the ThreadAbortException and leaves its loop.
                m_fireEventThread.Abort();

                if (m_connectionInterface != null)
                {
                    m_connectionInterface.DataReceived -= ScaleDataReceived;
                    m_connectionInterface.CloseConnection();
                }

                m_connectionInterface = null;
            }
        }

        // Polling methods
        private void OnPollingTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Each tick sends one weight command unless paused or disconnected. Exceptions, such
            // as a failed send, are swallowed so they do not escape the timer callback.
            try
            {
                if (!Paused)
                {
                    lock (m_threadSyncObject)
                    {
                        Thread.CurrentThread.CurrentUICulture = m_currentCulture;

                        // Stop the timer. It gets restarted when we get a response.
                        m_pollingTimer.Stop();

                        if (m_connectionInterface != null)
                        {
                            SendData(m_getWeightCommand);
                            // This is set while the lock is still held. ScaleDataReceived takes
                            // the same lock, so the reply is parsed with this type.
                            m_expectedScaleResponseType = m_getWeightCommandResponseType;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Ignore all exceptions from this thread.
            }
        }

        /// <summary>
        /// Handles each chunk of bytes from the connection. It raises DataReceived, records the
        /// time for the watchdog, then acts on m_expectedScaleResponseType. Weight replies are
        /// parsed, judged for stability and published according to the tare method. Tare and
        /// acknowledgment replies finish a tare exchange, and anything else restarts polling.
        /// </summary>
        private void ScaleDataReceived(object sender, ScaleDataReceivedEventArgs e)
        {
            lock (m_threadSyncObject)
            {
                Thread.CurrentThread.CurrentUICulture = m_currentCulture;
                if (DataReceived != null)
                {
                    // This is raised before the connection check, so listeners see the bytes even
                    // when m_connectionInterface is already null.
                    DataReceived(this, e);
                }

                if (m_connectionInterface == null)
                {
                    return;
                }

                // Updated for every chunk, parsed or not; the watchdog compares against this time.
                m_lastReceivedTimestamp = DateTime.Now;

                if (m_expectedScaleResponseType == ExpectedScaleResponseType.StableWeight ||
                    m_expectedScaleResponseType == ExpectedScaleResponseType.ImmediateWeight)
                {
                    Weight rawWeight = null;
                    Weight netWeight = null;
                    Weight grossWeight = null;
                    Weight tareWeight = null;
                    bool stable;

                    if (m_expectedScaleResponseType == ExpectedScaleResponseType.ImmediateWeight)
                    {
                        rawWeight = m_protocol.ParseImmediateWeight(e.DataBuffer, e.Count, out netWeight, out grossWeight, out tareWeight);
                    }
                    else
                    {
                        rawWeight = m_protocol.ParseStableWeight(e.DataBuffer, e.Count, out netWeight, out grossWeight, out tareWeight);
                    }

                    // If nothing parses, the expected type stays set and polling stays stopped, so
                    // the next chunk is parsed the same way. If no data arrives for the timeout,
                    // the watchdog restarts polling.
                    if (rawWeight != null || netWeight != null || grossWeight != null)
                    {
                        // Figure out if the received value is stable
                        if (m_expectedScaleResponseType == ExpectedScaleResponseType.ImmediateWeight)
                        {
                            // Immediate readings feed the tracker with the net weight, else the
                            // gross, else the raw weight. If the protocol does not flag the
                            // reading as stable, it counts as stable when the spread over the last
                            // StableWeightPeriod ms is below MaximumPercentChange. For example,
                            // 100.0 and 100.5 give 0.4975 %, which is stable against a limit of 1.
                            // Too few readings, or none in the window, count as unstable.
                            try
                            {
                                if (netWeight != null)
                                {
                                    m_weightTracker.Add(netWeight);
                                    stable = m_protocol.IsLastParsedNetWeightStable();
                                }
                                else if (grossWeight != null)
                                {
                                    m_weightTracker.Add(grossWeight);
                                    stable = m_protocol.IsLastParsedGrossWeightStable();
                                }
                                else
                                {
                                    m_weightTracker.Add(rawWeight);
                                    stable = m_protocol.IsLastParsedWeightStable();
                                }
                                if (!stable)
                                {
                                    DateTime now = DateTime.Now;
                                    int dummySampleSize;
                                    double percentVariance = m_weightTracker.VarianceAmount(now.Subtract(new TimeSpan(0, 0, 0, 0, m_protocolSettings.StableWeightPeriod)),
                                                                                            now,
                                                                                            out dummySampleSize);
                                    stable = percentVariance < m_protocolSettings.MaximumPercentChange;
                                }
                            }
                            catch (NotEnoughDataException)
                            {
                                stable = false;
                            }
                            catch (NoDataInTimeWindowException)
                            {
                                stable = false;
                            }
                        }
                        else
                        {
                            // A reply to the stable command is always taken as stable.
                            stable = true;
                        }

                        // Kept for the tare exchange below; if a tare request is sent, its reply
                        // is combined with these values.
                        m_tempStable = stable;
                        m_tempNetWeight = netWeight != null ? netWeight : rawWeight;
                        m_tempGrossWeight = grossWeight;
                        Weight calculatedNetWeight = null;
                        Weight calculatedGrossWeight = null;
                        Weight calculatedTareWeight = null;

                        // Fills in whichever of net, gross and tare can be derived from the two
                        // that the protocol returned.
                        CalculateWeights(netWeight, grossWeight, tareWeight, out calculatedNetWeight, out calculatedGrossWeight, out calculatedTareWeight);

                        if (m_tareMethod == TareMethod.Simulate)
                        {
                            Weight calcNet;
                            // Takes the derived net first, then raw, then gross. Because at least
                            // one of raw, net and gross is non-null here, calcNet is not null when
                            // Subtract is called on it.
                            calcNet = calculatedNetWeight != null ? calculatedNetWeight : rawWeight != null ? rawWeight : grossWeight;

                            if (m_emulatedTareWeight != null)
                            {
                                calcNet.Subtract(m_emulatedTareWeight);
                            }

                            SetCurrentWeight(calcNet, m_emulatedTareWeight, stable);
                            StartNextRequest();
                        }
                        else if (m_tareMethod == TareMethod.UseScale)
                        {
                            // The weight is published directly only when both net and tare are
                            // known, either from the reply itself or as derived by
                            // CalculateWeights.
                            if (calculatedNetWeight != null && calculatedTareWeight != null)
                            {
                                SetCurrentWeight(calculatedNetWeight, calculatedTareWeight, stable);
                                StartNextRequest();
                            }
                            // The received net weight was not tare subtracted, so we need
                            // to ask the scale for the tare weight.  Additionally, if the
                            // scale does not have an Tare Weight Request command, assume that
                            // the received net weight is tare subtracted.
                            else if (m_protocol.HasGetTareWeightCommand)
                            {
                                SendData(m_protocol.GetTareWeightCommand);
                                // There is no StartNextRequest here, so polling stays stopped
                                // until the tare reply is handled or the watchdog restarts it.
                                m_expectedScaleResponseType = ExpectedScaleResponseType.TareWeight;
                            }
                            else
                            {
                                SetCurrentWeight(netWeight != null ? netWeight : rawWeight != null ? rawWeight : grossWeight, m_emulatedTareWeight, stable);
                                StartNextRequest();
                            }
                        }
                        else
                        {
                            // Any other tare method publishes the first non-null of net, raw and
                            // gross. A null emulated tare becomes a zero tare in SetCurrentWeight.
                            SetCurrentWeight(netWeight != null ? netWeight : rawWeight != null ? rawWeight : grossWeight, m_emulatedTareWeight, stable);
                            StartNextRequest();
                        }
                    }
                }
                else if (m_expectedScaleResponseType == ExpectedScaleResponseType.TareWeight)
                {
                    // A tare reply counts only if a weight reading from the step above is waiting;
                    // otherwise polling simply restarts.
                    if (m_tempNetWeight != null || m_tempGrossWeight != null)
                    {
                        Weight netWeight = null;
                        Weight grossWeight = null;
                        Weight tareWeight = null;
                        Weight calculatedNetWeight = null;
                        Weight calculatedGrossWeight = null;
                        Weight calculatedTareWeight = null;

                        Weight rawWeight = m_protocol.ParseTareWeight(e.DataBuffer, e.Count, out netWeight, out grossWeight, out tareWeight);

                        CalculateWeights(netWeight, grossWeight, tareWeight, out calculatedNetWeight, out calculatedGrossWeight, out calculatedTareWeight);

                        // If the reply does not give both tare and net, its raw value is the tare.
                        // Net then comes from the held reading: the held net if there is one, else
                        // the held gross minus the tare. For example, gross 120 and tare 20 give
                        // 100.
                        if (calculatedTareWeight == null || calculatedNetWeight == null)
                        {
                            calculatedTareWeight = rawWeight;
                            if (calculatedTareWeight != null)
                            {
                                calculatedNetWeight = m_tempNetWeight != null ? m_tempNetWeight : m_tempGrossWeight - calculatedTareWeight;
                            }
                        }

                        if (calculatedTareWeight == null)
                        {
                            // An unparsed tare reply leaves the expected type set, so the next
                            // chunk is tried as a tare reply.
                            return;
                        }

                        // Published with the stability of the held weight reading, not of the tare
                        // reply.
                        SetCurrentWeight(calculatedNetWeight, calculatedTareWeight, m_tempStable);
                        StartNextRequest();
                    }
                    else
                    {
                        StartNextRequest();
                    }
                }
                else if (m_expectedScaleResponseType == ExpectedScaleResponseType.TareCommandAcknowledgment)
                {
                    // Null means the bytes are not yet recognized as an acknowledgment. Both true
                    // and false end the wait and restart polling.
                    bool? acknowledged = m_protocol.ParseTareAcknowledgment(e.DataBuffer, e.Count);
                    if (acknowledged != null)
                    {
                        StartNextRequest();
                    }
                }
                else
                {
                    // Replies to clear-tare or initialize commands, or any bytes while nothing is
                    // expected, just restart polling.
                    StartNextRequest();
                }
            }
        }

        /// <summary>
        /// Derives the third value from two known ones, checked in the order net+tare, net+gross,
        /// gross+tare. For example, net 100 and tare 20 give gross 120. When all three are given,
        /// gross is recomputed from net and tare. With fewer than two known, the inputs pass
        /// through unchanged.
        /// </summary>
        private void CalculateWeights(Weight netWeight, Weight grossWeight, Weight tareWeight, out Weight outNetWeight, out Weight outGrossWeight, out Weight outTareWeight)
        {
            outNetWeight = netWeight;
            outGrossWeight = grossWeight;
            outTareWeight = tareWeight;
            if (netWeight != null && tareWeight != null)
            {
                outNetWeight = netWeight;
                outGrossWeight = netWeight + tareWeight;
                outTareWeight = tareWeight;
            }
            else if (netWeight != null && grossWeight != null)
            {
                outNetWeight = netWeight;
                outGrossWeight = grossWeight;
                outTareWeight = grossWeight - netWeight;
            }
            else if (grossWeight != null && tareWeight != null)
            {
                outNetWeight = grossWeight - tareWeight;
                outGrossWeight = grossWeight;
                outTareWeight = tareWeight;
            }
        }

        /// <summary>
        /// Stores the values to publish and wakes the fire thread. A null tare with a non-null net
        /// becomes a zero tare in the net's units. The watchdog passes all nulls, which are
        /// published as no weight and unstable.
        /// </summary>
        private void SetCurrentWeight(Weight stableNetWeight, Weight tareWeight, bool stable)
        {
            lock (m_capturedValueSyncObject)
            {
                m_netWeight = stableNetWeight;
                m_tareWeight = tareWeight;
                m_stable = stable;
                // This transmits the values to the UI.

                if (tareWeight == null && stableNetWeight != null)
                {
                    m_tareWeight = new Weight(0.0, stableNetWeight.Units);
                }

                m_stableWeightReady.Set();
            }
        }

        // Send the next command.
        private void StartNextRequest()
        {
            // Every caller holds m_threadSyncObject. Clearing the expected type means any bytes
            // arriving before the next poll only restart the timer.
            m_expectedScaleResponseType = ExpectedScaleResponseType.None;
            // There may not be anything left to do or we are waiting to start
            // sending the next command.
            m_pollingTimer.Start();
        }

        // General Methods
        private void SendData(byte[] data)
        {
            // Every caller holds m_threadSyncObject, so DataSent handlers run under that lock. The
            // event reuses ScaleDataReceivedEventArgs to carry the sent bytes.
            m_connectionInterface.Send(data, 0, data.Length);
            if (DataSent != null)
            {
                DataSent(this, new ScaleDataReceivedEventArgs(data, data.Length));
            }
        }

        /// <summary>
        /// If no bytes have arrived for longer than the timeout, this publishes an empty, unstable
        /// weight and restarts polling, abandoning any reply still expected. Before any data has
        /// arrived the timestamp is DateTime.MinValue, so the first check after start resets.
        /// </summary>
        private void OnWatchDogTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Check last received, reset if needed.
            if (!Paused)
            {
                lock (m_threadSyncObject)
                {
                    Thread.CurrentThread.CurrentUICulture = m_currentCulture;

                    TimeSpan span = DateTime.Now.Subtract(m_lastReceivedTimestamp);
                    if (span.TotalMilliseconds > m_dataReceivedTimeout)
                    {
                        SetCurrentWeight(null, null, false);
                        StartNextRequest();
                    }
                }
            }
        }

        /// <summary>
        /// Calls each subscriber separately with its own args object and swallows its exceptions,
        /// so one failing handler does not stop the others or the fire thread.
        /// </summary>
        private void FireEvent(Weight weight, Weight tareWeight, bool stable)
        {
            if (WeightUpdated != null)
            {
                Delegate[] delegates = WeightUpdated.GetInvocationList();
                foreach (EventHandler<WeightUpdatedEventArgs> handler in delegates)
                {
                    try
                    {
                        handler(this, new WeightUpdatedEventArgs(weight, tareWeight, stable, WeightCommandType));
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Each signal builds new Weight objects from the stored values under the capture lock,
        /// then raises WeightUpdated outside that lock. A signal that arrives while paused is
        /// consumed and its values are not published. Only the ThreadAbortException from
        /// StopConnection ends the loop.
        /// </summary>
        private void FireEventThreadRoutine()
        {
            WaitHandle[] handles = new WaitHandle[] { m_stableWeightReady };
            while (true)
            {
                try
                {
                    WaitHandle.WaitAny(handles);
                    if (!Paused)
                    {
                        Weight netWeight = null;
                        Weight tareWeight = null;
                        bool stable = false;
                        lock (m_capturedValueSyncObject)
                        {
                            if (m_netWeight != null)
                            {
                                netWeight = new Weight(m_netWeight);
                            }
                            if (m_tareWeight != null)
                            {
                                tareWeight = new Weight(m_tareWeight);
                            }
                            stable = m_stable;
                        }
                        FireEvent(netWeight, tareWeight, stable);
                    }
                }
                catch (ThreadAbortException)
                {
                    break;
                }
                catch (Exception)
                {
                }
            }
        }

        //-------------------------------------------------
        // Tare's methods
        //-------------------------------------------------
        public void ClearTareWeight()
        {
            // In Simulate mode this drops the software tare; in other modes it sends the scale's
            // clear-tare command if the scale has one. Setting None means a weight reply still
            // pending is not parsed and only restarts polling.
            if (m_protocol != null)
            {
                lock (m_threadSyncObject)
                {
                    if (m_tareMethod == TareMethod.Simulate)
                    {
                        ClearEmulatedTareWeight();
                    }
                    else
                    {
                        if (m_protocol.HasClearTareWeightCommand && m_connectionInterface != null)
                        {
                            SendData(m_protocol.ClearTareWeightCommand);
                            m_expectedScaleResponseType = ExpectedScaleResponseType.None;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Calls Add on the published net with the software tare, publishes a zero tare and forgets
        /// the software tare. If no net has been published, the software tare is kept and a null
        /// net is republished. Monitor locks are reentrant, so calling this from ClearTareWeight
        /// while holding the lock does not block.
        /// </summary>
        public void ClearEmulatedTareWeight()
        {
            lock (m_threadSyncObject)
            {
                if (m_emulatedTareWeight != null)
                {
                    Weight tare = null;
                    if (m_netWeight != null)
                    {
                        m_netWeight.Add(m_emulatedTareWeight);
                        tare = new Weight(0.0, m_netWeight.Units);
                        m_emulatedTareWeight = null;
                    }

                    SetCurrentWeight(m_netWeight, tare, m_stable);
                }
            }
        }

        /// <summary>
        /// In Simulate mode the current net becomes the software tare, or is added to an existing
        /// one, and the published net becomes zero. With any other tare method the scale's tare
        /// command is sent if there is one.
        /// </summary>
        public void Tare()
        {
            if (m_protocol != null)
            {
                lock (m_threadSyncObject)
                {
                    // In Simulate mode with no published net yet, nothing happens.
                    if (m_tareMethod == TareMethod.Simulate && m_netWeight != null)
                    {
                        // The first tare takes the published net object itself as the software
                        // tare, and later tares call Add on it with the current net. For example,
                        // a tare at net 50 followed by one at net 30 gives 80.
                        if (m_emulatedTareWeight == null)
                        {
                            m_emulatedTareWeight = m_netWeight;
                        }
                        else
                        {
                            m_emulatedTareWeight.Add(m_netWeight);
                        }

                        SetCurrentWeight(new Weight(0.0, m_netWeight.Units), m_emulatedTareWeight, m_stable);
                    }
                    else if (m_tareMethod != TareMethod.Simulate)
                    {
                        if (m_protocol.HasTareCommand && m_connectionInterface != null)
                        {
                            // Stop polling for weight when tare command is expected.
                            // This is so that we do not mistaken a weight request for a tare acknowledgement.
                            m_pollingTimer.Stop();

                            // Send tare command
                            SendData(m_protocol.TareCommand);
                            // Polling resumes only after ScaleDataReceived parses an
                            // acknowledgment or the watchdog restarts it.
                            m_expectedScaleResponseType = ExpectedScaleResponseType.TareCommandAcknowledgment;
                        }
                    }
                }
            }
        }
    }
}
