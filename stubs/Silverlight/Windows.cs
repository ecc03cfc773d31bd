// Stand-in for Silverlight's System.Windows: dependency properties, elements and the application.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Threading;

namespace System.Windows
{
    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);
    public delegate void StartupEventHandler(object sender, StartupEventArgs e);

    public enum Visibility { Visible, Collapsed }
    public enum TextWrapping { NoWrap, Wrap }

    public struct Point
    {
        public Point(double x, double y) : this()
        {
            this.X = x;
            this.Y = y;
        }

        public double X { get; set; }
        public double Y { get; set; }
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public class StartupEventArgs : EventArgs
    {
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled)
        {
            this.ExceptionObject = ex;
            this.Handled = handled;
        }

        public Exception ExceptionObject { get; set; }
        public bool Handled { get; set; }
    }

    /// <summary>
    /// This stub's change arguments carry only NewValue, while Silverlight's also give OldValue and
    /// Property.
    /// </summary>
    public class DependencyPropertyChangedEventArgs
    {
        internal DependencyPropertyChangedEventArgs(object newValue)
        {
            this.NewValue = newValue;
        }

        public object NewValue { get; private set; }
    }

    public class PropertyMetadata
    {
        public PropertyMetadata(object defaultValue) : this(defaultValue, null)
        {
        }

        public PropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback)
        {
            this.DefaultValue = defaultValue;
            this.PropertyChangedCallback = propertyChangedCallback;
        }

        internal object DefaultValue { get; private set; }
        internal PropertyChangedCallback PropertyChangedCallback { get; private set; }
    }

    public class DependencyProperty
    {
        private DependencyProperty(PropertyMetadata metadata)
        {
            this.Metadata = metadata;
        }

        internal PropertyMetadata Metadata { get; private set; }

        /// <summary>
        /// Register here ignores the name, the property type and the owner type, so SetValue takes
        /// a value of any type, where Silverlight rejects a value that does not fit the registered
        /// type.
        /// </summary>
        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            return new DependencyProperty(typeMetadata ?? new PropertyMetadata(null));
        }
    }

    public class DependencyObject
    {
        private readonly Dictionary<DependencyProperty, object> _values = new Dictionary<DependencyProperty, object>();

        public object GetValue(DependencyProperty dp)
        {
            object value;
            return this._values.TryGetValue(dp, out value) ? value : dp.Metadata.DefaultValue;
        }

        public void SetValue(DependencyProperty dp, object value)
        {
            var old = this.GetValue(dp);
            this._values[dp] = value;
            if (!Equals(old, value) && dp.Metadata.PropertyChangedCallback != null)
                dp.Metadata.PropertyChangedCallback(this, new DependencyPropertyChangedEventArgs(value));
        }
    }

    public class ResourceDictionary : Dictionary<object, object>
    {
    }

    public class UIElement : DependencyObject
    {
        /// <summary>
        /// Visibility, RenderTransform and Effect are plain properties in this stub, not dependency
        /// properties as in Silverlight, so GetValue and SetValue never reach them and setting them
        /// calls no change callback.
        /// </summary>
        public Visibility Visibility { get; set; }
        public Transform RenderTransform { get; set; }
        public Effect Effect { get; set; }

        public event System.Windows.Input.MouseEventHandler MouseMove;

        internal UIElement Parent { get; set; }

        internal virtual IEnumerable<UIElement> VisualChildren
        {
            get { return new UIElement[0]; }
        }

        /// <summary>
        /// Shown: visible, as are all its parents, up to the application's root visual.
        /// </summary>
        internal bool IsShown
        {
            get
            {
                var element = this;
                while (element.Parent != null && element.Visibility == Visibility.Visible)
                    element = element.Parent;
                return element.Visibility == Visibility.Visible && Application.Current != null && element == Application.Current.RootVisual;
            }
        }

        /// <summary>
        /// The plug-in routes a mouse move from the element under the pointer up through its parents.
        /// </summary>
        internal void RaiseMouseMove(System.Windows.Input.MouseEventArgs e)
        {
            for (var element = this; element != null; element = element.Parent)
            {
                if (element.MouseMove != null)
                    element.MouseMove(element, e);
            }
        }
    }

    public class FrameworkElement : UIElement
    {
        private Dictionary<string, object> _names;

        public FrameworkElement()
        {
            this.Width = double.NaN;
            this.Height = double.NaN;
            this.Resources = new ResourceDictionary();
        }

        /// <summary>
        /// Name, Width, Height and the other members here are likewise plain properties, where
        /// Silverlight backs them with dependency properties.
        /// </summary>
        public string Name { get; set; }
        public object Tag { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public System.Windows.Input.Cursor Cursor { get; set; }
        public ResourceDictionary Resources { get; set; }

        public event RoutedEventHandler Loaded;

        /// <summary>
        /// No layout runs here: an element is as large as it is set to be, an image as its source,
        /// and anything else as its largest child.
        /// </summary>
        public double ActualWidth
        {
            get { return this.Measure(true); }
        }

        public double ActualHeight
        {
            get { return this.Measure(false); }
        }

        private double Measure(bool width)
        {
            var set = width ? this.Width : this.Height;
            if (!double.IsNaN(set))
                return set;
            var image = this as Controls.Image;
            var source = image != null ? image.Source as Media.Imaging.BitmapSource : null;
            if (source != null)
                return width ? source.PixelWidth : source.PixelHeight;
            return this.VisualChildren.OfType<FrameworkElement>().Select(c => c.Measure(width)).DefaultIfEmpty().Max();
        }

        public object FindName(string name)
        {
            object found = null;
            if (this._names != null)
                this._names.TryGetValue(name, out found);
            return found;
        }

        internal void SetNameScope(Dictionary<string, object> names)
        {
            this._names = names;
        }

        internal void RaiseLoaded()
        {
            if (this.Loaded != null)
                this.Loaded(this, new RoutedEventArgs());
        }
    }

    public class Application
    {
        private UIElement _rootVisual;

        public Application()
        {
            Current = this;
            this.Host = new SilverlightHost();
        }

        public static Application Current { get; private set; }

        public SilverlightHost Host { get; private set; }

        public UIElement RootVisual
        {
            get { return this._rootVisual; }
            set
            {
                if (this._rootVisual != null)
                    throw new InvalidOperationException("The root visual can be set only once.");
                this._rootVisual = value;
            }
        }

        public event StartupEventHandler Startup;
        public event EventHandler Exit;
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            Markup.XamlLoader.Load(component, resourceLocator);
        }

        internal void RaiseStartup()
        {
            if (this.Startup != null)
                this.Startup(this, new StartupEventArgs());
        }

        internal void RaiseUnhandledException(ApplicationUnhandledExceptionEventArgs e)
        {
            if (this.UnhandledException != null)
                this.UnhandledException(this, e);
        }
    }

    public class Deployment
    {
        static Deployment()
        {
            Current = new Deployment();
        }

        internal Deployment()
        {
            this.Dispatcher = new Dispatcher();
        }

        /// <summary>
        /// One deployment a plug-in instance: the host starts a new one for each run.
        /// </summary>
        public static Deployment Current { get; internal set; }

        public Dispatcher Dispatcher { get; private set; }
    }
}
