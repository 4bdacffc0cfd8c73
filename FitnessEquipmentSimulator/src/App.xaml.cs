/*
 * Starts the WPF application; OnStartup only calls the base, and the first window comes from
 * StartupUri in App.xaml.
 */
using System.Windows;

namespace FitnessEquipmentSimulator
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
        }
    }
}
