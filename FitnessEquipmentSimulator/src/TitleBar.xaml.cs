/*
 * Only loads the title bar's XAML layout; it has no behaviour of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace FitnessEquipmentSimulator
{
	/// <summary>
	/// Interaction logic for TitleBar.xaml
	/// </summary>
	public partial class TitleBar : UserControl
	{
		public TitleBar()
		{
			InitializeComponent();
		}
	}
}
