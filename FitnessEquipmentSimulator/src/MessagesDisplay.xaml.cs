/*
 * Only loads its XAML layout; the constructor has no logic beyond InitializeComponent.
 */
using System.Net.Sockets;
using System.Windows;
using System.Windows.Controls;

namespace FitnessEquipmentSimulator
{
    /// <summary>
    /// Interaction logic for MessagesDisplay.xaml
    /// </summary>
    public partial class MessagesDisplay : UserControl
    {
        public MessagesDisplay()
        {
            InitializeComponent();
        }
    }
}
