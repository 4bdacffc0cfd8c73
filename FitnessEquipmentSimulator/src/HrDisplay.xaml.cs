/*
 * Shows the currently selected heart-rate sensor and swaps to a loading spinner while none is
 * selected. The control registers Update on the shared Information timer, so Update runs about
 * once a second on a timer thread and pushes its work onto the UI dispatcher. A hidden control
 * skips the refresh.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace FitnessEquipmentSimulator
{
    /// <summary>
    ///     Interaction logic for hrdisplay.xaml
    /// </summary>
    public partial class HrDisplay : UserControl
    {
        private Information m_info;

        public HrDisplay()
        {
            InitializeComponent();
            m_info = Information.Instance;
            m_info.AddUpdateEvent(Update);
        }

        public void Update(Object sender, EventArgs e)
        {
            try
            {
                // The timer raises Elapsed off the UI thread, so the WPF labels can only be
                // touched through the dispatcher; the catch covers only the queuing, not the body
                // of the lambda.
                Dispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        if (Visibility == Visibility.Visible)
                        {
                            HeartRateSensor selectedHr = m_info.SelectedHr;
                            if (selectedHr != null)
                            {
                                // The spinner is hidden and stopped only on the first tick after a
                                // sensor appears, so later ticks do not restart it.
                                if (ui_loading.Visibility != Visibility.Hidden)
                                {
                                    ui_loading.Visibility = Visibility.Hidden;
                                    ui_loading.StopTick();
                                }
                                ui_id.Content = selectedHr.idString;
                                // Shows "--" when the reading is marked invalid or is more than
                                // HeartRateTimeout (15) seconds old.
                                if (selectedHr.heartRate == FeManager.InvalidHeartRate || DateTime.Now.Subtract(selectedHr.lastHeardFrom).TotalSeconds > HeartRateSensor.HeartRateTimeout)
                                    ui_hr.Content = "--";
                                else
                                    ui_hr.Content = selectedHr.heartRate;
                                ui_rssi.Content = selectedHr.rssi;
                                ui_type.Content = selectedHr.GetTypeString();
                            }
                            else
                            {
                                // Blanks the fields and starts the spinner once when the selection
                                // disappears; later ticks without a sensor leave it running.
                                if (ui_loading.Visibility != Visibility.Visible)
                                {
                                    ui_loading.Visibility = Visibility.Visible;
                                    ui_id.Content = " ";
                                    ui_hr.Content = " ";
                                    ui_rssi.Content = " ";
                                    ui_type.Content = " ";
                                    ui_loading.StartTick();
                                }
                            }
                        }
                    }));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }
    }
}
