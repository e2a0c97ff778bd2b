// Stand-in for the smaller DevExpress parts the program uses: Utils, Map, Carousel, Dashboard and DataAccess.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace DevExpress.Utils
{
    /// <summary>
    /// Minimal types with the member signatures the program uses, mostly without behaviour.
    /// </summary>
    public enum DefaultBoolean { True, False, Default }
}

namespace DevExpress.Utils.Extensions
{
    public static class CollectionExtensions
    {
        // Removes every item that matches the predicate.
        public static void Remove<T>(this IList<T> list, Func<T, bool> predicate)
        {
            for (int i = list.Count - 1; i >= 0; i--)
                if (predicate(list[i])) list.RemoveAt(i);
        }
    }
}

namespace DevExpress.Xpf.Map
{
    public struct GeoPoint
    {
        public GeoPoint(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class MapPushpin : DependencyObject
    {
        public GeoPoint Location { get; set; }
        public string Text { get; set; }
    }

    public class MapItemStorage : DependencyObject
    {
        public ObservableCollection<MapPushpin> Items { get; } = new ObservableCollection<MapPushpin>();
    }

    public class MapWebRequestEventArgs : EventArgs
    {
        public string UserAgent { get; set; }
    }

    public delegate void MapWebRequestEventHandler(object sender, MapWebRequestEventArgs e);

    public class OpenStreetMapDataProvider : DependencyObject
    {
        public event MapWebRequestEventHandler WebRequest;
        internal void RaiseWebRequest(MapWebRequestEventArgs e) => WebRequest?.Invoke(this, e);
    }

    public class OsmSearchDataProvider : FrameworkContentElement { }

    public abstract class LayerBase : Control
    {
        /// <summary>Converts a point of the map control to a location (plain equirectangular view of the whole world).</summary>
        public GeoPoint ScreenToGeoPoint(Point p)
        {
            var map = Parent as FrameworkElement;
            double w = map?.ActualWidth > 0 ? map.ActualWidth : 1, h = map?.ActualHeight > 0 ? map.ActualHeight : 1;
            // Ignores ZoomLevel and CenterPoint, unlike DevExpress, which converts by the current
            // view; the centre of a 400×200 map gives latitude 0, longitude 0.
            return new GeoPoint(90 - p.Y / h * 180, p.X / w * 360 - 180);
        }
    }

    public class ImageLayer : LayerBase
    {
        /// <summary>
        /// WebRequest fires once on Loaded with UserAgent unset, unlike DevExpress, which raises it
        /// for each tile request.
        /// </summary>
        public ImageLayer() { Loaded += (s, e) => DataProvider?.RaiseWebRequest(new MapWebRequestEventArgs()); }
        public OpenStreetMapDataProvider DataProvider { get; set; }
    }

    public class InformationLayer : LayerBase
    {
        public OsmSearchDataProvider DataProvider { get; set; }
    }

    public class VectorLayer : LayerBase
    {
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data", typeof(MapItemStorage), typeof(VectorLayer));
        public MapItemStorage Data { get => (MapItemStorage)GetValue(DataProperty); set => SetValue(DataProperty, value); }
    }

    [ContentProperty("Layers")]
    public class MapControl : Control
    {
        public MapControl() { Layers.CollectionChanged += (s, e) => { if (e.NewItems != null) foreach (var l in e.NewItems) AddLogicalChild(l); }; }
        public ObservableCollection<LayerBase> Layers { get; } = new ObservableCollection<LayerBase>();
        public GeoPoint CenterPoint { get; set; }
        public double ZoomLevel { get; set; } = 1;
        public void Zoom(double level) => ZoomLevel = level;
    }
}

namespace DevExpress.Xpf.Carousel
{
    public class CarouselPanel : Panel
    {
        public int VisibleItemCount { get; set; }
        public int AttractorPointIndex { get; set; }
    }

    public class CarouselItemsControl : ItemsControl
    {
        public CarouselPanel Carousel { get; } = new CarouselPanel();
    }
}

namespace DevExpress.DataAccess.ConnectionParameters
{
    public abstract class DataConnectionParametersBase { }

    public class CustomStringConnectionParameters : DataConnectionParametersBase
    {
        public string ConnectionString { get; set; }
    }
}

namespace DevExpress.DashboardCommon
{
    using DevExpress.DataAccess.ConnectionParameters;

    public class DashboardConfigureDataConnectionEventArgs : EventArgs
    {
        public DataConnectionParametersBase ConnectionParameters { get; set; }
    }

    public class DashboardParameter
    {
        public string Name { get; set; }
        public object Value { get; set; }
    }

    public class CustomParametersEventArgs : EventArgs
    {
        public List<DashboardParameter> Parameters { get; } = new List<DashboardParameter>();
    }
}

namespace DevExpress.Xpf.Dashboard
{
    using DevExpress.DashboardCommon;

    /// <summary>Shows a dashboard; raises ConfigureDataConnection and CustomParameters when it loads its data.</summary>
    public class DashboardControl : Control
    {
        public DashboardControl()
        {
            Loaded += (s, e) =>
            {
                // Fires once on Loaded with a blank connection string, and the next line gives an
                // empty parameter list, whereas DevExpress passes the dashboard's own connection
                // and parameters.
                ConfigureDataConnection?.Invoke(this, new DashboardConfigureDataConnectionEventArgs { ConnectionParameters = new DevExpress.DataAccess.ConnectionParameters.CustomStringConnectionParameters() });
                CustomParameters?.Invoke(this, new CustomParametersEventArgs());
            };
        }

        public event EventHandler<DashboardConfigureDataConnectionEventArgs> ConfigureDataConnection;
        public event EventHandler<CustomParametersEventArgs> CustomParameters;
    }
}
