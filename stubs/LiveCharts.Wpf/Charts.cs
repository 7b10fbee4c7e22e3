// Stand-in for the LiveCharts.Wpf chart controls (CartesianChart, PieChart) and the series they hold.
// No chart is rendered: a chart keeps its Series and shows them as plain text lines
// ("Title: value, value, ...") until a renderer is put in its place.
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using LiveCharts;

namespace LiveCharts.Wpf
{
    public abstract class Chart : ContentControl
    {
        public static readonly DependencyProperty SeriesProperty = DependencyProperty.Register(
            "Series", typeof(SeriesCollection), typeof(Chart), new PropertyMetadata(null, OnSeriesChanged));

        public SeriesCollection Series
        {
            get => (SeriesCollection)GetValue(SeriesProperty);
            set => SetValue(SeriesProperty, value);
        }

        private static void OnSeriesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Chart chart = (Chart)d;
            if (e.OldValue is SeriesCollection oldSeries)
            {
                oldSeries.CollectionChanged -= chart.Series_CollectionChanged;
            }
            if (e.NewValue is SeriesCollection newSeries)
            {
                newSeries.CollectionChanged += chart.Series_CollectionChanged;
            }
            chart.ShowSeries();
        }

        private void Series_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ShowSeries();
        }

        private void ShowSeries()
        {
            Content = Series == null ? null : new TextBlock
            {
                Margin = new Thickness(5),
                TextWrapping = TextWrapping.Wrap,
                Text = string.Join("\n", Series.Select(s => string.Format("{0}: {1}", s.Title,
                    s.Values == null ? "" : string.Join(", ", s.Values.Cast<object>()))))
            };
        }
    }

    public class CartesianChart : Chart
    {
    }

    public class PieChart : Chart
    {
    }

    public abstract class Series
    {
        public string Title { get; set; }
        public IList Values { get; set; }
    }

    public class ColumnSeries : Series
    {
    }

    public class PieSeries : Series
    {
    }
}

namespace LiveCharts
{
    public class SeriesCollection : System.Collections.ObjectModel.ObservableCollection<LiveCharts.Wpf.Series>
    {
    }

    public class ChartValues<T> : System.Collections.ObjectModel.ObservableCollection<T>
    {
    }
}
