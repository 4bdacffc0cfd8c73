/*
 * Shows an on/off lamp by toggling a black ellipse that covers it; TurnOn hides the cover and
 * TurnOff shows it again.
 */
namespace FitnessEquipmentSimulator
{
    using System.Windows.Controls;

    /// <summary>
    /// Logic for the simple console light
    /// </summary>
    public partial class ConsoleLight : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ConsoleLight()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Turns the lamp on
        /// </summary>
        public void TurnOn()
        {
            // Hidden rather than Collapsed keeps the ellipse's layout space, so the control's size
            // stays the same when the lamp switches.
            this.ui_cover.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Turns the lamp off
        /// </summary>
        public void TurnOff()
        {
            this.ui_cover.Visibility = System.Windows.Visibility.Visible;
        }
    }
}
