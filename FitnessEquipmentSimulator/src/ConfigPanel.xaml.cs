/*
 * Runs a step-by-step setup panel for a simulated fitness equipment module. The ConfigState
 * property is the hub: each click of the apply button moves to the next state, and the property's
 * setter enables, disables and highlights the controls for that step. Selection handlers only
 * record pending choices in m_selected_* fields, and those are written to the shared Information
 * singleton when the step is applied. Metric field IDs, their values, the unit and auto-configure
 * flags go to the singleton as soon as they change. A timer callback and a disconnect event, both
 * raised off the UI thread, update the status display through the Dispatcher.
 */
using MelmeTec.FEModule;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;


using System.Windows.Threading;
using System.Reflection;


namespace FitnessEquipmentSimulator
{
    /// <summary>
    /// Interaction logic for ConfigPanel.xaml
    /// </summary>
    public partial class ConfigPanel : UserControl
    {
        /// <summary>
        /// Setup steps in the order they are walked through. Numbering starts at 1, and the
        /// apply-click handler moves from one member to the next, except that HrPairingMode can
        /// skip RssiSettings.
        /// </summary>
        private enum ConfigurationState
        {
            SelectGfit = 1,
            EquipmentType,
            HrPairingMode,
            RssiSettings,
            FeMetrics,
            CompleteConfiguration,
        }

        /// <summary>
        /// Shared Information singleton, obtained in the constructor; all applied settings are
        /// written here.
        /// </summary>
        private Information m_info;
        /// <summary>
        /// Pending choices, held until the apply button commits them to m_info. They keep their
        /// last value if the user never touches the control.
        /// </summary>
        private String m_selected_FeType;
        private FeManager.HrSelectionOptions m_selected_HrType;
        private sbyte m_selected_RssiThresholdPairing;
        private sbyte m_selected_RssiThresholdSearching;

        private ConfigurationState m_config_state;

        /// <summary>
        /// Labels for the heart-rate combo box. A label's position in this array is cast straight
        /// to FeManager.HrSelectionOptions, so the order must match that enum's numeric values.
        /// </summary>
        private static string[] s_heartRateSelections = new String[] { "Proximity", "List" };

