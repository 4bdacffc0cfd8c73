/*
 * Single shared FeManager subclass that drives the simulated equipment. A one-second timer
 * advances elapsed time, distance, power and cadence while a session is in use, and then sends FE
 * data. UI controls attach their own handlers to the same timer through AddUpdateEvent. Power and
 * session changes work by writing State and then reading it back, and the local flags change only
 * if the new state took. TogglePower must turn the unit on before InUse can become true, and Reset
 * is accepted only while paused.
 */
using System;
using System.Timers;
using MelmeTec.FEModule;
using static MelmeTec.FEModule.FeModule;

namespace FitnessEquipmentSimulator
{
    internal class Information : FeManager
    {
        /// <summary>
        /// Starts with an empty handler, so raising the event never meets a null delegate.
        /// </summary>
        public event Action<bool> GfitConfigurationChanged = (configured) => { };

        private const ushort DefaultSpeed = 1;
        private const int MillisecondsPerSecond = 1000;
        private const int SecondsPerMinute = 60;
        /// <summary>
        /// SecondsPerMinute squared, which is 3600.
        /// </summary>
        private const int SecondsPerHour = SecondsPerMinute*SecondsPerMinute;
        /// <summary>
        /// Minute or second values below this get a leading zero in Time.
        /// </summary>
        private const int TwoDigits = 10;
        /// <summary>
        /// Indexed by State's numeric value minus one in GetStateString.
        /// </summary>
        public static string[] StateNames = {"Off", "Ready", "In Use", "Finished"};

        private int m_cadenceInc;
        private static Information m_instance;
        private int m_powerInc;
        private ushort m_powerTarget;
        private Random m_rnd;
        private Timer m_timer;
        private bool m_inUse;
        private bool m_state_power;
        private bool m_autoConfigureFieldIds;
        private bool m_gfitConfigured;
        private static readonly object SyncRoot = new object();

        public bool IsImperial { get; set; }

        public bool InUse
        {
            get { return m_inUse; }
            set
            {
                // Setting the value it already has, or setting it while the power is off, does
                // nothing.
                if (m_inUse != value && StatePower)
                {
                    if (value)
                    {
                        // Requests the Start state and commits m_inUse and Speed only if the
                        // manager reports that state back.
                        State = StateEvents.Start;
                        if (StateEvents.Start == State)
                        {
                            m_inUse = value;
                            Speed = DefaultSpeed;
                        }
                    }
                    else
                    {
                        State = StateEvents.Pause;
                        if (StateEvents.Pause == State)
                        {
                            m_inUse = value;
                            Speed = 0;
                        }
                    }
                }
            }
        }

        public bool StatePower
        {
            get { return m_state_power; }
        }

        public bool AutoConfigureFieldIds
        {
            get { return m_autoConfigureFieldIds; }
            set { m_autoConfigureFieldIds = value; }
        }

        public string Time
        {
            get
            {
                // Formats ElaspedTime as mm:ss; for example, 125 gives "02:05". Because the
                // counter wraps at 3600, the minutes never go past 59.
                string mins = (ElaspedTime/SecondsPerMinute).ToString();
                string secs = (ElaspedTime%SecondsPerMinute).ToString();
                if (ElaspedTime/SecondsPerMinute < TwoDigits)
                    mins = "0" + mins;
                if (ElaspedTime%SecondsPerMinute < TwoDigits)
                    secs = "0" + secs;
                return mins + ":" + secs;
            }
        }

        public bool GfitConfigured
        {
            get { return m_gfitConfigured; }
            set
            {
                m_gfitConfigured = value;
                // Raises GfitConfigurationChanged with the new value on every set, even when the
                // value is unchanged.
                if (m_gfitConfigured)
                    GfitConfigurationChanged(value);
                else
                    GfitConfigurationChanged(value);
            }
        }

        public static Information Instance
        {
            get
            {
                // The lock makes the lazy creation run once even when several threads ask at the
                // same time.
                lock (SyncRoot)
                {
                    if (m_instance == null)
                        m_instance = new Information();
                    return m_instance;
                }
            }
        }

        private Information()
        {
            // The timer is enabled here, so ticks begin as soon as Instance is first read; the
            // interval is 1000 ms.
            m_timer = new Timer();
            m_timer.Elapsed += Update;
            m_timer.Interval = MillisecondsPerSecond;
            m_timer.Enabled = true;

            m_state_power = false;
            m_inUse = false;
            m_autoConfigureFieldIds = true;

            ElaspedTime = 0;
            m_powerTarget = ushort.MaxValue;
            m_powerInc = PowerIncMax;
            m_rnd = new Random();
        }

        public void AddUpdateEvent(ElapsedEventHandler uiUpdateDeligate)
        {
            // Handlers added here run on the timer thread after this class's own Update, since
            // delegates fire in the order they were subscribed.
            m_timer.Elapsed += uiUpdateDeligate;
        }

        public void ClearInfo()
        {
            // Session data is cleared only when no session is running.
            if (!InUse)
            {
                ClearSessionInfo();
                ClearSelectedHeartRate();
                ElaspedTime = 0;
            }
        }

        public void Reset()
        {
            // A reset is accepted only when the unit is paused and not in use, and the data is
            // cleared only if the manager moves to Reset.
            if (!InUse && StateEvents.Pause == State)
            {
                State = StateEvents.Reset;
                if (StateEvents.Reset == State)
                    ClearInfo();
            }
        }

