// Stand-in for Silverlight's System.Windows.Controls and System.Windows.Shapes: panels hold their
// children, an element in one parent at a time, and controls hold their content.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Media;

namespace System.Windows.Controls
{
    /// <summary>
    /// Parent is set by UIElementCollection.Add or by ContentControl.Content, and cleared by
    /// Remove, by Clear or when content is replaced; both places throw on an element that still has
    /// a parent. Panel and ContentControl then pass their children on through VisualChildren.
    /// </summary>
    public class UIElementCollection : IEnumerable<UIElement>
    {
        private readonly List<UIElement> _items = new List<UIElement>();
        private readonly UIElement _owner;

        internal UIElementCollection(UIElement owner)
        {
            this._owner = owner;
        }

        public int Count
        {
            get { return this._items.Count; }
        }

        public UIElement this[int index]
        {
            get { return this._items[index]; }
        }

        public void Add(UIElement element)
        {
            if (element.Parent != null)
                throw new InvalidOperationException("Element is already the child of another element.");
            element.Parent = this._owner;
            this._items.Add(element);
        }

        public bool Remove(UIElement element)
        {
            if (!this._items.Remove(element))
                return false;
            element.Parent = null;
            return true;
        }

        public bool Contains(UIElement element)
        {
            return this._items.Contains(element);
        }

        public void Clear()
        {
            foreach (var element in this._items)
                element.Parent = null;
            this._items.Clear();
        }

        public IEnumerator<UIElement> GetEnumerator()
        {
            return this._items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }

    public class Panel : FrameworkElement
    {
        public Panel()
        {
            this.Children = new UIElementCollection(this);
        }

        public UIElementCollection Children { get; private set; }
        public Brush Background { get; set; }

        internal override IEnumerable<UIElement> VisualChildren
        {
            get { return this.Children; }
        }
    }

    public class Canvas : Panel
    {
        public static readonly DependencyProperty ZIndexProperty = DependencyProperty.Register("ZIndex", typeof(int), typeof(Canvas), new PropertyMetadata(0));
    }

    public class Grid : Panel
    {
    }

    public class Control : FrameworkElement
    {
    }

    public class ContentControl : Control
    {
        private object _content;

        public object Content
        {
            get { return this._content; }
            set
            {
                var old = this._content as UIElement;
                if (old != null)
                    old.Parent = null;
                var element = value as UIElement;
                if (element != null)
                {
                    if (element.Parent != null)
                        throw new InvalidOperationException("Element is already the child of another element.");
                    element.Parent = this;
                }
                this._content = value;
            }
        }

        internal override IEnumerable<UIElement> VisualChildren
        {
            get { return this._content is UIElement ? new[] { (UIElement)this._content } : new UIElement[0]; }
        }
    }

    public class UserControl : ContentControl
    {
    }

    public class Button : ContentControl
    {
        public event RoutedEventHandler Click;

        internal void RaiseClick()
        {
            if (this.Click != null)
                this.Click(this, new RoutedEventArgs());
        }
    }

    public class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
        public TextWrapping TextWrapping { get; set; }
    }

    public enum MediaElementState { Closed, Stopped, Playing }

    /// <summary>
    /// Loads its source; no sound is played here, only the state is kept.
    /// </summary>
    public class MediaElement : FrameworkElement
    {
        private Uri _source;

        public MediaElement()
        {
            this.AutoPlay = true;
        }

        public bool AutoPlay { get; set; }
        public MediaElementState CurrentState { get; private set; }

        public Uri Source
        {
            get { return this._source; }
            set
            {
                // Setting Source loads the resource and changes the state at once. Silverlight
                // opens media asynchronously, through its Opening and Buffering states, and raises
                // MediaOpened; where a file is missing it raises MediaFailed, but here Load
                // throws.
                Markup.ComponentResources.Load(value);
                this._source = value;
                this.CurrentState = this.AutoPlay ? MediaElementState.Playing : MediaElementState.Stopped;
            }
        }

        public void Play()
        {
            this.CurrentState = MediaElementState.Playing;
        }
    }
}

namespace System.Windows.Controls.Primitives
{
    internal class NamespaceMarker
    {
    }
}

namespace System.Windows.Shapes
{
    public class Rectangle : FrameworkElement
    {
    }
}
