/*
 * Hosts the console's background as an empty grid; the constructor only loads the markup and adds
 * no further logic.
 */
namespace FitnessEquipmentSimulator
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for BikeConsoleBackground.xaml
    /// </summary>
    public partial class BikeConsoleBackground : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public BikeConsoleBackground()
        {
            InitializeComponent();
        }
    }
}
