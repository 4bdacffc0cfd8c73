/*
 * Shows every Information Debug string as a line in a list that holds at most 200 entries,
 * dropping the oldest first. Each line is queued onto the control's dispatcher before the list is
 * touched. When the scroll box is checked, the view follows the newest entry.
 */
using System;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Controls;
using System.Timers;
using System.Diagnostics;

namespace FitnessEquipmentSimulator
{
    /// <summary>
    /// Interaction logic for MessagePanel.xaml
    /// </summary>
    public partial class MessagePanel : UserControl
    {
        private Information m_info;
        private const int MaxNumberOfPacketItems = 200;

        public MessagePanel()
        {
            InitializeComponent();
            m_info = Information.Instance;
            m_info.Debug += PacketListener;
        }
        
        /// <summary>
        /// Removing index 0 after each add keeps the count at 200; the 201st line pushes out the
        /// first.
        /// </summary>
        private void PacketListener(String str)
        {
            try
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    ListBoxItem lbi = new ListBoxItem();
                    lbi.Content = str;
                    ui_packetBox.Items.Add(lbi);
                    if(ui_packetBox.Items.Count > MaxNumberOfPacketItems)
                    {
                        ui_packetBox.Items.RemoveAt(0);
                    }
                    // IsChecked is a nullable bool, so an unset box counts as unchecked.
                    if (ui_scrollBox.IsChecked == true)
                    {
                        ui_packetBox.ScrollIntoView(lbi);
                    }
                }));
            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
            }
        }
    }
}