        public void TogglePower()
        {
            // Power cannot be toggled during a session. Turning on goes through the Reset state,
            // turning off goes through Off, and the flag flips only if the transition is
            // confirmed.
            if (!InUse)
            {
                if (!m_state_power)
                {
                    State = StateEvents.Reset;
                    if (StateEvents.Reset == State)
                    {
                        ClearInfo();
                        m_state_power = true;
                    }
                }
                else
                {
                    State = StateEvents.Off;
                    if (StateEvents.Off == State)
                    {
                        ClearInfo();
                        m_state_power = false;
                    }
                }
            }
        }

        public void SendAutoConfigureFieldIds()
        {
            // Sends two batches: a common set of metric IDs, then a set chosen by equipment type.
            if (AutoConfigureFieldIds)
            {
                var common = new FeSetFeMetrics();
                common.AddFEMetric(32, 0);
                common.AddFEMetric(33, 0);
                common.AddFEMetric(2, 0);
                common.AddFEMetric(44, 0);
                common.AddFEMetric(45, 0);
                common.AddFEMetric(46, 0);
                common.AddFEMetric(3, 0);
                common.AddFEMetric(4, 0);
                common.AddFEMetric(5, 0);
                common.AddFEMetric(48, 0);
                common.AddFEMetric(49, 0);
                SendFEMetrics(common);

                common = new FeSetFeMetrics();
                // The type names must match exactly; any other FeType sends only the common batch.
                switch (FeType)
                {
                    case "Treadmill":
                        common.AddFEMetric(35, 0);
                        common.AddFEMetric(96, 0);
                        common.AddFEMetric(47, 0);
                        common.AddFEMetric(36, 0);
                        common.AddFEMetric(37, 0);
                        SendFEMetrics(common);
                        break;
                    case "Elliptical":
                        common.AddFEMetric(1, 0);
                        common.AddFEMetric(37, 0);
                        common.AddFEMetric(39, 0);
                        common.AddFEMetric(42, 0);
                        common.AddFEMetric(47, 0);
                        common.AddFEMetric(96, 0);
                        common.AddFEMetric(35, 0);
                        SendFEMetrics(common);
                        break;
                    case "Rower":
                        common.AddFEMetric(1, 0);
                        common.AddFEMetric(42, 0);
                        common.AddFEMetric(34, 0);
                        common.AddFEMetric(41, 0);
                        common.AddFEMetric(96, 0);
                        SendFEMetrics(common);
                        break;
                    case "Climber":
                        common.AddFEMetric(42, 0);
                        common.AddFEMetric(40, 0);
                        common.AddFEMetric(35, 0);
                        common.AddFEMetric(38, 0);
                        common.AddFEMetric(50, 0);
                        SendFEMetrics(common);
                        break;
                    case "Trainer":
                        common.AddFEMetric(1, 0);
                        common.AddFEMetric(96, 0);
                        common.AddFEMetric(34, 0);
                        common.AddFEMetric(42, 0);
                        common.AddFEMetric(43, 0);
                        SendFEMetrics(common);
                        break;
                }
            }
        }

        public string GetStateString()
        {
            // Subtracts one from State's numeric value to index StateNames.
            return StateNames[(int)State - 1];
        }

        private void Update(Object sender, EventArgs e)
        {
            if (SelectedHr != null)
            {
                // A stale selected sensor is dropped only in the Reset state, not while a session
                // is paused or running.
                if (DateTime.Now.Subtract(SelectedHr.lastHeardFrom).TotalSeconds > HeartRateSensor.HeartRateTimeout && State == StateEvents.Reset)
                    ClearSelectedHeartRate();
            }

            if (m_inUse)
            {
                // The counter wraps from 3599 back to 0.
                ElaspedTime = (ushort) ((ElaspedTime + 1)%(SecondsPerHour)); // Wrap timer at 1 hour

                // Adds a thousandth of Speed each tick. Fractions build up in AccumulatedDistance,
                // and Distance is its truncation; at Speed 1, Distance rises by one every 1000
                // ticks.
                AccumulatedDistance += (Speed/(double)(1000));
                Distance = (ushort)(AccumulatedDistance);

                SimulateBikePower();
                SimulateCadence();
                SendFeData();
            }
        }

        private void SimulateBikePower()
        {
            // Once power comes within PowerIncMax of the target, a new target is drawn from
            // PowerRandomMin up to 65534.
            if (BikePower < (m_powerTarget + PowerIncMax) && BikePower >(m_powerTarget - PowerIncMax))
                m_powerTarget = (ushort)m_rnd.Next(PowerRandomMin, ushort.MaxValue);

            // Draws a step from 1 to PowerIncMax−1 and points it toward the target.
            m_powerInc = m_rnd.Next(1, PowerIncMax);
            if (BikePower > m_powerTarget)
                m_powerInc *= (-1);
            // A negative step cast to ushort becomes 65536 minus its size; for example, −5 becomes
            // 65531.
            BikePower += (ushort)m_powerInc;
        }

        private void SimulateCadence()
        {
            // Cadence reverses direction only at the bounds: downward at CadenceMax or above,
            // upward below CadenceRandomMin. Between the bounds it keeps the last direction, which
            // starts at zero.
            if (Cadence >= CadenceMax)
                m_cadenceInc = -CadenceIncMag;
            else if (Cadence < CadenceRandomMin)
                m_cadenceInc = CadenceIncMag;
            Cadence += (byte)m_cadenceInc;
        }
    }
}
