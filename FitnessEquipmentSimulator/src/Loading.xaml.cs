/*
 * A spinner of twelve dots whose opacities rotate one step every 200 ms while its timer runs. The
 * timer is created disabled and is started and stopped through StartTick and StopTick; HrDisplay
 * calls these when no sensor is selected and when one appears. Each tick is queued onto the UI
 * dispatcher, because the timer fires on another thread.
 */
using System;
using System.Timers;
using System.Windows;
using System.Windows.Controls;

namespace FitnessEquipmentSimulator
{
    /// <summary>
    ///     Interaction logic for loading.xaml
    /// </summary>
    public partial class Loading : UserControl
    {
        private int m_index;
        private Timer m_tickTimer;
        /// <summary>
        /// Twelve levels, one for each dot, fading from fully opaque to almost invisible.
        /// </summary>
        private double[] m_opacityLevels = new double[] {1, 0.9, 0.8, 0.7, 0.6, 0.5, 0.4, 0.3, 0.2, 0.1, 0.05, 0.01};

        public Loading()
        {
            InitializeComponent();
            m_index = 0;
            m_tickTimer = new Timer();
            m_tickTimer.Elapsed += Update;
            // At 200 ms per step, a full rotation of the twelve levels takes 2.4 seconds.
            m_tickTimer.Interval = 200;
        }

        public void StartTick()
        {
            m_tickTimer.Enabled = true;
        }

        public void StopTick()
        {
            m_tickTimer.Enabled = false;
        }

        public void Update(Object sender, EventArgs e)
        {
            try
            {
                // The Elapsed event arrives off the UI thread, and the dot elements can only be
                // changed on the dispatcher.
                Dispatcher.BeginInvoke(new Action(() => {
                    // Kept between 0 and 11; it is advanced inside the dispatched action, so only
                    // the UI thread changes it.
                    m_index = (m_index + 1) % m_opacityLevels.Length;
                    // Each dot takes the level offset by its position, so the opaque dot moves
                    // d12, d1, d2 and so on; at index 1, d1 gets (1+11)%12 = 0, which is opacity
                    // 1.
                    ui_d12.Opacity = m_opacityLevels[(m_index % m_opacityLevels.Length)];
                    ui_d11.Opacity = m_opacityLevels[(m_index + 1) % m_opacityLevels.Length];
                    ui_d10.Opacity = m_opacityLevels[(m_index + 2) % m_opacityLevels.Length];
                    ui_d9.Opacity = m_opacityLevels[(m_index + 3) % m_opacityLevels.Length];
                    ui_d8.Opacity = m_opacityLevels[(m_index + 4) % m_opacityLevels.Length];
                    ui_d7.Opacity = m_opacityLevels[(m_index + 5) % m_opacityLevels.Length];
                    ui_d6.Opacity = m_opacityLevels[(m_index + 6) % m_opacityLevels.Length];
                    ui_d5.Opacity = m_opacityLevels[(m_index + 7) % m_opacityLevels.Length];
                    ui_d4.Opacity = m_opacityLevels[(m_index + 8) % m_opacityLevels.Length];
                    ui_d3.Opacity = m_opacityLevels[(m_index + 9) % m_opacityLevels.Length];
                    ui_d2.Opacity = m_opacityLevels[(m_index + 10) % m_opacityLevels.Length];
                    ui_d1.Opacity = m_opacityLevels[(m_index + 11) % m_opacityLevels.Length];
                }));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }
    }
}
