// Stand-in for MaterialDesignThemes.Wpf.Card (Material Design in XAML Toolkit): a content panel
// drawn as a white rounded sheet with a light shadow (Themes/Generic.xaml).
using System.Windows;
using System.Windows.Controls;

namespace MaterialDesignThemes.Wpf
{
    public class Card : ContentControl
    {
        static Card()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Card), new FrameworkPropertyMetadata(typeof(Card)));
        }
    }
}
