/*
 * Hosts the demo: on load it builds an Engine on mainCanvas and reveals the two start buttons once
 * the engine reports it is ready. The full-screen button switches the host to full screen and
 * starts the demo after a 5 second delay, while the windowed button starts it at once; both remove
 * the two buttons first. Whenever full-screen state changes, mainCanvas is rescaled to fit the
 * host.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System;
using System.Windows.Threading;
using Balder.Execution;
using OilSpill.DemoEngine;
using System.Collections.Generic;
using OilSpill.Effects;

namespace OilSpill
{
    public partial class MainPage : UserControl
    {
        private DemoEngine.Engine _demo;
        private DispatcherTimer _timer;

        public MainPage()
        {
            InitializeComponent();

            // Hidden until DemoInitComplete fires, so the demo cannot be started before its
            // effects exist.
            this.FullscreenButton.Visibility = Visibility.Collapsed;
            this.windowedscreenButton.Visibility = Visibility.Collapsed;

            Application.Current.Host.Content.FullScreenChanged += new EventHandler(Content_FullScreenChanged);
            // Caps rendering at 30 frames per second, in line with the engine's 33 ms tick.
            Application.Current.Host.Settings.MaxFrameRate = 30;
        }

        void Content_FullScreenChanged(object sender, EventArgs e)
        {
            CompositeTransform c = new CompositeTransform();

            // Takes the smaller of the width and height ratios against 1280x720 so the canvas fits
            // without distortion; a 1920x1200 host gives 1.5 and 1.667, so 1.5.
            var scale = (Application.Current.Host.Content.ActualWidth / 1280d);

            if (scale > (Application.Current.Host.Content.ActualHeight / 720d))
                scale = (Application.Current.Host.Content.ActualHeight / 720d);

            this.Cursor = Application.Current.Host.Content.IsFullScreen ? System.Windows.Input.Cursors.None : System.Windows.Input.Cursors.Arrow;

            c.ScaleX = c.ScaleY = scale;

            // The two translation steps add up to (1280 - canvasWidth * scale) / 2 and (720 -
            // canvasHeight * scale) / 2; for a 1280x720 canvas at scale 1.5 that is -320 and -180.
            c.TranslateX = (1280d - Application.Current.Host.Content.ActualWidth) / 2;
            c.TranslateY = (720d - Application.Current.Host.Content.ActualHeight) / 2;

            c.TranslateX += (Application.Current.Host.Content.ActualWidth - (this.mainCanvas.ActualWidth * scale)) / 2;
            c.TranslateY += (Application.Current.Host.Content.ActualHeight - (this.mainCanvas.ActualHeight * scale)) / 2;

            this.mainCanvas.RenderTransform = c;
            
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var demoengine = new DemoEngine.Engine();
            this._demo = demoengine;

            // Subscribed before InitDemo because the engine raises the event inside that call.
            demoengine.DemoInitComplete += demoengine_DemoInitComplete;
            demoengine.InitDemo(720, 1280, this.mainCanvas);
        }

        void demoengine_DemoInitComplete(object sender, EventArgs e)
        {
            this.FullscreenButton.Visibility = Visibility.Visible;
            this.windowedscreenButton.Visibility = Visibility.Visible;
        }
        
        private void FullscreenButton_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Host.Content.IsFullScreen = true;
            this.mainCanvas.Children.Remove(this.windowedscreenButton);
            this.mainCanvas.Children.Remove(this.FullscreenButton);

            // One-shot 5 second delay before starting; the tick handler stops the timer before
            // starting the demo.
            this._timer = new DispatcherTimer();
            this._timer.Interval = new TimeSpan(0,0,5);
            this._timer.Tick += this._timer_Tick;
            this._timer.Start();
        }

        private void _timer_Tick(object sender, EventArgs e)
        {
            this._timer.Stop();
            this._demo.StartDemo();
        }

        private void windowedscreenButton_Click(object sender, RoutedEventArgs e)
        {
            this.mainCanvas.Children.Remove(this.windowedscreenButton);
            this.mainCanvas.Children.Remove(this.FullscreenButton);

            this._demo.StartDemo();
        }
    }
}
