/*
 * Shows one of three overlaid child controls (heart-rate view, monitor menu, message), or none,
 * according to a ScreenState. The State setter is the only place that changes their visibility.
 * The public methods respond to console actions and choose the next state from the shared
 * Information instance's machine state, selection type and selected monitor. Monitor disconnects
 * raised by Information are moved onto the UI dispatcher before they change the state.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MelmeTec.FEModule;
using System.Windows.Threading;

namespace FitnessEquipmentSimulator
{
    /// <summary>
    /// Interaction logic for MainScreen.xaml
    /// </summary>
    public partial class MainScreen : UserControl
    {
        #region Types etc

        /// <summary>
        /// OFF hides every child; LIST, HR and NO_HR each show exactly one of them.
        /// </summary>
        private enum ScreenState { OFF, LIST, HR, NO_HR };

        #endregion Types etc


        #region Member variables

        private Information m_info;

        private ScreenState m_state;

        #endregion Member variables

        #region Properties

        private ScreenState State
        {
            get
            {
                return m_state;
            }
            set
            {
                // Sets all three visibilities on every assignment, so at most one child is ever
                // visible whatever the previous state was.
                m_state = value;
                switch (m_state)
                {
                    case ScreenState.OFF:
                        ui_hrDisplay.Visibility = Visibility.Hidden;
                        ui_hrMenuDisplay.Visibility = Visibility.Hidden;
                        ui_messageDisplay.Visibility = Visibility.Hidden;
                        break;

                    case ScreenState.LIST:
                        ui_hrDisplay.Visibility = Visibility.Hidden;
                        ui_hrMenuDisplay.Visibility = Visibility.Visible;
                        ui_messageDisplay.Visibility = Visibility.Hidden;
                        break;

                    case ScreenState.HR:
                        ui_hrDisplay.Visibility = Visibility.Visible;
                        ui_hrMenuDisplay.Visibility = Visibility.Hidden;
                        ui_messageDisplay.Visibility = Visibility.Hidden;
                        break;

                    case ScreenState.NO_HR:
                        ui_hrDisplay.Visibility = Visibility.Hidden;
                        ui_hrMenuDisplay.Visibility = Visibility.Hidden;
                        ui_messageDisplay.Visibility = Visibility.Visible;
                        break;
                }
            }
        }

        #endregion Properties

        #region Construction

        public MainScreen()
        {
            InitializeComponent();

            // Holds the shared instance; every decision below reads its current values at call
            // time.
            m_info = Information.Instance;

            // Routes every disconnect reported by Information to DeviceLost for the life of this
            // control.
            m_info.DeviceDisconnect += DeviceLost;
        }

        #endregion Construction

        #region Public functions

        public void PowerOn()
        {
            // For INUSE or IDLE the selection type decides. If it is neither PROXIMITY nor LIST, State
            // is not assigned and the current screen stays, for example OFF.
            if ((MelmeTec.FEModule.FeModule.StateEvents.INUSE == m_info.State) || 
                (MelmeTec.FEModule.FeModule.StateEvents.IDLE == m_info.State))
            {
                if (FeManager.HrSelectionOptions.PROXIMITY == m_info.HrSelectionType)
                {
                    State = ScreenState.HR;
                }
                else if (FeManager.HrSelectionOptions.LIST == m_info.HrSelectionType)
                {
                    State = ScreenState.LIST;
                }
            }
            else
            {
                // In any other machine state the view depends only on whether a monitor has
                // already been chosen.
                if (null != m_info.SelectedHr)
                {
                    State = ScreenState.HR;
                }
                else
                {
                    State = ScreenState.NO_HR;
                }
            }
        }

        public void PowerOff()
        {
            State = ScreenState.OFF;
        }

        public void Up()
        {
            // Navigation is ignored unless the monitor list is showing.
            if (ScreenState.LIST == State)
            {
                ui_hrMenuDisplay.Up();
            }
        }

        public void Down()
        {
            if (ScreenState.LIST == State)
            {
                ui_hrMenuDisplay.Down();
            }
        }

        public void Select()
        {
            if (ScreenState.LIST == State)
            {
                // The menu handles the choice first, then the heart-rate view replaces the list.
                ui_hrMenuDisplay.Select();
                State = ScreenState.HR;
            }
        }

        public void Clear()
        {
            // While the machine is in use, clearing shows the no-monitor message. Otherwise it
            // re-runs the power-on choice.
            if (m_info.InUse)
            {
                State = ScreenState.NO_HR;
            }
            else
            {
                PowerOn();
            }
        }

        public void Start()
        {
            // Applies from any current state, including OFF.
            State = (null == m_info.SelectedHr) ? ScreenState.NO_HR : ScreenState.HR;
        }

        #endregion Public functions

        #region Callbacks

        public void DeviceLost()
        {
            try
            {
                // The event can arrive off the UI thread, so the change is queued on the
                // dispatcher rather than touching the controls directly.
                Dispatcher.BeginInvoke(new Action(delegate
                {
                    State = ScreenState.NO_HR;
                }));
            }
            catch (Exception e)
            {
                // A failure to queue is only printed, and the screen keeps its current state.
                Console.WriteLine(e.StackTrace);
            }
         }

        #endregion Callbacks
    }
}
