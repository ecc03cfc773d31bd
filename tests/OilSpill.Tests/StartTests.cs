/*
 * Starts the real App in a Plugin built with 1920 and 1200, then checks the start page: both start
 * buttons, a windowed start that begins the music and the opening scene at once, a fullscreen
 * start that waits about five seconds, and the canvas fit and cursor on fullscreen changes.
 * Application.Current and Deployment.Current are static and shared by every test, so the assembly
 * turns off parallel test runs. xUnit builds a new instance of the class for each test, so each
 * test gets a fresh plugin and page.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Host;
using OilSpill;
using OilSpill.Effects;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OilSpill.Tests
{
    public class StartTests
    {
        private readonly Plugin _plugin = new Plugin(1920, 1200);
        private readonly MainPage _page;
        private readonly Canvas _mainCanvas;

        public StartTests()
        {
            this._plugin.Start(new App());
            this._page = (MainPage)this._plugin.Application.RootVisual;
            this._mainCanvas = (Canvas)this._page.FindName("mainCanvas");
        }

        private Canvas EffectCanvas
        {
            get { return this._mainCanvas.Children.OfType<Canvas>().Single(c => c.Name == "EffectCanvas"); }
        }

        private bool Playing
        {
            // The single MediaElement on the main canvas carries the music, so its state tells
            // whether the demo has started.
            get { return this._mainCanvas.Children.OfType<MediaElement>().Single().CurrentState == MediaElementState.Playing; }
        }

        [Fact]
        public void LoadedShowsBothButtons()
        {
            Assert.Equal(Visibility.Visible, ((Button)this._page.FindName("FullscreenButton")).Visibility);
            Assert.Equal(Visibility.Visible, ((Button)this._page.FindName("windowedscreenButton")).Visibility);
        }

        [Fact]
        public void WindowedStartRemovesButtonsPlaysMusicAndShowsOpeningScene()
        {
            this._plugin.Click("windowed");

            Assert.Empty(this._mainCanvas.Children.OfType<Button>());
            Assert.True(this.Playing);
            Assert.IsType<StartEffect>(Assert.Single(this.EffectCanvas.Children));
        }

        [Fact]
        public void FullscreenStartWaitsFiveSeconds()
        {
            this._plugin.Click("fullscreen");
            // After 4 s the page is already fullscreen and the buttons are gone, but neither the
            // music nor the opening scene has started.
            this._plugin.Run(TimeSpan.FromSeconds(4));

            Assert.True(Application.Current.Host.Content.IsFullScreen);
            Assert.Empty(this._mainCanvas.Children.OfType<Button>());
            Assert.False(this.Playing);
            Assert.Empty(this.EffectCanvas.Children);

            // A further 1.2 s crosses the five-second mark, so the music and the opening scene are
            // expected by then.
            this._plugin.Run(TimeSpan.FromSeconds(1.2));
            Assert.True(this.Playing);
            Assert.IsType<StartEffect>(Assert.Single(this.EffectCanvas.Children));
        }

        [Fact]
        public void FullscreenChangeFitsCanvasAndHidesCursor()
        {
            var content = Application.Current.Host.Content;
            content.IsFullScreen = true;
            // A zero-length run still empties the dispatcher's queue once before returning, so
            // handlers queued by the fullscreen change run.
            this._plugin.Run(TimeSpan.Zero);

            var fit = (CompositeTransform)this._mainCanvas.RenderTransform;
            // 1.5 is 1920 / 1280, and at that scale the height, 720 * 1.5 = 1080, still fits in
            // 1200.
            Assert.Equal(1.5, fit.ScaleX);
            Assert.Equal(1.5, fit.ScaleY);
            // (1280 - 1920) / 2 + (1920 - 1280 * 1.5) / 2 and (720 - 1200) / 2 + (1200 - 720 * 1.5) / 2
            Assert.Equal(-320, fit.TranslateX);
            Assert.Equal(-180, fit.TranslateY);
            Assert.Same(Cursors.None, this._page.Cursor);

            content.IsFullScreen = false;
            this._plugin.Run(TimeSpan.Zero);
            Assert.Equal(1, ((CompositeTransform)this._mainCanvas.RenderTransform).ScaleX);
            Assert.Same(Cursors.Arrow, this._page.Cursor);
        }
    }
}
