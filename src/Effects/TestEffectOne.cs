/*
 * Fills its drawing canvas with a random opaque colour on Start. Then, one character per Tick, it
 * appends the cycle "tick-tack: " to a wrapping TextBlock.
 */
namespace OilSpill.Effects
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System;
    public class TestEffectOne : Effect
    {
        Color _currentColor;
        TextBlock _tb;
        int ticker;

        /// <summary>
        /// _tb is created in Start, so Tick must not run before Start.
        /// </summary>
        public override void Tick(double delta, double totalTime)
        {
            ticker++;
            // ticker runs from 1 to 11 and is reset at 11, so the next Tick starts the cycle
            // again; the text is only appended to, never cleared.
            switch (ticker)
            {
                case 1:
                    _tb.Text += "t";
                    break;
                case 2:
                    _tb.Text += "i";
                    break;
                case 3:
                    _tb.Text += "c";
                    break;
                case 4:
                    _tb.Text += "k";
                    break;
                case 5:
                    _tb.Text += "-";
                    break;
                case 6:
                    _tb.Text += "t";
                    break;
                case 7:
                    _tb.Text += "a";
                    break;
                case 8:
                    _tb.Text += "c";
                    break;
                case 9:
                    _tb.Text += "k";
                    break;
                case 10:
                    _tb.Text += ":";
                    break;
                case 11:
                    _tb.Text += " ";
                    break;
            }

            if (ticker == 11)
                ticker = 0;
        }

        public override void Start(double time)
        {
            // DrawingCanvas comes from the base Init, so Init must have run before Start.
            base.Start(time);

            var r = new Random();
            // Next(255) yields 0 to 254 for each channel, so a channel never reaches full
            // intensity.
            _currentColor = Color.FromArgb(255, (byte)r.Next(255), (byte)r.Next(255), (byte)r.Next(255));
            DrawingCanvas.Background = new SolidColorBrush(_currentColor);

            var tb = new TextBlock();
            tb.Height = 720;
            tb.Width = 1280;
            tb.TextWrapping = TextWrapping.Wrap;
            _tb = tb;
            DrawingCanvas.Children.Add(tb);
        }

        public override void Start(double time, int level)
        {
        }



        public override void Stop()
        {
        }

        public override string Id
        {
            get { return "TestEffectOne"; }
        }
    }
}
