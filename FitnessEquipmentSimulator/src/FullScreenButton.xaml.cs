/*
 * A toggle control that draws a four-part box plus one of two glyphs, the single Bigger element or
 * the four Smaller parts, chosen by isFullScreen. A mouse press flips the flag and redraws through
 * ShowButton, while HideButton blanks every part.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FitnessEquipmentSimulator
{
    /// <summary>
    /// Interaction logic for FullScreenButton.xaml
    /// </summary>
    public partial class FullScreenButton : UserControl
    {
        /// <summary>
        /// True makes ShowButton draw the Smaller parts and false the Bigger one; because it is
        /// public, code that sets it should call ShowButton afterwards.
        /// </summary>
        public bool isFullScreen = false;

        public FullScreenButton()
        {
            InitializeComponent();
            isFullScreen = false;
        }

        public void HideButton()
        {
            // Hides everything regardless of the flag, so a later ShowButton restores the glyph
            // matching the current state.
            MakeBox(Visibility.Hidden);
            MakeBigger(Visibility.Hidden);
            MakeSmaller(Visibility.Hidden);
        }

        public void ShowButton()
        {
            MakeBox(Visibility.Visible);

            if (isFullScreen)
            {
                MakeSmaller(Visibility.Visible);
                MakeBigger(Visibility.Hidden);
            }
            else
            {
                MakeBigger(Visibility.Visible);
                MakeSmaller(Visibility.Hidden);
            }
        }

        private void MakeBigger(Visibility v)
        {
            this.Bigger.Visibility = v;
        }

        private void MakeBox(Visibility v)
        {
            this.ui_box1.Visibility = v;
            this.ui_box2.Visibility = v;
            this.ui_box3.Visibility = v;
            this.ui_box4.Visibility = v;
        }

        private void MakeSmaller(Visibility v)
        {
            this.Smaller1.Visibility = v;
            this.Smaller2.Visibility = v;
            this.Smaller3.Visibility = v;
            this.Smaller4.Visibility = v;
        }

        private void ui_button_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Flipping before the redraw means, for example, false becomes true and the Smaller
            // parts replace Bigger.
            isFullScreen = !isFullScreen;
            ShowButton();
        }
    }
}
