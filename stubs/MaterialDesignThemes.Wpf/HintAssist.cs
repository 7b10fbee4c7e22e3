// Stand-in for MaterialDesignThemes.Wpf.HintAssist (Material Design in XAML Toolkit): the attached
// Hint of an input control. The hint is drawn by an adorner as a small caption in the control's
// top-left corner; the floating-hint styles in Themes/MaterialDesignTheme.Defaults.xaml leave room
// for it with a top padding.
using System.Globalization;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace MaterialDesignThemes.Wpf
{
    public static class HintAssist
    {
        public static readonly DependencyProperty HintProperty = DependencyProperty.RegisterAttached(
            "Hint", typeof(object), typeof(HintAssist), new PropertyMetadata(null, OnHintChanged));

        private static readonly DependencyProperty HintAdornerProperty = DependencyProperty.RegisterAttached(
            "HintAdorner", typeof(HintAdorner), typeof(HintAssist), new PropertyMetadata(null));

        private static object GetHint(DependencyObject element) => element.GetValue(HintProperty);

        private static void OnHintChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is FrameworkElement element))
            {
                return;
            }
            element.Loaded -= Element_Loaded;
            element.Unloaded -= Element_Unloaded;
            element.Loaded += Element_Loaded;
            element.Unloaded += Element_Unloaded;
            HintAdorner adorner = (HintAdorner)element.GetValue(HintAdornerProperty);
            if (adorner != null)
            {
                adorner.InvalidateVisual();
            }
            else if (element.IsLoaded)
            {
                AddAdorner(element);
            }
        }

        private static void Element_Loaded(object sender, RoutedEventArgs e)
        {
            AddAdorner((FrameworkElement)sender);
        }

        private static void Element_Unloaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement element = (FrameworkElement)sender;
            HintAdorner adorner = (HintAdorner)element.GetValue(HintAdornerProperty);
            if (adorner != null)
            {
                AdornerLayer.GetAdornerLayer(element)?.Remove(adorner);
                element.ClearValue(HintAdornerProperty);
            }
        }

        private static void AddAdorner(FrameworkElement element)
        {
            if (element.GetValue(HintAdornerProperty) != null)
            {
                return;
            }
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(element);
            if (layer == null)
            {
                return;
            }
            HintAdorner adorner = new HintAdorner(element);
            layer.Add(adorner);
            element.SetValue(HintAdornerProperty, adorner);
        }

        private sealed class HintAdorner : Adorner
        {
            public HintAdorner(FrameworkElement adornedElement) : base(adornedElement)
            {
                IsHitTestVisible = false;
                Visibility = adornedElement.IsVisible ? Visibility.Visible : Visibility.Hidden;
                adornedElement.IsVisibleChanged += (s, e) =>
                    Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Hidden;
            }

            protected override void OnRender(DrawingContext drawingContext)
            {
                object hint = GetHint(AdornedElement);
                if (hint == null)
                {
                    return;
                }
                FormattedText text = new FormattedText(hint.ToString(), CultureInfo.CurrentUICulture,
                    FlowDirection.LeftToRight, new Typeface("Segoe UI"), 11, Brushes.Gray,
                    VisualTreeHelper.GetDpi(this).PixelsPerDip);
                drawingContext.DrawText(text, new Point(4, 1));
            }
        }
    }
}