        /// <summary>
        /// Setting this property both stores the step and reconfigures the UI for it, so every
        /// state change must go through the property rather than m_config_state.
        /// </summary>
        private ConfigurationState ConfigState
        {
            get
            {
                return m_config_state;
            }
            set
            {
                m_config_state = value;
                switch (value)
                {
                    // Full reset. The setter clears the module list and marks the module
                    // unconfigured. It refills the equipment-type and heart-rate combos, leaves
                    // only the module picker enabled, and hides the apply button until a module is
                    // picked.
                    case ConfigurationState.SelectGfit:
                        m_info.GfitConfigured = false;
                        ui_fit3.Items.Clear();
                        ui_equipmentType.Items.Clear();
                        foreach (String key in FeManager.FitnessEquipmentTypes.Keys)
                        {
                            ComboBoxItem element = new ComboBoxItem();
                            element.Content = key;
                            ui_equipmentType.Items.Add(element);
                        }
                        ui_hrSelectType.Items.Clear();
                        foreach (String s in s_heartRateSelections)
                        {
                            ComboBoxItem element = new ComboBoxItem();
                            element.Content = s;
                            ui_hrSelectType.Items.Add(element);
                        }
                        ui_apply_settings.Content = "Use this G.FIT Module";
                        ui_apply_settings.Visibility = Visibility.Hidden;
                        ui_fit3.IsEnabled = true;
                        ui_equipmentType.IsEnabled = false;
                        ui_hrSelectType.IsEnabled = false;
                        ui_rssiPairingThreshold.IsEnabled = false;
                        ui_rssiSearchingThreshold.IsEnabled = false;
                        ui_fit3_highlight.Visibility = Visibility.Visible;
                        break;
                    case ConfigurationState.EquipmentType:
                        ui_apply_settings.Content = "Apply Equipment Type";
                        ui_apply_settings.Visibility = Visibility.Hidden;
                        ui_fit3.IsEnabled = false;
                        ui_fit3_highlight.Visibility = Visibility.Hidden;
                        ui_equipmentType.IsEnabled = true;
                        ui_equipmentType_highlight.Visibility = Visibility.Visible;
                        break;
                    case ConfigurationState.HrPairingMode:
                        ui_apply_settings.Content = "Apply Hr Pairing Mode";
                        ui_apply_settings.Visibility = Visibility.Hidden;
                        ui_equipmentType.IsEnabled = false;
                        ui_equipmentType_highlight.Visibility = Visibility.Hidden;
                        ui_hrSelectType.IsEnabled = true;
                        ui_hrSelectType_highlight.Visibility = Visibility.Visible;
                        break;
                    // The apply button is not hidden here: it stays visible from the previous step
                    // because the sliders already hold values.
                    case ConfigurationState.RssiSettings:
                        ui_apply_settings.Content = "Apply RSSI Settings";
                        ui_hrSelectType.IsEnabled = false;
                        ui_hrSelectType_highlight.Visibility = Visibility.Hidden;
                        ui_rssiPairingThreshold.IsEnabled = true;
                        ui_rssiSearchingThreshold.IsEnabled = true;
                        ui_rssiThreshold_highlight.Visibility = Visibility.Visible;
                        break;
                    // This step can be reached straight from HrPairingMode when the pairing mode
                    // is not proximity, so it disables the heart-rate and RSSI controls again
                    // rather than relying on RssiSettings having done it.
                    case ConfigurationState.FeMetrics:
                        ui_apply_settings.Content = "Apply FE Metrics";
                        ui_hrSelectType.IsEnabled = false;
                        ui_hrSelectType_highlight.Visibility = Visibility.Hidden;
                        ui_rssiPairingThreshold.IsEnabled = false;
                        ui_rssiSearchingThreshold.IsEnabled = false;
                        ui_rssiThreshold_highlight.Visibility = Visibility.Hidden;
                        ui_fe_metrics_highlight.Visibility = Visibility.Visible;
                        break;
                    // Only this step sets GfitConfigured to true; the SelectGfit step sets it back
                    // to false.
                    case ConfigurationState.CompleteConfiguration:
                        m_info.GfitConfigured = true;
                        ui_apply_settings.Content = "Configuration Complete (Click to Reconfigure)";
                        ui_fe_metrics_highlight.Visibility = Visibility.Hidden;
                        break;
                    default: break;
                }
            }
        }

        public ConfigPanel()
        {
            InitializeComponent();

            // m_info must be assigned before ConfigState is set below, because the ConfigState
            // setter writes m_info.GfitConfigured.
            m_info = Information.Instance;
            // Update is registered as a System.Timers handler, so it runs on a worker thread; that
            // is why it marshals to the Dispatcher.
            m_info.AddUpdateEvent(new System.Timers.ElapsedEventHandler(this.Update));
            m_info.DeviceDisconnect += DeviceLost;

            ConfigState = ConfigurationState.SelectGfit;
            // Auto-configure starts checked, so the panel's initial UI state is auto-configuring
            // field IDs.
            ui_auto_config.IsChecked = true;

            // Fills all six metric combo boxes with the same list of FeMetricFieldIds names. Each
            // box needs its own ComboBoxItem, because a WPF element can belong to only one parent.
            foreach (String name in Enum.GetNames(typeof(FeModule.FeMetricFieldIds)))
            {
                ComboBoxItem element1 = new ComboBoxItem();
                element1.Content = name;
                ui_fieldID_1.Items.Add(element1);
                ComboBoxItem element2 = new ComboBoxItem();
                element2.Content = name;
                ui_fieldID_2.Items.Add(element2);
                ComboBoxItem element3 = new ComboBoxItem();
                element3.Content = name;
                ui_fieldID_3.Items.Add(element3);
                ComboBoxItem element4 = new ComboBoxItem();
                element4.Content = name;
                ui_fieldID_4.Items.Add(element4);
                ComboBoxItem element5 = new ComboBoxItem();
                element5.Content = name;
                ui_fieldID_5.Items.Add(element5);
                ComboBoxItem element6 = new ComboBoxItem();
                element6.Content = name;
                ui_fieldID_6.Items.Add(element6);
            }

            // Index 0 selects the first enum name in each box, so every field starts on the same
            // metric.
            ui_fieldID_1.SelectedIndex = 0;
            ui_fieldID_2.SelectedIndex = 0;
            ui_fieldID_3.SelectedIndex = 0;
            ui_fieldID_4.SelectedIndex = 0;
            ui_fieldID_5.SelectedIndex = 0;
            ui_fieldID_6.SelectedIndex = 0;

            ui_fieldID_1_value.Text = "0";
            ui_fieldID_2_value.Text = "0";
            ui_fieldID_3_value.Text = "0";
            ui_fieldID_4_value.Text = "0";
            ui_fieldID_5_value.Text = "0";
            ui_fieldID_6_value.Text = "0";

            // The sliders start at the module's default RSSI thresholds. Their ValueChanged
            // handlers copy these values into the pending threshold fields.
            ui_rssiSearchingThreshold.Value = FeModule.DefaultSearchingRssi;
            ui_rssiPairingThreshold.Value = FeModule.DefaultPairingRssi;
        }

