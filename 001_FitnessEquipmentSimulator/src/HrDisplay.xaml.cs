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
                Dispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        if (Visibility == Visibility.Visible)
                        {
                            if (m_info.SelectedHr != null)
                            {
                                if (ui_loading.Visibility != Visibility.Hidden)
                                {
                                    ui_loading.Visibility = Visibility.Hidden;
                                    ui_loading.StopTick();
                                }
                                ui_id.Content = m_info.SelectedHr.idString;
                                if (m_info.SelectedHr.heartRate == FeManager.InvalidHeartRate || DateTime.Now.Subtract(m_info.SelectedHr.lastHeardFrom).TotalSeconds > HeartRateSensor.HeartRateTimeout)
                                    ui_hr.Content = "--";
                                else
                                    ui_hr.Content = m_info.SelectedHr.heartRate;
                                ui_rssi.Content = m_info.SelectedHr.rssi;
                                ui_type.Content = m_info.SelectedHr.GetTypeString();
                            }
                            else
                            {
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
