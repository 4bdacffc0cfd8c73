/*
 * The main window hosts the bike console and switches it between a windowed layout and a
 * full-screen one. When the full-screen button's flag is true, the title bar, config menu and
 * version box are hidden. The console is then stretched over the grid, and the window is maximized
 * without a border. When the flag is false, those parts are shown again and the saved window state
 * comes back. Closing the window releases the stick held by Information.
 */
using System.Windows;
using System.Timers;
using System.Windows.Media.Effects;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Interop;

namespace FitnessEquipmentSimulator
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Window state saved on entering full screen, so leaving it returns to Normal or Maximized
        /// as before. It is Normal before the first save.
        /// </summary>
        private WindowState m_lastState;

        public MainWindow()
        {
            InitializeComponent();
            Closing += OnWindowClosing;
        }

        private void FullScreenButton_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!ui_fullButton.isFullScreen)
            {
                // Show uneeded stuff.
                ui_titleBar.Visibility = Visibility.Visible;
                ui_configMenu.Visibility = Visibility.Visible;
                ui_versionBox.Visibility = Visibility.Visible;

                // Expand to full grid.
                ui_console.SetValue(Grid.ColumnProperty, 1);
                ui_console.SetValue(Grid.RowProperty, 1);
                ui_console.SetValue(Grid.ColumnSpanProperty, 3);
                ui_console.SetValue(Grid.RowSpanProperty, 1);
                ui_console.Margin = new Thickness(0, 0, 0, 0);

               
                WindowStyle = WindowStyle.SingleBorderWindow;
                WindowState = m_lastState;
            }
            else
            {
                // Hide uneeded stuff.
                ui_titleBar.Visibility = Visibility.Hidden;
                ui_configMenu.Visibility = Visibility.Hidden;
                ui_versionBox.Visibility = Visibility.Hidden;

                // Expand to full screen.
                ui_console.SetValue(Grid.ColumnProperty, 0);
                ui_console.SetValue(Grid.RowProperty, 0);
                ui_console.SetValue(Grid.ColumnSpanProperty, 3);
                ui_console.SetValue(Grid.RowSpanProperty, 3);
                ui_console.Margin = new Thickness(0, 10, 0, 0);

                // The state is saved before maximizing, or Maximized would be recorded and
                // restored.
                m_lastState = WindowState;
                WindowState = WindowState.Maximized;
                WindowStyle = WindowStyle.None;
            }
        }

        private void ui_showFullScreen_MouseEnter(object sender, MouseEventArgs e)
        {
            // The full-screen button appears on hover only in full-screen mode.
            if (ui_fullButton.isFullScreen)
                ui_fullButton.ShowButton();
        }

        private void ui_showFullScreen_MouseLeave(object sender, MouseEventArgs e)
        {
            if (ui_fullButton.isFullScreen)
                ui_fullButton.HideButton();
        }


        public void OnWindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Information info = Information.Instance;

            // The stick is released on every closing request, even if another handler later
            // cancels the close.
            info.ReleaseStick();
        }
    }
}
