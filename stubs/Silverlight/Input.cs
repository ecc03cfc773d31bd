// Stand-in for Silverlight's System.Windows.Input: cursors, keys and mouse events.
namespace System.Windows.Input
{
    public delegate void MouseEventHandler(object sender, MouseEventArgs e);

    public enum Key { None, Left, Right }

    public sealed class Cursor
    {
        internal Cursor()
        {
        }
    }

    public static class Cursors
    {
        public static readonly Cursor Arrow = new Cursor();
        public static readonly Cursor None = new Cursor();
    }

    /// <summary>
    /// No layout runs here, so the pointer's position is the same relative to every element.
    /// </summary>
    public class MouseEventArgs : RoutedEventArgs
    {
        private readonly Point _position;

        internal MouseEventArgs(Point position)
        {
            this._position = position;
        }

        public Point GetPosition(UIElement relativeTo)
        {
            return this._position;
        }
    }
}
