// Stand-in for Silverlight's System.Windows.Interop: the plug-in's host, its content area and settings.
using System;

namespace System.Windows.Interop
{
    /// <summary>
    /// Content takes ScreenSize or WindowSize according to the full-screen flag. Changing
    /// IsFullScreen queues FullScreenChanged on the dispatcher, and unlike Silverlight the change
    /// is accepted even outside a user-initiated input handler.
    /// </summary>
    public class SilverlightHost
    {
        public SilverlightHost()
        {
            this.Content = new Content();
            this.Settings = new Settings();
        }

        public Content Content { get; private set; }
        public Settings Settings { get; private set; }
    }

    /// <summary>
    /// The plug-in's area: the window's size, or the screen's in fullscreen.
    /// </summary>
    public class Content
    {
        private bool _isFullScreen;

        internal Content()
        {
            this.WindowSize = new Point(1280, 720);
            this.ScreenSize = this.WindowSize;
        }

        internal Point WindowSize { get; set; }
        internal Point ScreenSize { get; set; }

        public double ActualWidth
        {
            get { return (this._isFullScreen ? this.ScreenSize : this.WindowSize).X; }
        }

        public double ActualHeight
        {
            get { return (this._isFullScreen ? this.ScreenSize : this.WindowSize).Y; }
        }

        public bool IsFullScreen
        {
            get { return this._isFullScreen; }
            set
            {
                if (this._isFullScreen == value)
                    return;
                this._isFullScreen = value;
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    if (this.FullScreenChanged != null)
                        this.FullScreenChanged(this, EventArgs.Empty);
                });
            }
        }

        public event EventHandler FullScreenChanged;
    }

    public class Settings
    {
        public Settings()
        {
            this.MaxFrameRate = 60;
        }

        public int MaxFrameRate { get; set; }
    }
}