        /// <summary>
        /// Timer callback that refreshes the state label. It shows the blocking overlay while
        /// StatePower is true, which keeps the user from changing settings while the equipment is
        /// powered.
        /// </summary>
        public void Update(Object sender, EventArgs e)
        {
            try
            {
                // BeginInvoke queues the work on the UI thread without waiting, so the timer
                // thread is never blocked by the UI.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    ui_state.Content = m_info.GetStateString();
                    ui_blockChanges.Visibility = m_info.StatePower ? Visibility.Visible : Visibility.Hidden;
                }));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Called when the device disconnects. It marshals to the UI thread and selects the last
        /// entry of the module list. If the list is empty, Count - 1 is -1, which clears the
        /// selection.
        /// </summary>
        public void DeviceLost()
        {
            try
            {
                Dispatcher.BeginInvoke(new System.Windows.Forms.MethodInvoker(() =>
                {
                    ui_fit3.SelectedIndex = ui_fit3.Items.Count - 1;
                }));
            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
            }
        }
        #region Event Action
        /// <summary>
        /// Advances the setup step by step. Each case first commits the pending choice for the
        /// current step, then moves ConfigState on. Clicking in CompleteConfiguration starts again
        /// from SelectGfit.
        /// </summary>
        private void ui_apply_settings_Clicked(object sender, RoutedEventArgs e)
        {
            switch (ConfigState)
            {
                case ConfigurationState.SelectGfit:
                    ConfigState = ConfigurationState.EquipmentType;
                    break;
                case ConfigurationState.EquipmentType:
                    m_info.FeType = m_selected_FeType;
                    ConfigState = ConfigurationState.HrPairingMode;
                    break;
                case ConfigurationState.HrPairingMode:
                    // The value is committed to m_info first, and the branch reads it back.
                    // Proximity pairing goes on to the RSSI thresholds; any other mode skips
                    // straight to the metric fields.
                    m_info.HrSelectionType = m_selected_HrType;
                    if (m_info.HrSelectionType == FeManager.HrSelectionOptions.PROXIMITY)
                        ConfigState = ConfigurationState.RssiSettings;
                    else
                        ConfigState = ConfigurationState.FeMetrics;
                    break;
                case ConfigurationState.RssiSettings:
                    m_info.RssiThresholdPairing = m_selected_RssiThresholdPairing;
                    m_info.RssiThresholdSearching = m_selected_RssiThresholdSearching;
                    ConfigState = ConfigurationState.FeMetrics;
                    break;
                case ConfigurationState.FeMetrics:

                    // Metric IDs and values are pushed to m_info as they change. This call only
                    // sends them out before setup is marked complete.
                    m_info.SendAutoConfigureFieldIds();

                    ConfigState = ConfigurationState.CompleteConfiguration;
                    break;
                case ConfigurationState.CompleteConfiguration:
                    ConfigState = ConfigurationState.SelectGfit;
                    break;
                default: break;
            }
        }

        /// <summary>
        /// Commits the text only when it parses as a non-negative Int32. For example, "42" stores
        /// 42, while "-5", "abc" or "3000000000" leave the previous value unchanged even though the
        /// last one would fit a UInt32. The other five value handlers follow the same rule.
        /// </summary>
        private void ui_fieldID_1_value_TextChanged(object sender, TextChangedEventArgs e)
        {
            int value;
            if (Int32.TryParse(ui_fieldID_1_value.Text, out value) && value >= 0)
            {
                m_info.FieldID1Value = (UInt32)value; 
            }
        }

