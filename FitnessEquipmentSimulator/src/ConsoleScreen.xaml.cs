/*
 * Provides the console screen as an empty grid control; its constructor only loads the markup and
 * adds no behaviour.
 */
namespace FitnessEquipmentSimulator
{
    using System.Windows.Controls;

    /// <summary>
    /// Logic for the console screen
    /// </summary>
    public partial class ConsoleScreen : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ConsoleScreen()
        {
            InitializeComponent();
        }
    }
}
