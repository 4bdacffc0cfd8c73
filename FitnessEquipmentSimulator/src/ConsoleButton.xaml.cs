/*
 * Draws a labelled button as a vertical gradient, with a text label and a nearly transparent
 * yellow rectangle on top that catches every pointer event. Label, Highlight and Lowlight are
 * dependency properties. Their change callbacks copy the value into the label and the two gradient
 * stops, and the My* wrappers also call those callbacks directly after each set. Hovering raises
 * the overlay's opacity to tint the button, pressing swaps the overlay's fill to light blue,
 * releasing restores yellow, and leaving drops the opacity back. The static colour pairs give
 * ready highlight and lowlight values.
 */
namespace FitnessEquipmentSimulator
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Shapes;

    /// <summary>
    /// Logic for the console button
    /// </summary>
    public partial class ConsoleButton : UserControl
    {
        // The following colors define how the button gets color

        /// <summary>
        /// The color the button is when not being interacted with
        /// </summary>
        public static readonly Color LightPurple = (Color)ColorConverter.ConvertFromString("#FFD2A4E8");

        /// <summary>
        /// The color the button is when not being interacted with
        /// </summary>
        public static readonly Color DarkPurple = (Color)ColorConverter.ConvertFromString("#FFBE85D8");

        /// <summary>
        /// The color the button when the action it represents is unavailable or disabled
        /// </summary>
        public static readonly Color LightRed = (Color)ColorConverter.ConvertFromString("#FFCB4A4A");

        /// <summary>
        /// The color the button when the action it represents is unavailable or disabled
        /// </summary>
        public static readonly Color DarkRed = (Color)ColorConverter.ConvertFromString("#FFDC6B75");

        /// <summary>
        /// The color the button gets when the action it represents is available or enabled
        /// </summary>
        public static readonly Color LightGreen = (Color)ColorConverter.ConvertFromString("#FFA7E078");

        /// <summary>
        /// The color the button gets when the action it represents is available or enabled
        /// </summary>
        public static readonly Color DarkGreen = (Color)ColorConverter.ConvertFromString("#FF8ACB4A");

        /// <summary>
        /// Dependency property for the display label
        /// </summary>
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register("Label", typeof(string), typeof(ConsoleButton), new PropertyMetadata(string.Empty, OnLabelChange));

        /// <summary>
        /// Dependency property for the highlight color
        /// </summary>
        public static readonly DependencyProperty HighlightProperty = DependencyProperty.Register("Highlight", typeof(Color), typeof(ConsoleButton), new PropertyMetadata(LightPurple, OnHighlightChange));

        /// <summary>
        /// Dependency property for the lowlight color
        /// </summary>
        public static readonly DependencyProperty LowlightProperty = DependencyProperty.Register("Lowlight", typeof(Color), typeof(ConsoleButton), new PropertyMetadata(DarkPurple, OnLowlightChange));

        /// <summary>
        /// Overlay opacity while the pointer is over the button; at 0.09 the yellow fill lays a
        /// faint tint over the gradient and label.
        /// </summary>
        private const double HighlightOpacity = .09;
        /// <summary>
        /// Overlay opacity at rest; at 0.01 the rectangle is nearly invisible, but because it keeps
        /// a fill it still receives mouse events across the whole button.
        /// </summary>
        private const double RegularOpacity = .01;

        /// <summary>
        /// Constructor
        /// </summary>
        public ConsoleButton()
        {
            // Builds the visual tree, so ui_label and the gradient stops exist before any property
            // callback writes to them.
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the display label for the button
        /// </summary>
        public string MyLabel
        {
            get
            {
                return (string)this.GetValue(LabelProperty);
            }

            set
            {
                this.SetValue(LabelProperty, value);
                // WPF runs OnLabelChange only when the stored value actually changes; calling it
                // here as well pushes the value into ui_label on every set, including repeats of
                // the same string.
                OnLabelChange(this, new DependencyPropertyChangedEventArgs(LabelProperty, value, value));
            }
        }

        /// <summary>
        /// Gets or sets the highlight color on mouseover
        /// </summary>
        public Color MyHighlight
        {
            get
            {
                return (Color)this.GetValue(HighlightProperty);
            }

            set
            {
                this.SetValue(HighlightProperty, value);
                // Same pattern as MyLabel: the explicit call reapplies the colour to the top
                // gradient stop even when SetValue saw no change.
                OnHighlightChange(this, new DependencyPropertyChangedEventArgs(HighlightProperty, value, value));
            }
        }

        /// <summary>
        /// Gets or sets the lowlight color always showing behind the highlight (gives the text threee dee)
        /// </summary>
        public Color MyLowlight
        {
            get
            {
                return (Color)this.GetValue(LowlightProperty);
            }

            set
            {
                this.SetValue(LowlightProperty, value);
                // Writes to the bottom gradient stop (offset 0, at the lower edge), which blends
                // upward into the highlight colour at the top.
                OnLowlightChange(this, new DependencyPropertyChangedEventArgs(LowlightProperty, value, value));
            }
        }

        // static and instance methods for controlling the above settable properties

        /// <summary>
        /// The property changer for the label
        /// </summary>
        /// <param name="obj">The dependency object who's property changed</param>
        /// <param name="args">Arguments for the property change</param>
        private static void OnLabelChange(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ConsoleButton cb = (ConsoleButton)obj;
            // A null label is shown as empty text instead of leaving the previous content in
            // place.
            if (args.NewValue != null)
            {
                cb.ui_label.Content = args.NewValue.ToString();
            }
            else
            {
                cb.ui_label.Content = string.Empty;
            }
        }

        /// <summary>
        /// The property changer for Highlight
        /// </summary>
        /// <param name="obj">The dependency object who's property changed</param>
        /// <param name="args">Arguments for the property change</param>
        private static void OnHighlightChange(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ConsoleButton cb = (ConsoleButton)obj;
            // A null colour falls back to LightPurple, the same value as the property's default
            // and as the top stop's colour in the markup.
            if (args.NewValue != null)
            {
                cb.ui_highlightColor.Color = (Color)args.NewValue;
            }
            else
            {
                cb.ui_highlightColor.Color = LightPurple;
            }
        }

        /// <summary>
        /// The property changer for Lowlight
        /// </summary>
        /// <param name="obj">The dependency object who's property changed</param>
        /// <param name="args">Arguments for the property change</param>
        private static void OnLowlightChange(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ConsoleButton cb = (ConsoleButton)obj;
            // A null colour falls back to DarkPurple, which matches both the property default and
            // the bottom stop in the markup.
            if (args.NewValue != null)
            {
                cb.ui_lowlightColor.Color = (Color)args.NewValue;
            }
            else
            {
                cb.ui_lowlightColor.Color = DarkPurple;
            }
        }

        // event handlers for possible abilites

        /// <summary>
        /// Handler for MouseDown events
        /// </summary>
        /// <param name="sender">The routed caller</param>
        /// <param name="e">The event arguments</param>
        private void ui_button_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // These handlers are wired only to the overlay rectangle in the markup, so sender is
            // always that Rectangle.
            Rectangle button = sender as Rectangle;
            // A new brush replaces the yellow fill while the button is held; the opacity set on
            // hover still applies, so the blue shows only as a faint tint.
            button.Fill = new SolidColorBrush(Colors.LightBlue);
        }

        /// <summary>
        /// Handler for MouseEnter event
        /// </summary>
        /// <param name="sender">The routed caller</param>
        /// <param name="e">The event arguments</param>
        private void ui_button_MouseEnter(object sender, MouseEventArgs e)
        {
            Rectangle button = sender as Rectangle;
            // Resets the fill to yellow as well as raising the opacity, which also clears a blue
            // fill left by a press that was released outside the button.
            button.Fill = new SolidColorBrush(Colors.Yellow);
            button.Opacity = ConsoleButton.HighlightOpacity;
        }

        /// <summary>
        /// Handler for MouseLeave events
        /// </summary>
        /// <param name="sender">The routed caller</param>
        /// <param name="e">The event arguments</param>
        private void ui_button_MouseLeave(object sender, MouseEventArgs e)
        {
            Rectangle button = sender as Rectangle;
            // Only the opacity is restored and the fill is left as it is, so after a press that
            // leaves the button the fill stays blue until the next MouseEnter.
            button.Opacity = ConsoleButton.RegularOpacity;
        }

        /// <summary>
        /// Handler for MouseUp events
        /// </summary>
        /// <param name="sender">The routed caller</param>
        /// <param name="e">The event arguments</param>
        private void ui_button_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Rectangle button = sender as Rectangle;
            // Restores the hover colour after a press; opacity is untouched because the pointer is
            // still over the rectangle.
            button.Fill = new SolidColorBrush(Colors.Yellow);
        }
    }
}
