// Stand-in for the Silverlight browser plug-in: it starts an application, shows its root visual,
// delivers clicks and mouse moves, runs the dispatcher and shows the screen as text.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Host
{
    public class Plugin
    {
        private readonly Point _screen;

        /// <summary>
        /// A new plug-in instance, with its own dispatcher, on a screen of the given size.
        /// </summary>
        public Plugin(int screenWidth = 1280, int screenHeight = 720)
        {
            Deployment.Current = new Deployment();
            this._screen = new Point(screenWidth, screenHeight);
        }

        public Application Application { get; private set; }

        /// <summary>
        /// Raises Startup, then shows the root visual: each element in its tree gets Loaded.
        /// </summary>
        public void Start(Application application)
        {
            this.Application = application;
            application.Host.Content.ScreenSize = this._screen;
            this.Invoke(() =>
            {
                application.RaiseStartup();
                foreach (var element in Tree(application.RootVisual).OfType<FrameworkElement>().ToList())
                    element.RaiseLoaded();
            });
        }

        /// <summary>
        /// Clicks the button whose name begins with the given word, as "windowed" or "fullscreen".
        /// </summary>
        public void Click(string word)
        {
            var button = Tree(this.Application.RootVisual).OfType<Button>()
                .FirstOrDefault(b => b.Name != null && b.Name.StartsWith(word, StringComparison.OrdinalIgnoreCase));
            if (button == null)
                throw new ArgumentException("No button for " + word);
            this.Invoke(button.RaiseClick);
        }

        /// <summary>
        /// Moves the pointer to the given position over the element.
        /// </summary>
        public void MoveMouse(UIElement element, Point position)
        {
            this.Invoke(() => element.RaiseMouseMove(new MouseEventArgs(position)));
        }

        public void Run(TimeSpan time)
        {
            Deployment.Current.Dispatcher.Run(time);
        }

        /// <summary>
        /// The screen as text: a line an element, with its type, name, whether it is collapsed and
        /// whether it plays. Like siblings in a row are written once, with their count.
        /// </summary>
        public string Screen()
        {
            var text = new StringBuilder();
            Write(text, new[] { this.Application.RootVisual }, "");
            return text.ToString();
        }

        private void Invoke(Action action)
        {
            Deployment.Current.Dispatcher.BeginInvoke(action);
            this.Run(TimeSpan.Zero);
        }

        private static void Write(StringBuilder text, IEnumerable<UIElement> elements, string indent)
        {
            var lines = elements.Select(e => Describe(e, indent)).ToList();
            for (var i = 0; i < lines.Count; i++)
            {
                var count = 1;
                while (i + count < lines.Count && lines[i + count] == lines[i])
                    count++;
                text.Append(count > 1 ? lines[i].Insert(lines[i].IndexOf('\n'), " x" + count) : lines[i]);
                i += count - 1;
            }
        }

        private static string Describe(UIElement element, string indent)
        {
            var line = new StringBuilder(indent + element.GetType().Name);
            var named = element as FrameworkElement;
            if (named != null && !string.IsNullOrEmpty(named.Name))
                line.Append(" " + named.Name);
            if (element.Visibility == Visibility.Collapsed)
                line.Append(" (collapsed)");
            var media = element as MediaElement;
            if (media != null)
                line.Append(" (" + media.CurrentState.ToString().ToLowerInvariant() + ")");
            line.Append("\n");
            Write(line, element.VisualChildren, indent + "  ");
            return line.ToString();
        }

        private static IEnumerable<UIElement> Tree(UIElement element)
        {
            return new[] { element }.Concat(element.VisualChildren.SelectMany(Tree));
        }
    }
}
