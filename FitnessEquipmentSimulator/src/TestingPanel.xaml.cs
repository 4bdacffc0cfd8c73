/*
 * Records a test run: one button cycles Ready, Testing and Finished, starting, stopping and
 * clearing in turn. Start opens a text file named after the title, writes a header and locks the
 * options. While Testing, scan, connection and alert events from Information are appended with a
 * timestamp when their check box is ticked, and a 100 ms timer refreshes the elapsed time. Stop
 * writes a footer and closes the file. It runs from the button, or from a sensor connection when
 * that option is ticked.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading;
using System.Timers;
using System.Diagnostics;

namespace FitnessEquipmentSimulator
{
    /// <summary>
    /// Interaction logic for TestingPanel.xaml
    /// </summary>
    public partial class TestingPanel : UserControl
    {
        enum State { Ready, Testing, Finished };
        /// <summary>
        /// Serves both as the padding threshold and as the divisor that turns milliseconds into
        /// hundredths, so 987 ms becomes 98.
        /// </summary>
        private const int TwoDigits = 10;

        /// <summary>
        /// Open only between Start and Stop; the listeners write only while testState is Testing.
        /// </summary>
        private StreamWriter file;
        private Information m_info;
        private State testState;
        private DateTime start;
        private System.Timers.Timer m_timer;
        /// <summary>
        /// Separator written around the header and the footer.
        /// </summary>
        private string line = "************************************************************";

        public TestingPanel()
        {
            InitializeComponent();
            m_info = Information.Instance;
            m_info.AlertMessage += new Action<string>(AlertListener);
            m_info.HeartRateSensorScanMessage += new Action<HeartRateSensor>(PacketListener);
            m_info.HeartRateSensorConnectedMessage += new Action<HeartRateSensor>(ConnectionListener);
            // The timer is created idle; Start enables it and Stop disables it.
            m_timer = new System.Timers.Timer();
            m_timer.Interval = 100;
            m_timer.Elapsed += new ElapsedEventHandler(Update);
            testState = State.Ready;
            // Closing the application while Testing writes the footer and closes the file.
            Dispatcher.ShutdownStarted += (sender, e) => Stop();
        }

        /// <summary>
        /// The button's action depends on the state; each action moves the state one step along the
        /// cycle.
        /// </summary>
        private void ui_start_MouseDown(object sender, MouseButtonEventArgs e)
        {
            switch (testState)
            {
                case State.Ready:
                    Start();
                    break;
                case State.Testing:
                    Stop();
                    break;
                case State.Finished:
                    Clear();
                    break;
            }
        }

        /// <summary>
        /// All listeners queue their work onto the dispatcher, so the state and file are only used
        /// on the UI thread, one event at a time.
        /// </summary>
        private void AlertListener(string str)
        {
           try
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    bool isChecked = ui_alerts.IsChecked == true;
                    if(isChecked)
                    {
                        if(testState == State.Testing)
                        {
                            // In the timestamp, hh is the 12-hour hour and ff is hundredths of a
                            // second.
                            file.WriteLine(DateTime.Now.ToString("yyyy:MM:dd:hh:mm:ss:ff") + " ALERT: " + str);
                        }
                        
                    }
                }));
            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
            }
        }

        /// <summary>
        /// Logs the connection first, so its line reaches the file before Stop writes the footer
        /// and closes it.
        /// </summary>
        private void ConnectionListener(HeartRateSensor hrs)
        {
            try
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    bool isChecked = ui_connectedPackets.IsChecked == true;
                    if(isChecked)
                    {
                        if(testState == State.Testing)
                        {
                            file.WriteLine(DateTime.Now.ToString("yyyy:MM:dd:hh:mm:ss:ff") + " Connected: " + hrs.ToString());
                        }
                        
                    }

                    isChecked = ui_sensorConnect.IsChecked == true;
                    if(isChecked)
                    {
                        if(testState == State.Testing)
                        {
                            Stop();
                        }
                    }
                }));
            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
            }
        }

        /// <summary>
        /// Logs each scanned sensor when scan logging is ticked.
        /// </summary>
        private void PacketListener(HeartRateSensor hrs)
        {
            try
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    bool isChecked = ui_scanPackets.IsChecked == true;
                    if(isChecked)
                    {
                        if(testState == State.Testing)
                        {
                            file.WriteLine(DateTime.Now.ToString("yyyy:MM:dd:hh:mm:ss:ff") + " Scan: " + hrs.ToString());
                        }
                        
                    }
                }));
            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
            }
        }

        /// <summary>
        /// Driven by m_timer every 100 ms; the elapsed time refreshes only while testing.
        /// </summary>
        public void Update(object sender, EventArgs e)
        {
            try
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if(testState == State.Testing)
                    {
                        ui_time.Content = getTimeFromStart();
                    }
                }));
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc.StackTrace);
            }
        }

        /// <summary>
        /// Uses the Minutes, Seconds and Milliseconds parts of the span, so hours are not counted;
        /// 3 min 7.456 s gives "03:07:45".
        /// </summary>
        private String getTimeFromStart()
        {
            DateTime now = DateTime.Now;
            int minute = now.Subtract(start).Minutes;
            int second = now.Subtract(start).Seconds;
            int millisecond = now.Subtract(start).Milliseconds / TwoDigits;
            String min;
            String sec;
            String mil;
            if(minute < TwoDigits)
            {
                min = "0" + minute;
            }
            else
            {
                min = "" + minute;
            }

            if(second < TwoDigits)
            {
                sec = "0" + second;
            }
            else
            {
                sec = "" + second;
            }

            if(millisecond < TwoDigits)
            {
                mil = "0" + millisecond;
            }
            else
            {
                mil = "" + millisecond;
            }
            return min + ":" + sec + ":" + mil;
        }

        /// <summary>
        /// The state and start time are set before the file opens, and the listeners check the
        /// state on the UI thread.
        /// </summary>
        private void Start()
        {
            testState = State.Testing;
            start = DateTime.Now;


            string fileName = ui_title.Text;
            // Replaces every character not allowed in a file name with '-', so "run/1" becomes
            // "run-1"; it is written back so the box shows the real file name.
            foreach(char c in Path.GetInvalidFileNameChars())
            {
                fileName = fileName.Replace(c, '-');
            }
            ui_title.Text = fileName;

            // The file goes in the working directory, and an existing file with that name is
            // overwritten.
            try
            {
                file = new StreamWriter("./" + fileName + ".txt");
            }
            catch (Exception e)
            {
                // The run doesn't start, and the options stay open to pick another title.
                testState = State.Ready;
                MessageBox.Show(e.Message);
                return;
            }
            file.WriteLine(line);
            file.WriteLine("TITLE: " + fileName);
            file.WriteLine("DESCRIPTION: " + ui_description.Text);
            file.WriteLine(line);

            // Locks the options for the run; the listeners still read the check boxes at each
            // event.
            ui_title.IsEnabled = false;
            ui_description.IsEnabled = false;
            ui_sensorConnect.IsEnabled = false;
            m_timer.Enabled = true;
            ui_alerts.IsEnabled = false;
            ui_connectedPackets.IsEnabled = false;
            ui_scanPackets.IsEnabled = false;

            ui_stateChangerButton.MyLabel = "Stop";
            ui_stateChangerButton.MyHighlight = ConsoleButton.LightRed;
            ui_stateChangerButton.MyLowlight = ConsoleButton.DarkRed;
        }

        private void Stop()
        {
            // The guard makes a second call harmless, for example a connection event arriving
            // after the button already stopped the test.
            if(State.Testing == testState) {
                testState = State.Finished;
                file.WriteLine(line);
                file.WriteLine("Finish Time: " + DateTime.Now.ToString("yyyy:MM:dd:hh:mm:ss:ff"));
                file.WriteLine("Total Time: " + getTimeFromStart());
                file.WriteLine(line);
                file.Close();
                m_timer.Enabled = false;
                ui_stateChangerButton.MyLabel = "Clear";
                ui_stateChangerButton.MyHighlight = ConsoleButton.LightPurple;
                ui_stateChangerButton.MyLowlight = ConsoleButton.DarkPurple;
            }
        }

        /// <summary>
        /// Resets the form for a new run; the file was already closed by Stop, and the check box
        /// choices are kept.
        /// </summary>
        private void Clear()
        {
            testState = State.Ready;
            ui_description.Text = "";
            ui_title.Text = "";
            ui_time.Content = "00:00:00";
            
            ui_title.IsEnabled = true;
            ui_description.IsEnabled = true;
            ui_sensorConnect.IsEnabled = true;
            ui_alerts.IsEnabled = true;
            ui_connectedPackets.IsEnabled = true;
            ui_scanPackets.IsEnabled = true;
            

            ui_stateChangerButton.MyLabel = "Start";
            ui_stateChangerButton.MyHighlight = ConsoleButton.LightGreen;
            ui_stateChangerButton.MyLowlight = ConsoleButton.DarkGreen;
        }
    }
}
