// Stand-in for MaterialDesignThemes.Wpf.Chip (Material Design in XAML Toolkit): a rounded button
// (Themes/Generic.xaml). The code sets no Icon, so, as in the toolkit, no icon area is drawn and
// IconBackground is only kept.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MaterialDesignThemes.Wpf
{
    public class Chip : Button
    {
        public static readonly DependencyProperty IconBackgroundProperty = DependencyProperty.Register(
            "IconBackground", typeof(Brush), typeof(Chip), new PropertyMetadata(null));

        static Chip()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Chip), new FrameworkPropertyMetadata(typeof(Chip)));
        }

        public Brush IconBackground
        {
            get => (Brush)GetValue(IconBackgroundProperty);
            set => SetValue(IconBackgroundProperty, value);
        }
    }
}
