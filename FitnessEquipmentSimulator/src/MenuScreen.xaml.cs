/*
 * Shows a scrolling window of up to four heart-rate sensors from the shared Information list, with
 * a highlight the user moves and can pair. Two numbers describe the view: m_index is the list
 * position of the top row and m_highlight is the highlighted row within the window. Up, Down and
 * the timer-driven Update change them under one lock and then redraw through UpdateListView. An
 * empty list switches the screen to the loading animation.
 */
using System;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Media.Effects;
using System.Timers;
using System.Diagnostics;

namespace FitnessEquipmentSimulator
{
    /// <summary>
    /// Interaction logic for MenuScreen.xaml
    /// </summary>
    public partial class MenuScreen : UserControl
    {
        /// <summary>
        /// Static, so it is shared by every MenuScreen instance; Up, Down, Update and
        /// UpdateListView change m_highlight and m_index only inside it.
        /// </summary>
        private static object m_highlightLock = new object();
		/// <summary>
		/// Row of the highlight within the visible window, from 0 to MenuDisplayMax - 1.
		/// </summary>
		private int m_highlight;
        /// <summary>
        /// Pixel layout of the highlight box: its top is 52 + 30 * m_highlight, so row 2 sits at
        /// 112.
        /// </summary>
        private const int m_highlightLowestHeight = 52;
        private const int m_highlightDistanceFromLeftEdge = 4;
        private const int m_highlightDistanceFromRightEdge = 20;
        private const int m_highlightHeight = 30;

        private Information m_info;

        /// <summary>
        /// The four fixed row controls; row i shows the sensor at list index m_index + i.
        /// </summary>
        private HrMenuOption[] options;
        /// <summary>
        /// List index of the sensor in the top row; the highlighted sensor is at m_index +
        /// m_highlight.
        /// </summary>
        private int m_index;
        private const int ListUpdateTime = 20;
        private const int MenuDisplayMax = 4;

        /// <summary>
        /// Horizontal position and full track height of the scroll bar thumb.
        /// </summary>
        private const int ScrollBarDistanceFromLeftEdge = 383;
        private const int ScrollBarTotalHeight = 122;

		public MenuScreen()
        {
            InitializeComponent();
            m_index = 0;
            lock(m_highlightLock)
            {
                m_highlight = 0;
            }

            m_info = Information.Instance;
            m_info.AddUpdateEvent(new ElapsedEventHandler(Update));

            // The rows are built and added to the stack once; later redraws only change their
            // contents.
            options = new HrMenuOption[MenuDisplayMax];
            for(int i = m_index; i < MenuDisplayMax; i++)
            {
                options[i] = new HrMenuOption();
                ui_sensorStack.Children.Add(options[i]);
            }
        }

		/// <summary>
		/// Moves the highlight up one row, or scrolls the window up when it is already on the top
		/// row; at the very start of the list only the redraw happens.
		/// </summary>
		public void Up()
		{
            lock(m_highlightLock)
            {
                if (m_highlight > 0)
                {
                    m_highlight--;
                }
                else if (m_index > 0)
                {
                    m_index--;
                }
            }        
            UpdateListView(m_index, m_info.PossibleHrSensors);
        }

		/// <summary>
		/// Moves the highlight down while a row and a sensor exist below it, otherwise scrolls;
		/// with 6 sensors, m_index 0 and m_highlight 3, Down makes m_index 1.
		/// </summary>
		public void Down()
		{
            lock(m_highlightLock)
            {
                if(m_highlight < MenuDisplayMax - 1 && m_index + m_highlight < m_info.PossibleHrSensors.Count - 1)
                {
                    m_highlight++;
                }
                else if(m_index < m_info.PossibleHrSensors.Count - 1)
                {
                    m_index++;
                }
            }
            UpdateListView(m_index, m_info.PossibleHrSensors);
        }

		/// <summary>
		/// Holding the lock keeps m_highlight from changing between reading it and picking the row
		/// to pair.
		/// </summary>
		public void Select()
		{
            lock(m_highlightLock)
            {
                m_info.PairToHeartRateSensor(options[m_highlight].getSensor());
            }
        }

