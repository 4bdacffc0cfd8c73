/*
 * One entry in a list of heart-rate sensors: UpdateValues copies a sensor's fields into the labels
 * and remembers the sensor for getSensor, and ClearHeartRateSensor blanks the labels and forgets
 * it.
 */
using System.Windows.Controls;

namespace FitnessEquipmentSimulator
{
    /// <summary>
    ///     Interaction logic for hrmenuoption.xaml
    /// </summary>
    public partial class HrMenuOption : UserControl
    {
        private HeartRateSensor heartRateSensor;

        public HrMenuOption()
        {
            InitializeComponent();
        }

        public void UpdateValues(HeartRateSensor hrs)
        {
            heartRateSensor = hrs;
            ui_id.Content = hrs.idString;
            ui_type.Content = hrs.GetTypeString();
            ui_rssi.Content = hrs.rssi;
            ui_hrOrName.Content = hrs.GetHrOrName();
        }

        public void ClearHeartRateSensor()
        {
            heartRateSensor = null;
            ui_id.Content = " ";
            ui_type.Content = " ";
            ui_rssi.Content = " ";
            ui_hrOrName.Content = " ";
        }

        public HeartRateSensor getSensor()
        {
            return heartRateSensor;
        }
    }
}
