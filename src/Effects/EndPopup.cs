/*
 * Shows one image on a black canvas and makes it spring up to full size. Init places the image at
 * a tenth of its size, and each Tick advances a step counter that is fed into an elastic ease-out
 * to set the scale.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace OilSpill.Effects
{
    public class EndPopup : Effect
    {
        Image bg;

        CompositeTransform ct = new CompositeTransform();
        public override void Init(int height, int width)
        {
            base.Init(height, width);

            bg = new Image();
            bg.Width = 500;
            bg.Height = 500;
            ct.TranslateX = 390;
            ct.TranslateY = 110;
            // Scaling pivots on the image's centre, which is half of its 500-pixel size.
            ct.CenterX = 250;
            ct.CenterY = 250;
            ct.ScaleX = ct.ScaleY = 0.1;
            bg.RenderTransform = ct;
            bg.Source = new BitmapImage(new Uri("/OilSpill;Component/Assets/endpic.png", UriKind.Relative));
            this.DrawingCanvas.Background = new SolidColorBrush(Colors.Black);
            this.DrawingCanvas.Children.Add(bg);
        }

        int count = 0;
        /// <summary>
        /// Elastic ease-out from b by c over duration d. When t reaches d it returns exactly b + c.
        /// Before that, a sine with period p, amplitude a and phase offset s is scaled by an
        /// envelope that decays as 2^(-10t/d) and added to b + c.
        /// </summary>
        public double easeOut(double t, double b, double c, double d, double a = 0, double p = 0)
        {
            if (t == 0) return b;
            if ((t = t / d) == 1) return (b + c);
            if (p == 0) p = d * 0.3;
            double s;
            if (a == 0 || a < Math.Abs(c))
            {
                a = c;
                s = p / 4;
            }
            else
            {
                s = p / (2 * Math.PI) * Math.Asin(c / a);
            }
            return (a * Math.Pow(2, -10 * t) * Math.Sin((t * d - s) * (2 * Math.PI) / p) + c + b);
        }

        public override void Tick(double delta, double totalTime)
        {
            // The counter counts calls and ignores delta, so the speed follows the tick rate. With
            // d 200, a 3 and p 4, the scale swings around 1 once every four ticks, and the swing
            // halves every 20 ticks. Tick 1 gives about 3.7 and tick 200 gives exactly 1.
            count++;
            ct.ScaleX = ct.ScaleY = this.easeOut(count, 0, 1, 200, 3, 4);
        }

        public override void Start(double time, int level)
        {
        }

        public override void Stop()
        {
        }

        public override string Id
        {
            get { return "end"; }
        }       
    }
}