        /// <summary>
        /// Runs on the Information update event and queues the work onto the UI thread, because WPF
        /// controls may only be touched there; hidden screens skip it.
        /// </summary>
        public void Update(object sender, EventArgs e)
        {
            try
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if(Visibility == Visibility.Visible)
                    {
                        List<HeartRateSensor> hrsList;
                        lock(m_highlightLock)
                        {
                            hrsList = m_info.PossibleHrSensors;
                            // Finds where the highlighted sensor now sits in the list; -1 means it
                            // has gone, and the window is left unchanged.
                            int highlight = hrsList.IndexOf(options[m_highlight].getSensor());
                            if (highlight != -1)
                            {
                                if (highlight != m_index + m_highlight)
                                {
                                    if (highlight < m_index + m_highlight)
                                    {
                                        if(highlight - m_highlight >= 0)
                                        {
                                            m_index = highlight - m_highlight;
                                        }
                                        else
                                        {
                                            // The window goes back to the top, and the highlight
                                            // moves to the sensor's list index.
                                            m_index = 0;
                                            m_highlight = highlight;
                                        }
                                    }
                                    else
                                    {
                                        // Places the window so that m_index + m_highlight equals
                                        // the new list index; a sensor now at 5 with m_highlight 2
                                        // gives m_index 3.
                                        m_index = highlight - m_highlight;
                                    }
                                }
                            }
                        }

                        UpdateListView(m_index, hrsList);
                    }
                }));
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc.StackTrace);
            }
        }

        /// <summary>
        /// Each branch acts only when the screen is in the other state, so repeated calls with the
        /// same flag don't restart the tick or clear the rows again.
        /// </summary>
        public void DisplayLoadingOrMenu(bool isLoading)
        {
            if(isLoading)
            {
                if(ui_loading.Visibility == Visibility.Hidden)
                {
                    ui_selectedHeartRateBox.Visibility = Visibility.Hidden;
                    ui_loading.Visibility = Visibility.Visible;
                    ui_scrollBar.Visibility = Visibility.Hidden;
                    for(int i = 0; i < MenuDisplayMax; i++)
                    {
                        options[i].ClearHeartRateSensor();
                    }
                    ui_loading.StartTick();
                }
            }
            else
            {
                if(ui_selectedHeartRateBox.Visibility == Visibility.Hidden)
                {
                    ui_selectedHeartRateBox.Visibility = Visibility.Visible;
                    ui_loading.Visibility = Visibility.Hidden;
                    ui_scrollBar.Visibility = Visibility.Visible;
                    ui_loading.StopTick();
                }
            }
        }

        /// <summary>
        /// Fills rows from offset, clears rows past the list's end and pulls the highlight back
        /// onto the last filled row; with 2 sensors and m_highlight 3, clearing row 2 sets
        /// m_highlight to 1.
        /// </summary>
        private void UpdateListView(int offset, List<HeartRateSensor> hrsList)
        {
            lock(m_highlightLock)
            {
                int size = hrsList.Count;
                if (size == 0)
                {
                    DisplayLoadingOrMenu(true);
                    m_index = 0;
                }
                else
                {
                    DisplayLoadingOrMenu(false);
                    if (m_index >= size)
                    {
                        m_index = size - 1;
                    }
                    for (int i = 0; i < MenuDisplayMax; i++)
                    {
                        if (offset + i < size)
                        {
                            options[i].UpdateValues(hrsList[offset + i]);
                        }
                        else
                        {
                            options[i].ClearHeartRateSensor();
                            if (m_highlight >= i && m_highlight > 0 && i > 0)
                            {
                                m_highlight = i - 1;
                            }
                        }
                        // The thumb height is the track divided by the sensor count, in integer
                        // steps; with 5 sensors it is 24 pixels, and m_index 2 puts its top at 52
                        // + 244 / 5 = 100.
                        ui_scrollBar.Height = ScrollBarTotalHeight / size;
                        ui_scrollBar.Margin = new Thickness(ScrollBarDistanceFromLeftEdge, m_highlightLowestHeight + m_index * ScrollBarTotalHeight / size, m_highlightDistanceFromLeftEdge, 0);
                    }

                    // Moves the highlight box onto the highlighted row.
                    ui_selectedHeartRateBox.Margin = new Thickness(m_highlightDistanceFromLeftEdge, m_highlightLowestHeight + m_highlightHeight * m_highlight, m_highlightDistanceFromRightEdge, 0);
                }
            }
        }
    }
}
