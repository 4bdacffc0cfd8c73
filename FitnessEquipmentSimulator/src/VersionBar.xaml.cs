/*
 * Keeps a label showing GfitVersion from the shared Information object. It rewrites the label on
 * every Information update event rather than once, so a value that arrives later still appears.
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
    /// Interaction logic for VersionBar.xaml
    /// </summary>
    public partial class VersionBar : UserControl
    {
        private Information m_info;

        public VersionBar()
        {
            InitializeComponent();
            m_info = Information.Instance;
            m_info.AddUpdateEvent(new ElapsedEventHandler(Update));
        }

        /// <summary>
        /// The event may fire away from the UI thread, so the label write is queued through the
        /// dispatcher.
        /// </summary>
        public void Update(object sender, EventArgs e)
        {
            try
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                  ui_gfit_Version.Content = m_info.GfitVersion;
                }));
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc.StackTrace);
            }
        }
    }
}
