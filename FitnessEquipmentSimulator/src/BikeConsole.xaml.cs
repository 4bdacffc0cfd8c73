/*
 * A WPF control for a simulated bike console that turns button presses into calls on the shared
 * Information singleton and shows its state on lights and displays. The constructor subscribes to
 * Information's update, heart-rate disconnect and configuration events. The update and disconnect
 * handlers queue their UI changes onto the dispatcher thread. While the console is off, every
 * button except power just calls Power() to switch it on. While on, a press changes Information
 * when InUse is set, or moves through the main display's menu when it is not.
 */
using System.Windows;
using System.Windows.Media.Effects;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Timers;
using System.Windows.Threading;
using System.Windows.Interop;
using System;
using System.Runtime.CompilerServices;

namespace FitnessEquipmentSimulator
{
    /// <summary>
    /// Interaction logic for BikeConsole.xaml
    /// </summary>
    public partial class BikeConsole : UserControl
    {
        private const double HighlightOpacity = 0.09;
        private const double RegularOpacity = 0.01;

        /// <summary>
        /// Shared singleton that holds the console state; the handlers read and change it instead
        /// of keeping state of their own.
        /// </summary>
        private Information m_info;

        public BikeConsole()
        {
            InitializeComponent();
            m_info = Information.Instance;

            m_info.AddUpdateEvent(Update);
            m_info.HRDisconnect += HRDisconnected;
            m_info.GfitConfigurationChanged += GfitConfigurationChanged;
        }

        public void Update(object sender, EventArgs e)
        {
            try
            {
                // BeginInvoke queues the light changes on the UI thread and returns at once, so
                // the catch below sees only queuing errors, not errors thrown later inside the
                // lambda.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Update UI here.
                    if (m_info.SelectedHr != null)
                        ui_clearHrLight.TurnOn();
                    else
                        ui_clearHrLight.TurnOff();

                    // The heart-rate light follows whether SelectedHr is set, and the attention
                    // light follows AttentionRequested, each time an update is raised.
                    if (m_info.AttentionRequested == true)
                        ui_attentionRequest.TurnOn();
                    else
                        ui_attentionRequest.TurnOff();
                }));
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc.StackTrace);
            }
        }

        private void HRDisconnected()
        {
            try
            {
                // A heart-rate disconnect restarts the main display through PowerOn on the UI
                // thread.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Update UI here.
                    ui_mainDisplay.PowerOn();

                }));
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc.StackTrace);
            }
        }

        private void GfitConfigurationChanged(bool GfitConfiguration)
        {
            // True enables the console at full opacity; false disables it and dims it to 0.3.
            if (GfitConfiguration == true)
            {
                ui_BikeConsole.IsEnabled = true;
                ui_BikeConsole.Opacity = 1;
            }
            else
            {
                ui_BikeConsole.IsEnabled = false;
                ui_BikeConsole.Opacity = 0.3;
            }
        }

        private void Power()
        {
            // The toggle runs first, so the branch below acts on the new power state.
            m_info.TogglePower();
            if (m_info.StatePower == true)
            {
                ui_mainDisplay.Visibility = Visibility.Visible;

                ui_secondDisplay.Visibility = Visibility.Visible;
                ui_mainDisplay.PowerOn();
            }
            else
            {
                // PowerOff runs on the display before it is hidden.
                ui_mainDisplay.PowerOff();
                ui_mainDisplay.Visibility = Visibility.Hidden;

                ui_secondDisplay.Visibility = Visibility.Hidden;
            }
        }

        private void UpdateUI()
        {
        }

        private void ui_flip_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // When on, a flip press sends a flip command. When off, it switches the console on.
            if (m_info.StatePower == true)
                m_info.SendFlipCommand();
            else
                Power();
        }

        private void ui_clear_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (m_info.StatePower == true)
            {
                // Clearing acts only while a heart rate is selected. It clears the selection and
                // the display and shows the heart-rate light.
                if (m_info.SelectedHr != null)
                {
                    m_info.ClearSelectedHeartRate();
                    ui_mainDisplay.Clear();
                    ui_clearHrLight.Visibility = Visibility.Visible;
                }
            }
            else
                Power();
        }

        private void ui_down_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (m_info.StatePower == true)
            {
                if (m_info.InUse == true)
                {
                    // Speed drops only while above 1, so presses stop at 1 (5 becomes 4, 1 stays
                    // 1). The ushort cast is needed because ushort arithmetic yields int.
                    if (m_info.Speed > 1)
                        m_info.Speed = (ushort)(m_info.Speed - 1);
                }
                else
                    ui_mainDisplay.Down();
            }
            else
                Power();
        }

        private void ui_water_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (m_info.StatePower == true)
            {
                // Each press flips RequestWater, and the water light follows the new value.
                m_info.RequestWater = !m_info.RequestWater;
                if (m_info.RequestWater == true)
                    ui_waterLight.TurnOn();
                else
                    ui_waterLight.TurnOff();
            }
            else
                Power();
        }

        private void ui_select_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (m_info.StatePower == true)
            {
                if (m_info.InUse == false)
                    ui_mainDisplay.Select();
            }
            else
                Power();
        }

        private void ui_start_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (m_info.StatePower == true)
            {
                if (m_info.InUse == false)
                    m_info.InUse = true;

                // Start on the display is called on every press, even when InUse was already true.
                ui_mainDisplay.Start();
            }
            else
                Power();
        }

        private void ui_stop_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (m_info.StatePower == true)
            {
                // The first press while in use only ends use. A press while idle resets
                // Information and restarts the main display.
                if (m_info.InUse == true)
                    m_info.InUse = false;
                else
                {
                    m_info.Reset();
                    ui_mainDisplay.PowerOn();
                }
            }
            else
                Power();
        }

        private void ui_power_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Power is ignored while in use, so the console cannot be switched off during a
            // session.
            if (m_info.InUse == false)
                Power();
        }

        private void ui_up_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (m_info.StatePower == true)
            {
                // While in use, each press raises Speed by one. Otherwise it moves up in the
                // display's menu.
                if (m_info.InUse == true)
                    m_info.Speed = (ushort)(m_info.Speed + 1);
                else
                    ui_mainDisplay.Up();
            }
            else
                Power();
        }
    }
}