        private void ui_fieldID_2_value_TextChanged(object sender, TextChangedEventArgs e)
        {
            int value;
            if (Int32.TryParse(ui_fieldID_2_value.Text, out value) && value >= 0)
            {
                m_info.FieldID2Value = (UInt32)value; 
            }
        }

        private void ui_fieldID_3_value_TextChanged(object sender, TextChangedEventArgs e)
        {
            int value;
            if (Int32.TryParse(ui_fieldID_3_value.Text, out value) && value >= 0)
            {
                m_info.FieldID3Value = (UInt32)value; 
            }
        }

        private void ui_fieldID_4_value_TextChanged(object sender, TextChangedEventArgs e)
        {
            int value;
            if (Int32.TryParse(ui_fieldID_4_value.Text, out value) && value >= 0)
            {
                m_info.FieldID4Value = (UInt32)value; 
            }
        }

        private void ui_fieldID_5_value_TextChanged(object sender, TextChangedEventArgs e)
        {
            int value;
            if (Int32.TryParse(ui_fieldID_5_value.Text, out value) && value >= 0)
            {
                m_info.FieldID5Value = (UInt32)value; 
            }
        }

        private void ui_fieldID_6_value_TextChanged(object sender, TextChangedEventArgs e)
        {
            int value;
            if (Int32.TryParse(ui_fieldID_6_value.Text, out value) && value >= 0)
            {
                m_info.FieldID6Value = (UInt32)value; 
            }
        }

        /// <summary>
        /// The unit flag is written to m_info at once, whatever the current setup step.
        /// </summary>
        private void ui_convert_Checked(object sender, RoutedEventArgs e)
        {
            m_info.IsImperial = true;
        }

        private void ui_convert_Unchecked(object sender, RoutedEventArgs e)
        {
            m_info.IsImperial = false;
        }

        private void ui_auto_config_Checked(object sender, RoutedEventArgs e)
        {
            m_info.AutoConfigureFieldIds = true;
        }

        private void ui_auto_config_Unchecked(object sender, RoutedEventArgs e)
        {
            m_info.AutoConfigureFieldIds = false;
        }

        /// <summary>
        /// Choices are recorded only during the EquipmentType step. The null check covers the
        /// selection being cleared, which happens when the SelectGfit step empties the box.
        /// </summary>
        private void ui_equipmentType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox combo = (ComboBox)sender;
            ComboBoxItem selected = (ComboBoxItem)combo.SelectedItem;
            if (selected == null)
                return;
            if (ConfigState == ConfigurationState.EquipmentType)
            {
                m_selected_FeType = selected.Content.ToString();
                ui_apply_settings.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Closing the module list with nothing selected tells m_info to use "None" and selects the
        /// last item. A real selection is passed to m_info by its displayed name, and only then
        /// does the apply button appear.
        /// </summary>
        private void ui_fit3_DropDownClosed(object sender, EventArgs e)
        {
            ComboBoxItem selected = (ComboBoxItem)ui_fit3.SelectedItem;
            if(selected == null)
            {
                m_info.SetAntDevice("None");
                ui_fit3.SelectedIndex = ui_fit3.Items.Count-1;
                return;
            }
            m_info.SetAntDevice(selected.Content.ToString());

            ui_apply_settings.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The module list is rebuilt from m_info every time the drop-down opens, so it reflects
        /// devices present at that moment, and any earlier selection is lost.
        /// </summary>
        private void ui_fit3_DropDownOpened(object sender, EventArgs e)
        {
            ui_fit3.Items.Clear();
            List<String> ant_devices = m_info.GetAntDeviceList();
            foreach(String device in ant_devices)
            {
                ComboBoxItem item = new ComboBoxItem();
                item.Content = device;
                ui_fit3.Items.Add(item);
            }
        }

        /// <summary>
        /// The chosen label's index in s_heartRateSelections becomes the enum value. For example,
        /// "List" at index 1 is cast to HrSelectionOptions value 1. The value is kept only in the
        /// HrPairingMode step.
        /// </summary>
        private void ui_hrSelectType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox combo = (ComboBox)sender;
            ComboBoxItem selected = (ComboBoxItem)combo.SelectedItem;
            if (selected == null)
                return;
            String selected_string = selected.Content.ToString();
            int search_value = Array.FindIndex(s_heartRateSelections, name => name.Equals(selected_string));

            if (ConfigState == ConfigurationState.HrPairingMode)
            {
                m_selected_HrType = (FeManager.HrSelectionOptions)search_value;
                ui_apply_settings.Visibility = Visibility.Visible;

            }
        }
       
        /// <summary>
        /// The displayed name is parsed back into FeMetricFieldIds, and its numeric value is stored
        /// as a byte field ID. The same handler pattern repeats for fields 2 through 6.
        /// </summary>
        private void ui_fieldID_1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox combo = (ComboBox)sender;
            ComboBoxItem selected = (ComboBoxItem)combo.SelectedItem;
            FeModule.FeMetricFieldIds value;
            if (Enum.TryParse(selected.Content.ToString(), out value))
            {
                m_info.FieldID1 = (byte)value;
            
            }
        }

