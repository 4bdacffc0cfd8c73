/*
 * Shows the elapsed time held by the shared Information object, rewriting the label each time the
 * Information update event fires.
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
    /// Interaction logic for SecondScreen.xaml
    /// </summary>
    public partial class SecondScreen : UserControl
    {
        /// <summary>
        /// Converts metres per second to miles per hour, and metres to miles.
        /// </summary>
        private const double ImperialSpeedConverter = 2.23694;
        private const double ImperialDistanceConverter = 0.000621371;
        private Information m_info;

        public SecondScreen()
        {
            InitializeComponent();
            m_info = Information.Instance;
            m_info.AddUpdateEvent(new ElapsedEventHandler(Update));
        }

        /// <summary>
        /// The update event may fire away from the UI thread, so the label change is queued through
        /// BeginInvoke.
        /// </summary>
        public void Update(object sender, EventArgs e)
        {
            try
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    ui_time.Content = m_info.Time;
                }));
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc.StackTrace);
            }
        }
    }
}
