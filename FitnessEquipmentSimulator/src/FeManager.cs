/*
 * Manages one fitness equipment module reached through a chosen ANT USB stick, and keeps the
 * values a simulator UI edits. GetAntDeviceList opens every stick it can, SetAntDevice connects
 * the chosen one through ConnectToFeModule and disposes the rest, and ReleaseStick disposes it
 * while a lost connection drops it. Setters such as FeType, State, RequestWater and the RSSI
 * thresholds send their value through SendGFitCommand and keep it only on a SUCCESS answer or
 * while no module is connected. Heart rate packets from the module feed a table of scanned sensors
 * or the selected sensor and raise UI events, and SendFeData pushes the six metric slots with the
 * elapsed time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ANT_Managed_Library;
using MelmeTec.FEModule;

namespace FitnessEquipmentSimulator
{
    class FeManager
    {
        public static byte InvalidHeartRate = 0x00;

        protected const byte CadenceRandomMin = 75;
        protected const byte CadenceMax = 0xFF;
        protected const byte CadenceIncMag = 1;
        private const ushort MaxDistance = 0xFFFF;
        private const ushort MaxSpeed = 0xFFFF;

        protected const ushort PowerMax = 0xFFFF;
        protected const ushort PowerRandomMin = 100;
        protected const ushort PowerIncMax = 5;

        private const int StaleHrSensorTimeout = 5; //Timeout in seconds to detect a stale HR Sensor

        /// <summary>
        /// The stick the connected module runs on; set by ConnectToFeModule and set back to null on
        /// disposal or when the ANT library reports the connection lost.
        /// </summary>
        private ANT_Device m_antDevice;
        /// <summary>
        /// Sticks opened by GetAntDeviceList and not yet chosen; SetAntDevice and ReleaseStick
        /// empty it, and it stays null until GetAntDeviceList first runs.
        /// </summary>
        private List<ANT_Device> m_antDevices;
        private FeModule m_fe;
        /// <summary>
        /// Gate for module calls: true only after the FeModule constructor returned. While false,
        /// SendGFitCommand skips the call and reports success, GetVersion returns an empty string
        /// and ClearSelectedHeartRate sends nothing.
        /// </summary>
        private bool m_foundDevice;
        private bool m_attentionRequested;
        
        private ushort m_elaspedTime;
        private ushort m_bikePower;
        private byte m_cadence;
        private ushort m_distance;
        private double m_accumulatedDistance;
        private string m_feType;
        /// <summary>
        /// Six metric slots: each FieldIDn is an FE metric field id and FieldIDnValue its value; an
        /// id of 0 leaves that slot out of SendFeData.
        /// </summary>
        private byte m_fieldID1;
        private uint m_fieldID1Value;
        private byte m_fieldID2;
        private uint m_fieldID2Value;
        private byte m_fieldID3;
        private uint m_fieldID3Value;
        private byte m_fieldID4;
        private uint m_fieldID4Value;
        private byte m_fieldID5;
        private uint m_fieldID5Value;
        private byte m_fieldID6;
        private uint m_fieldID6Value;
        private HrSelectionOptions m_hrSelectionType;
        /// <summary>
        /// Sensors heard in scan responses, keyed by their 48-bit ID; filled only while no sensor
        /// is selected, and pruned of entries older than StaleHrSensorTimeout whenever
        /// PossibleHrSensors is read.
        /// </summary>
        private Dictionary<ulong, HeartRateSensor> m_possibleHrSensors;
        private bool m_requestWater;
        private sbyte m_rssiThresholdSearching;
        private sbyte m_rssiThresholdPairing;
        /// <summary>
        /// The paired sensor, or null; set by PairToHeartRateSensor on success and replaced by any
        /// non-scan packet from a different ID.
        /// </summary>
        private HeartRateSensor m_selectedHr;
        private ushort m_speed;

        private FeModule.StateEvents m_state;

        /// <summary>
        /// Maps UI names to FeType with the default case-sensitive string comparison, so "Trainer"
        /// selects BIKE_IN_DOOR while "trainer" is not found.
        /// </summary>
        public static Dictionary<string,MelmeTec.FEModule.FeModule.FeType> FitnessEquipmentTypes = new Dictionary<string, MelmeTec.FEModule.FeModule.FeType>{
            {"Treadmill", FeModule.FeType.TREADMILL},
            {"Elliptical", FeModule.FeType.ELLIPTICAL},
            {"Rower", FeModule.FeType.ROWER},
            {"Climber", FeModule.FeType.CLIMBER},
            {"Trainer", FeModule.FeType.BIKE_IN_DOOR}
        };

        private string m_gfitVersion;

        /// <summary>
        /// Every event starts with an empty handler, so it can be raised without a null check even
        /// when nothing subscribed.
        /// </summary>
        public event Action<String> AlertMessage = delegate { };
        public event Action<String> Debug = delegate { };
        public event Action DeviceDisconnect = delegate { };
        public event Action HRDisconnect = delegate { };

        // Raised when an HR sensor broadcast is received and no HR Sensor is selected.
        public event Action<HeartRateSensor> HeartRateSensorScanMessage = delegate { };

        // Raised when an HR sensor broadcast is received and an HR Sensor is selected.
        public event Action<HeartRateSensor> HeartRateSensorConnectedMessage = delegate { };

        /// <summary>
        /// true if the attention flag is sent from the tile.
        /// </summary>
        public bool AttentionRequested
        {
            get { return m_attentionRequested; }
        }

        public ushort ElaspedTime 
        {
            get { return m_elaspedTime; }
            set { m_elaspedTime = value; } 
        }

        public ushort BikePower
        {
            get { return m_bikePower; }
            set
            {
                // PowerMax is 0xFFFF, the largest ushort, so every value passes; Cadence, Distance
                // and Speed check against their own type's maximum the same way.
                if (value >= 0 && value <= PowerMax)
                {
                    m_bikePower = value;
                }
            }
        }

        public byte Cadence 
        { 
            get{ return m_cadence;}
            set
            {
                if (value >= 0 && value <= CadenceMax)
                {
                    m_cadence = value;
                }
            }
        }

        public ushort Distance 
        {
            get { return m_distance; }
            set
            {
                if ((value >= 0) && (value <= MaxDistance))
                {
                    m_distance = value;                    
                }                
            }
        }

        public double AccumulatedDistance
        {
            get { return m_accumulatedDistance; }
            set
            {
                // Unlike the integer setters, this double can fall outside 0 to 65535 or be NaN;
                // such values fail the test and leave the old value in place without notice.
                if ((value >= 0) && (value <= MaxDistance))
                {
                    m_accumulatedDistance = value;                    
                }                
            }
        }

        public string FeType
        {
            get { return m_feType; }
            set
            {
                // An unknown or null name makes the dictionary lookup throw inside the lambda,
                // which SendGFitCommand catches and reports as failure, so m_feType keeps its
                // value; with no module connected the lambda never runs and any name is stored.
                var result = SendGFitCommand(() => m_fe.setEquipmentType(FitnessEquipmentTypes[value]), value, "FeType");
                if (result) m_feType = value;
            }
        }

        public byte FieldID1 
        {
            get { return m_fieldID1; }
            set { m_fieldID1 = value; }
        }

        public uint FieldID1Value
        {
            get { return m_fieldID1Value; }
            set 
            {
                // The value setters for slots 1 to 5 each resend all slots at once, so set a
                // slot's FieldIDn before its value, or the value goes out under the old id.
                m_fieldID1Value = value;
                SendFeData();
            }
        }

        public byte FieldID2
        {
            get { return m_fieldID2; }
            set { m_fieldID2 = value; }
        }

        public uint FieldID2Value
        {
            get { return m_fieldID2Value; }
            set
            {
                m_fieldID2Value = value;
                SendFeData();
            }
        }

        public byte FieldID3
        {
            get { return m_fieldID3; }
            set { m_fieldID3 = value; }
        }

        public uint FieldID3Value
        {
            get { return m_fieldID3Value; }
            set
            {
                m_fieldID3Value = value;
                SendFeData();
            }
        }

        public byte FieldID4
        {
            get { return m_fieldID4; }
            set { m_fieldID4 = value; }
        }

        public uint FieldID4Value
        {
            get { return m_fieldID4Value; }
            set
            {
                m_fieldID4Value = value;
                SendFeData();
            }
        }

        public byte FieldID5
        {
            get { return m_fieldID5; }
            set { m_fieldID5 = value; }
        }

        public uint FieldID5Value
        {
            get { return m_fieldID5Value; }
            set
            {
                m_fieldID5Value = value;
                SendFeData();
            }
        }

        public byte FieldID6
        {
            get { return m_fieldID6; }
            set 
            { 
                m_fieldID6 = value;
                SendFeData();   // Resending because desktop simulator uses changing the field id as a "Send" trigger.
            }
        }

        /// <summary>
        /// Only stored; slot 6 is sent when FieldID6 is set, so set this value before that id.
        /// </summary>
        public uint FieldID6Value
        {
            get { return m_fieldID6Value; }
            set { m_fieldID6Value = value;
            
            }
        }

        public HrSelectionOptions HrSelectionType 
        {
            get { return m_hrSelectionType; }
            set
            {
                // Stored before the command and kept even if the module answers with an error,
                // unlike the other setters that talk to the module.
                m_hrSelectionType = value;
                // The cast works because HrSelectionOptions PROXIMITY 0 and LIST 1 equal
                // PairingMode's values.
                SendGFitCommand(() => m_fe.sendHrConfigurePairingMode((FeModule.PairingMode)value), value.ToString(), "Selection Mode");
            }
        }

        public List<HeartRateSensor> PossibleHrSensors
        {
            get
            {
                // Pruning first means a sensor not heard for more than five seconds drops out of
                // the list on the next read.
                RemoveStaleHrSensors();
                // Returns a sorted copy in HeartRateSensor's own ordering, so callers never hold
                // the live dictionary.
                List<HeartRateSensor> temp = new List<HeartRateSensor>(m_possibleHrSensors.Values);
                temp.Sort();
                return temp;
            }
        }

        public bool RequestWater
        {
            get { return m_requestWater; }
            set
            {
                var command = value ? FeModule.CustomEvents.REQUEST_WATER : FeModule.CustomEvents.STOP_REQUEST_WATER;
                var result = SendGFitCommand(() => m_fe.sendCustomEvent(command), command.ToString(), "Water Request");
                if (result) m_requestWater = value;
            }
        }

        public sbyte RssiThresholdSearching 
        {
            get { return m_rssiThresholdSearching; }
            set
            {
                // The module takes both thresholds in one command, so each setter sends its new
                // value together with the other threshold's cached value.
                var result = SendGFitCommand(() => m_fe.sendHrConfigureRssiThresholds(value, m_rssiThresholdPairing), value.ToString(), "Searching Rssi");
                if (result) m_rssiThresholdSearching = value;
            }
        }

        public sbyte RssiThresholdPairing 
        {
            get { return m_rssiThresholdPairing; }
            set 
            {
                var result = SendGFitCommand(() => m_fe.sendHrConfigureRssiThresholds(m_rssiThresholdSearching, value), value.ToString(), "Pairing Rssi");
                if (result) m_rssiThresholdPairing = value;
            }
        }

        public HeartRateSensor SelectedHr
        {
            get { return m_selectedHr; }
        }

        public ushort Speed
        {
            get { return m_speed; }
            set
            {
                if ((value >= 0) && (value <= MaxSpeed))
                {
                    m_speed = value;
                }
            }
        }

        public FeModule.StateEvents State 
        { 
            get { return m_state;}
            set
            {
                var result = SendGFitCommand(() => m_fe.sendFeSetStateCommand(value), value.ToString(), "State");
                if (result) m_state = value;
            }
        }

        public string GfitVersion
        {
            get { return m_gfitVersion; }
            set { m_gfitVersion = value; }
        }

        /// <summary>
        /// Starts without a module: PROXIMITY pairing, RSSI thresholds of -80 and -50, state READY
        /// and zeroed session values; none of these is sent to a module here.
        /// </summary>
        public FeManager()
        {
            m_foundDevice = false;
            m_hrSelectionType = HrSelectionOptions.PROXIMITY;
            m_possibleHrSensors = new Dictionary<ulong, HeartRateSensor>();
            m_rssiThresholdSearching = FeModule.DefaultSearchingRssi;
            m_rssiThresholdPairing = FeModule.DefaultPairingRssi;
            m_state = FeModule.StateEvents.READY;

            ClearSessionInfo();
        }

        /// <summary>
        /// Handler for the stick's serialError event; every error is logged through Debug, and only
        /// a lost connection changes state.
        /// </summary>
        private void AntErrorListener(ANT_Device sender, ANT_Device.serialErrorCode error, bool isCritical)
        {
            string error_msg;
            switch (error)
            {
                case ANT_Device.serialErrorCode.DeviceConnectionLost:
                    error_msg = "Device Connection Lost";
                    // Forgets the stick so later commands are skipped through m_foundDevice, then
                    // DeviceDisconnect tells the UI.
                    m_foundDevice = false;
                    m_antDevice = null;
                    DeviceDisconnect();

                    // Written directly instead of through State, so no command is sent to the lost
                    // module.
                    m_state = FeModule.StateEvents.READY;
                    break;
                case ANT_Device.serialErrorCode.SerialWriteError:
                    error_msg = "Serial Write Error";
                    break;
                case ANT_Device.serialErrorCode.SerialReadError:
                    error_msg = "Serial Read Error";
                    break;
                case ANT_Device.serialErrorCode.MessageLost_CrcError:
                    error_msg = "Message Lost: CRC Error";
                    break;
                case ANT_Device.serialErrorCode.MessageLost_QueueOverflow:
                    error_msg = "Message Lost: Queue Overflow";
                    break;
                case ANT_Device.serialErrorCode.MessageLost_TooLarge:
                    error_msg = "Message Lost: Too Large";
                    break;
                case ANT_Device.serialErrorCode.MessageLost_InvalidChannel:
                    error_msg = "Message Lost: Invalid Channel";
                    break;
                default:
                    error_msg = "Unknown";
                    break;
            }
            Debug("***Device Error: " + error_msg);
        }


        /// <summary>
        /// Builds one metric set from the elapsed time and every slot whose id is nonzero, in slot
        /// order 1 to 6, and sends it with the FeType string as the log label.
        /// </summary>
        public void SendFeData()
        {
            var feMetrics = new FeSetFeMetrics();

            // 0x20 is FeMetricFieldIds.ElapsedTime, so the elapsed time is part of every send even
            // when all slots are empty.
            feMetrics.AddFEMetric(0x20, ElaspedTime);
            if (FieldID1 != 0x00)
            {
                feMetrics.AddFEMetric(FieldID1, FieldID1Value);
            }

            if (FieldID2 != 0x00)
            {
                feMetrics.AddFEMetric(FieldID2, FieldID2Value);
            }

            if (FieldID3 != 0x00)
            {
                feMetrics.AddFEMetric(FieldID3, FieldID3Value);
            }

            if (FieldID4 != 0x00)
            {
                feMetrics.AddFEMetric(FieldID4, FieldID4Value);
            }

            if (FieldID5 != 0x00)
            {
                feMetrics.AddFEMetric(FieldID5, FieldID5Value);
            }

            if (FieldID6 != 0x00)
            {
                feMetrics.AddFEMetric(FieldID6, FieldID6Value);
            }

            SendGFitCommand(() => m_fe.sendFeMetrics(feMetrics), "Sending FE Metrics", FeType);
        }


        /// <summary>
        /// Sends a caller-built metric set as is, without the elapsed time or the slots.
        /// </summary>
        public void SendFEMetrics(MelmeTec.FEModule.FeSetFeMetrics metrics)
        {
            SendGFitCommand(() => m_fe.sendFeMetrics(metrics), "Sending FE Metrics", FeType);
        }

        /// <summary>
        /// Disconnect from the HR sensor
        /// </summary>
        public void ClearSelectedHeartRate()
        {
            // Called directly rather than through SendGFitCommand, so its answer isn't checked;
            // the selection below is cleared whether or not a module is connected.
            if (m_foundDevice)
            {
                m_fe.sendHrDisconnectCommand();
                HRDisconnect();
            }
            m_selectedHr = null;
        }

        /// <summary>
        /// Zeroes speed, distance, power and cadence only; elapsed time, accumulated distance and
        /// the metric slots keep their values.
        /// </summary>
        protected void ClearSessionInfo()
        {
            m_speed = 0;
            m_distance = 0;
            m_bikePower = 0;
            m_cadence = 0;
        }

        /// <summary>
        /// Used before rescanning sticks: resets the chosen stick's USB link and disposes it,
        /// leaving no module connected.
        /// </summary>
        private void ClearChoosenFeModule()
        {
            ClearSessionInfo();
            m_foundDevice = false;
            if (m_antDevice != null)
            {
                m_antDevice.ResetUSB();
                m_antDevice.Dispose();
                m_antDevice = null;
            }
        }


        /// <summary>
        /// Order matters: the error handler is attached before FeModule's constructor configures
        /// the channels, m_foundDevice turns true only once that constructor returns, and
        /// GetVersion runs last because it returns an empty string while m_foundDevice is false.
        /// </summary>
        public void ConnectToFeModule(ANT_Device selectedDevice)
        {
            Debug("ConnectToFeModule " + selectedDevice.getDeviceUSBInfo().printSerialString());
            try
            {
                ClearSessionInfo();
                selectedDevice.ResetUSB();
                m_antDevice = selectedDevice;
                m_antDevice.serialError += new ANT_Device.dSerialErrorHandler(AntErrorListener);

                //Enable ANT Managed Library debugging
                ANT_Managed_Library.ANT_Common.enableDebugLogs();

                // Throws ChipNotFECapableException when the channel setup isn't answered with
                // SUCCESS in time, and the lines after it are then skipped.
                m_fe = new FeModule(m_antDevice);
                m_foundDevice = true;
                m_fe.HrPacketReceived += m_fe_HrPacketReceived;
                m_fe.CustomEventReceived += AlertReceived;

                // A fresh table drops sensors scanned through a previous module.
                m_possibleHrSensors = new Dictionary<ulong, HeartRateSensor>();

                GfitVersion = GetVersion();
            }
            catch (ANT_Exception ex)
            {
                // On failure the exception is only logged; m_antDevice stays assigned with its
                // error handler attached.
                Console.WriteLine(ex);
            }
            catch (FeModule.ChipNotFECapableException ex)
            {
                Debug("Error: Chip Not FE Capable.");
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Runs for each HrData packet FeModule raises: scan responses feed the candidate table,
        /// and any other mode belongs to the paired connection.
        /// </summary>
        private void m_fe_HrPacketReceived(HeartRate hr)
        {
            if( hr.Mode == HeartRateConnectMode.SCAN_RESPONSE) //Scan Mode Response
            {
                // Only send scan events if we are not already paired to an HR Sensor
                if (m_selectedHr == null)
                {
                    HeartRateSensor sensor;
                    // An ID already heard updates its entry in place, so the table holds one entry
                    // per sensor.
                    if (m_possibleHrSensors.TryGetValue(hr.ID, out sensor))
                    {
                        sensor.UpdateValues(hr);
                    }
                    else
                    {
                        sensor = new HeartRateSensor(hr);
                        m_possibleHrSensors.Add(hr.ID, sensor);
                    }
                    HeartRateSensorScanMessage(sensor);
                }
            }
            else 
            {
                // Connected data message or a loss transition.

                 if((m_selectedHr != null) && (m_selectedHr.id == hr.ID))
                {
                    // Connected to the same device.
                    m_selectedHr.UpdateValues(hr);
                }
                else
                {
                    // Selected to a different HR sensor.
                    m_selectedHr = new HeartRateSensor(hr);
                    // Also reached for the first connected packet when nothing was selected, so
                    // HRDisconnect fires then too, before the connected message below.
                    HRDisconnect();
                    Console.Beep();
                }
                // Raised for every non-scan packet, with the updated or newly selected sensor.
                HeartRateSensorConnectedMessage(m_selectedHr);
            }
        }


        /// <summary>
        /// Like ClearChoosenFeModule but leaves the session values untouched.
        /// </summary>
        private void DisconnectChoosenFeModule()
        {
            if (m_antDevice != null)
            {
                m_antDevice.ResetUSB();
                m_antDevice.Dispose();
                m_antDevice = null;
            }
            m_foundDevice = false;
        }

        public void PairToHeartRateSensor(HeartRateSensor hrs)
        {
            // The sensor's type is cast to Protocol, where ANT is 0 and BLE is 1.
            var id = new HrSetDeviceId() { DeviceId = hrs.id, Protocol = (FeModule.Protocol)hrs.type };
            var result = SendGFitCommand(() => m_fe.sendHrSetDeviceId(id), hrs.idString, "Selecting Hr Sensor");
            // The sensor becomes selected only on a SUCCESS answer or when no module is connected;
            // scan events stop once it is set.
            if (result)
            {
                m_selectedHr = hrs;
                HeartRateSensorConnectedMessage(hrs);
                Console.Beep();
            }
        }

        public void SendFlipCommand()
        {
           SendGFitCommand(() => m_fe.sendCustomEvent(MelmeTec.FEModule.FeModule.CustomEvents.FLIP), "-", "Tile Flip");
        }

        /// <summary>
        /// Disposes the chosen stick, then resets and disposes every stick still waiting in
        /// m_antDevices; before any scan the null list returns early.
        /// </summary>
        public void ReleaseStick()
        {

            DisconnectChoosenFeModule();
            if (m_antDevices == null)
                return;
            foreach (ANT_Device d in m_antDevices)
            {
                d.ResetSystem();
                d.Dispose();
            }
            m_antDevices.Clear();
        }

        /// <summary>
        /// Disconnects the current module, opens every stick it can and returns their serial
        /// strings plus a final "None" entry; the opened sticks stay open until SetAntDevice or
        /// ReleaseStick.
        /// </summary>
        public List<string> GetAntDeviceList()
        {
            ClearChoosenFeModule();
            m_antDevices = new List<ANT_Device>();
            List<String> currentAntDevices = new List<String>();

            // Ends when opening another stick throws ANT_Exception; each stick that opens is
            // listed by its serial string and kept for SetAntDevice.
            while (ANT_Common.getNumDetectedUSBDevices() > 0)
            {
                try
                {
                    ANT_Device x = new ANT_Device();
                    currentAntDevices.Add(x.getDeviceUSBInfo().printSerialString());
                    m_antDevices.Add(x);
                } 
                catch(ANT_Exception)
                {
                    break;
                }
            }
            // "None" matches no stick, so passing it to SetAntDevice disposes every opened stick
            // and connects nothing.
            currentAntDevices.Add("None");
            return currentAntDevices;
        }

        /// <summary>
        /// Must follow GetAntDeviceList: connects the stick whose serial string equals antSerial,
        /// resets and disposes every other one, then empties the list.
        /// </summary>
        public void SetAntDevice(String antSerial)
        {
            foreach (ANT_Device d in m_antDevices)
            {
                if (antSerial.Equals(d.getDeviceUSBInfo().printSerialString()))
                {
                    ConnectToFeModule(d);
                }
                else
                {
                    d.ResetSystem();
                    d.Dispose();
                }
            }
            m_antDevices.Clear();
        }

        /// <summary>
        /// Returns the module's version string, or an empty string when no module is connected or
        /// the request throws, including FeModule's one-second timeout.
        /// </summary>
        private String GetVersion()
        {
            if (!m_foundDevice)
            {
                return "";
            }

            var timestamp = DateTime.Now;
            try
            {
                var command = m_fe.sendVersionRequest();
                return command.Version;
            }
            catch (Exception ex)
            {
                Debug("ERROR Get Version: - Response Time: " + timestamp.Subtract(DateTime.Now).ToString("ss\\.fff") + "\nRC: " + ex);
            }
            return "";
        }

        /// <summary>
        /// Tracks the attention flag from alert events: ALERT_RECEIVED sets it, ALERT_ACKED clears
        /// it and other events leave it; every event's name is passed to AlertMessage.
        /// </summary>
        private void AlertReceived(FeModule.CustomEvents evt)
        {
            //Port of the General FIT states.
            if (FeModule.CustomEvents.ALERT_RECEIVED == evt)
            {
                m_attentionRequested = true;
            }
            else if (FeModule.CustomEvents.ALERT_ACKED == evt)
            {
                m_attentionRequested = false;
            }

            AlertMessage(evt.ToString());
        }

        private void RemoveStaleHrSensors()
        {
            List<ulong> keysToRemove = new List<ulong>();
            DateTime now = DateTime.Now;

            foreach(HeartRateSensor hrs in m_possibleHrSensors.Values)
            {
                // Strictly greater: a sensor last heard 5.0 seconds ago stays, one heard 5.1
                // seconds ago is removed.
                if(now.Subtract(hrs.lastHeardFrom).TotalSeconds > StaleHrSensorTimeout)
                {
                    keysToRemove.Add(hrs.id);
                }
            }

            // Removal happens in a second loop because changing the dictionary while enumerating
            // Values would throw.
            foreach(ulong key in keysToRemove)
            {
                m_possibleHrSensors.Remove(key);
            }
        }


        /// <summary>
        /// Runs one module call and logs it under name and value; returns true on SUCCESS and false
        /// on any other code or exception, so callers commit a value only when this is true.
        /// </summary>
        private bool SendGFitCommand(Func<FeModule.StateCommandResponse> method, String value, String name)
        {
            if (!m_foundDevice)
            {
                // With no module the call is skipped and counted as success, so setters still
                // store their values.
                return true;
            }

            var timestamp = DateTime.Now;
            try
            {
                // Exceptions here include FeModule's TimeoutException when no answer arrives
                // within one second.
                var response = method();
                switch (response.Code)
                {
                    case MelmeTec.FEModule.FeModule.ResponseCode.SUCCESS:
                        Debug(name + ": " + value + " Response Time: " + timestamp.Subtract(DateTime.Now).ToString("ss\\.fff"));
                        return true;
                    default:
                        Debug("ERROR " + name + ": " + value + " Response Time: " + timestamp.Subtract(DateTime.Now).ToString("ss\\.fff") + "\nRC: " + response.Code);
                        return false;
                }
            }
            catch (Exception ex)
            {
                Debug("ERROR " + name + ": " + value + " Response Time: " + timestamp.Subtract(DateTime.Now).ToString("ss\\.fff") + "\nRC: " + ex);
                return false;
            }
        }

        public delegate void HrDelegate(HeartRate hr);

        /// <summary>
        /// Values mirror FeModule.PairingMode so HrSelectionType can cast one to the other.
        /// </summary>
        public enum HrSelectionOptions { PROXIMITY = 0, LIST };
    }
}