        private void ui_fieldID_2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox combo = (ComboBox)sender;
            ComboBoxItem selected = (ComboBoxItem)combo.SelectedItem;
            FeModule.FeMetricFieldIds value;
            if (Enum.TryParse(selected.Content.ToString(), out value))
            {
                m_info.FieldID2 = (byte)value;

            }
        }

        private void ui_fieldID_3_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox combo = (ComboBox)sender;
            ComboBoxItem selected = (ComboBoxItem)combo.SelectedItem;
            FeModule.FeMetricFieldIds value;
            if (Enum.TryParse(selected.Content.ToString(), out value))
            {
                m_info.FieldID3 = (byte)value;

            }
        }

        private void ui_fieldID_4_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox combo = (ComboBox)sender;
            ComboBoxItem selected = (ComboBoxItem)combo.SelectedItem;
            FeModule.FeMetricFieldIds value;
            if (Enum.TryParse(selected.Content.ToString(), out value))
            {
                m_info.FieldID4 = (byte)value;

            }
        }

        private void ui_fieldID_5_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox combo = (ComboBox)sender;
            ComboBoxItem selected = (ComboBoxItem)combo.SelectedItem;
            FeModule.FeMetricFieldIds value;
            if (Enum.TryParse(selected.Content.ToString(), out value))
            {
                m_info.FieldID5 = (byte)value;

            }
        }

        private void ui_fieldID_6_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox combo = (ComboBox)sender;
            ComboBoxItem selected = (ComboBoxItem)combo.SelectedItem;
            FeModule.FeMetricFieldIds value;
            if (Enum.TryParse(selected.Content.ToString(), out value))
            {
                m_info.FieldID6 = (byte)value;

            }
        }

        /// <summary>
        /// The cast from double to sbyte truncates toward zero; for example, a slider value of
        /// -70.6 becomes -70. The value stays pending until the RssiSettings step is applied.
        /// </summary>
        private void ui_rssiSearchingThreshold_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            m_selected_RssiThresholdSearching = (sbyte)ui_rssiSearchingThreshold.Value;
        }

        private void ui_rssiPairingThreshold_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            m_selected_RssiThresholdPairing = (sbyte)ui_rssiPairingThreshold.Value;
        }

        private void ui_textBox_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Brings the messages panel to the front. If tests is on top, their Z-indexes are swapped;
        /// for example, messages 1 and tests 2 become messages 2 and tests 1. If they are equal,
        /// messages is raised by one; if messages is already on top, nothing changes.
        /// </summary>
        private void ui_messages_MouseDown(object sender, MouseButtonEventArgs e)
        {
            int first = Panel.GetZIndex(ui_messages);
            int second = Panel.GetZIndex(ui_tests);
            if (second > first)
            {
                Panel.SetZIndex(ui_tests, first);
                Panel.SetZIndex(ui_messages, second);
            }
            else if (first == second)
            {
                Panel.SetZIndex(ui_messages, second + 1);
            }
        }

        /// <summary>
        /// Mirror of the messages handler: brings the tests panel to the front by swapping the
        /// Z-indexes, or by raising tests one above when the two are equal.
        /// </summary>
        private void ui_tests_MouseDown(object sender, MouseButtonEventArgs e)
        {
            int first = Panel.GetZIndex(ui_messages);
            int second = Panel.GetZIndex(ui_tests);
            if (first > second)
            {
                Panel.SetZIndex(ui_tests, first);
                Panel.SetZIndex(ui_messages, second);
            }
            else if (first == second)
            {
                Panel.SetZIndex(ui_tests, first + 1);
            }
        }
        #endregion
    }
}
