/*
 * Builds an underwater scene in an off-screen canvas and copies it into a bitmap on every Tick.
 * That bitmap, shown by frameImage, is the only thing OilLeak places on its own DrawingCanvas.
 * Init must run first: it puts the water background, thirty oil blobs under a two-stage
 * alpha-threshold layer, a Bubbles layer and thirteen greeting images into drCanvas. Tick advances
 * the Bubbles layer and floats the blobs upward on a sideways wave, recycling them at the bottom.
 * It also launches a greeting each time the accumulated delta passes 80 and glides the visible
 * ones leftward while raising their whiteout. Bubbles is a separate effect that scrolls 200 small
 * bubble images upward and wraps them around the view edges.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using OilSpill.Shaders;
using Color = System.Windows.Media.Color;
using Point = System.Windows.Point;

namespace OilSpill.Effects
{
    public class OilLeak : Effect
    {
        /// <summary>
        /// Oil blobs created in Init; Tick moves only the ballCanvas children that are also in this
        /// list.
        /// </summary>
        private List<Image> list = new List<Image>(100);
        /// <summary>
        /// Number of oil blobs Init creates; each starts 30 px below the previous one.
        /// </summary>
        private int amount = 30;

        private WriteableBitmap spils;
        private Image img;
        private Image bg;
        private Canvas ballCanvas;
        private List<Image> writeBalls = new List<Image>(100);
        private ContrastAdjustEffect contrast;
        private bool heightReached;
        private double initposY;
        /// <summary>
        /// Delta accumulated since the last greeting launch; starting at 20 brings the first launch
        /// after about 60 more units, later ones after just over 80.
        /// </summary>
        private double tweenCount = 20;
        private int nextLaunchPosition = 1300;
        private int curGreet = 0;
        /// <summary>
        /// greets holds images waiting to be launched and greetsInView those on screen, oldest
        /// first; Tick moves images from one list to the other.
        /// </summary>
        private List<Image> greets = new List<Image>();
        private List<Image> greetsInView = new List<Image>();
        private BitmapImage greetImage;
        private Image greetImg;
        private Random rnd;
        /// <summary>
        /// Row index 0 to 3 for the next greeting; row 0 is lowest (Y 530) and row 3 highest (Y
        /// 170).
        /// </summary>
        private int greetCount;
        /// <summary>
        /// Full-size frame bitmap shown through frameImage; Tick clears it and redraws drCanvas
        /// into it.
        /// </summary>
        private WriteableBitmap bmd;
        /// <summary>
        /// Launches so far; launching stops at 13, one per name in greetNames.
        /// </summary>
        private int greetshown = 0;
        /// <summary>
        /// Scene root that is never placed in a visual tree here; it reaches the screen only by
        /// being rendered into bmd.
        /// </summary>
        private Canvas drCanvas = new Canvas();
        private List<string> greetNames = new List<string>();
        private Bubbles bubbles = new Bubbles();

        public override void Init(int height, int width)
        {
            greetNames.Add("ananasmurskafisu.png");
            greetNames.Add("bombsquadfisu.png");
            greetNames.Add("dekadencefisu.png");
            greetNames.Add("evofisu.png");
            greetNames.Add("fairlightfisu.png");
            greetNames.Add("elventhorfisu.png");
            greetNames.Add("jumalautafisu.png");
            greetNames.Add("mattcurrentfisu.png");
            greetNames.Add("jametsifisu.png");
            greetNames.Add("mfxfisu.png");
            greetNames.Add("minorityfisu.png");
            greetNames.Add("pyrotechfisu.png");
            greetNames.Add("flashfifisu.png");

            base.Init(height, width);

            bg = new Image();

            bg.Width = width + 200;
            bg.Height = height + 200;

            // The background overhangs by 100 px on every side, so its extra 200 of width and
            // height are centered on the view.
            bg.RenderTransform = new TranslateTransform(){ X = -100, Y = -100};
            Uri uri = new Uri("/OilSpill;Component/Assets/waterbg.png", UriKind.Relative);
            BitmapImage image;
            image = new BitmapImage(uri);
            bg.Source = image;
            drCanvas.Children.Add(bg);

            // A fixed seed gives the same rotations, speeds and blob sizes on every run.
            rnd = new Random(123);
            for (int i = 0; i < greetNames.Count; i++)
            {
                greetImage = new BitmapImage(new Uri("/OilSpill;Component/Assets/" + greetNames[i], UriKind.Relative));
                greetImg = new Image();
                greetImg.Source = greetImage;
                // The result is discarded; the call only advances the seeded sequence.
                rnd.NextDouble();
                greets.Add(greetImg);
                // The rotation is the difference of two draws times 10, so it lies between -10 and
                // 10 degrees; Tick uses it as the greeting's heading.
                greetImg.RenderTransform = new CompositeTransform();
                (greetImg.RenderTransform as CompositeTransform).Rotation = (rnd.NextDouble() - rnd.NextDouble()) * 10;

                var eff = new SwimmerEffect();
                eff.Whiteout = 0;
                // SampleI falls in [2, 2.5); Tick also multiplies it into the glide speed, so it
                // sets both a shader constant and how fast the greeting moves.
                eff.SampleI = 2 + rnd.NextDouble() / 2;
                eff.Pos = rnd.NextDouble() * 124;
                greetImg.Effect = eff;
            }

            ballCanvas = new Canvas();

            var canvas2 = new Canvas();

            ballCanvas.Width = _width;
            ballCanvas.Height = _height;
            canvas2.Width = _width;
            canvas2.Height = _height;
            canvas2.Children.Add(ballCanvas);
            // Z index 100 keeps the blob layer above the greetings and the Bubbles canvas, which
            // are added to drCanvas later.
            canvas2.SetValue(Canvas.ZIndexProperty, 100);
            drCanvas.Children.Add(canvas2);

            spils = new WriteableBitmap(width / 2, height / 2);

            for (int i = 0; i < amount; i++)
            {
                image = new BitmapImage(new Uri("/OilSpill;Component/Assets/oilbubble.png", UriKind.Relative));
                Image ball = new Image();
                ball.Source = image;
                CompositeTransform transform = new CompositeTransform();
                // Uniform scale in [0.4, 1.4); X then gets 0.5 more, so a draw of 0.6 gives 1.1 by
                // 1.0. ScaleY also sets the rise speed in Tick.
                transform.ScaleX = transform.ScaleY = rnd.NextDouble() + 0.4;
                transform.ScaleX += 0.5;
                // The right edge of each blob sits 400 px from the right of the view, and
                // TranslateY stacks the blobs below the bottom 30 px apart (i = 2 starts at height
                // + 60), so they rise into view one after another.
                transform.TranslateX = width - 400 - image.PixelWidth * transform.ScaleX;
                transform.TranslateY = height + i * 30;
                // Both centers use PixelWidth, with integer division.
                transform.CenterX = image.PixelWidth / 2;
                transform.CenterY = image.PixelWidth / 2;
                ball.RenderTransform = transform;
                
                list.Add(ball);
                ballCanvas.Children.Add(ball);
            }

            img = new Image();
            img.Source = spils;
            ScaleTransform sc = new ScaleTransform();
            sc.ScaleX = sc.ScaleY = 2;
            img.RenderTransform = sc;

            // Both threshold passes compare at alpha 127: this inner one is set to Less with a
            // transparent Replace color.
            var ae = new AlphaThresholdEffect();
            ae.ComparisonType = (double)ThresholdComparison.Less;
            ae.Threshold = Color.FromArgb(127, 0, 0, 0);
            ae.Replace = Color.FromArgb(0, 0, 0, 0);
            ballCanvas.Effect = ae;

            // The outer pass on canvas2 is set to GreaterOrEqual with opaque black, so together
            // the two passes split the blob pixels into two outcomes at the same alpha.
            ae = new AlphaThresholdEffect();
            ae.ComparisonType = (double)ThresholdComparison.GreaterOrEqual;
            ae.Threshold = Color.FromArgb(127, 0, 0, 0);
            ae.Replace = Color.FromArgb(255, 0, 0, 0);
                canvas2.Effect = ae;

            contrast = new ContrastAdjustEffect();
            contrast.Contrast = 1;
            contrast.Brightness = -.1;

            // bmd is the only output path: frameImage goes on DrawingCanvas, and the scene reaches
            // it through bmd.Render in Tick.
            bmd = new WriteableBitmap(width, height);
            Image frameImage = new Image();
            frameImage.Source = bmd;

            // The Bubbles canvas is added after canvas2, so it is drawn over the background but
            // under the Z index 100 blob layer.
            bubbles.Init(_height, _width);

            drCanvas.Children.Add(bubbles.GetEffectCanvas());
            DrawingCanvas.Children.Add(frameImage);
        }

        public override void Tick(double delta, double totalTime)
        {
            // Bubbles moves first, so the Render at the end of this Tick shows the bubbles at
            // their new place.
            bubbles.Tick(delta, totalTime);

            var nextPosition = 1000d;
            for (int i = 0; i < ballCanvas.Children.Count; i++)
            {
                Image elem = ballCanvas.Children[i] as Image;
                if (elem != null)
                {
                    var ct = elem.RenderTransform as CompositeTransform;

                    if(ct != null && list.Contains(elem))
                    {
                        // The sideways wave is keyed to height: sin(TranslateY * 0.015) repeats
                        // about every 419 px of rise, with up to 1.72 px of drift per call.
                        ct.TranslateX -= System.Math.Sin(ct.TranslateY * 0.015) * 1.72;
                        if (System.Math.Abs(nextLaunchPosition - ct.TranslateY) < nextPosition)
                        {
                            nextPosition = System.Math.Abs(nextLaunchPosition - ct.TranslateY);
                        }

                        // The rise is 4 * ScaleY per unit of delta, so a blob of scale 1.2 climbs
                        // 4.8 px while one of 0.4 climbs 1.6.
                        ct.TranslateY -= ct.ScaleY * 4 * delta;

                        // Once the blob is fully above the top, it re-enters below the bottom; X
                        // is reset to _width - 400 without the scaled-width offset used in Init.
                        if (ct.TranslateY < -elem.ActualWidth)
                        {
                            ct.TranslateY = _height + elem.ActualWidth;
                            ct.TranslateX = _width - 400;

                        }
                    }

                }

            }

            // A launch needs more than 80 units of delta since the last one and stops after 13
            // launches, so each name in greetNames is shown once.
            if (tweenCount > 80 && greetshown < 13)
            {
                tweenCount = 0;

                // greets works as a queue: its front image is launched, and when more than four
                // are on screen the oldest in view goes back to its end and leaves drCanvas.
                Image newGreet = greets[0];
                greets.RemoveAt(0);
                greetsInView.Add(newGreet);
                drCanvas.Children.Add(newGreet);
                CompositeTransform ct = newGreet.RenderTransform as CompositeTransform;

                // The greeting starts at the right edge of the view; the Y from greetCount gives
                // 530, 410, 290 or 170 for rows 0 to 3.
                ct.TranslateX = _width;

                ct.ScaleX = ct.ScaleY = 1 ;

                ct.TranslateY = (4 - greetCount) * 120 + 50;
                newGreet.RenderTransform = ct;

                if (greetsInView.Count > 4)
                {
                    newGreet = greetsInView[0];
                    greetsInView.RemoveAt(0);
                    greets.Add(newGreet);
                    if (drCanvas.Children.Contains(newGreet))
                    {
                        drCanvas.Children.Remove(newGreet);
                    }
                }

                // Rows cycle 0, 1, 2, 3, 0, so consecutive greetings step upward and then wrap.
                greetCount = (greetCount + 1) % 4;
                greetshown++;
            }

            for (int i = 0; i < greetsInView.Count; i++)
            {
                // Each visible greeting glides along its rotation, with X falling by cos and Y by
                // sin of Rotation times 3 * SampleI * delta; SampleI 2.2 gives 6.6 px per unit,
                // mostly leftward. Pos grows 0.1 per unit of delta. Whiteout is (_width - 360 - X)
                // / ActualWidth clamped to 0..1; with width 1280 and ActualWidth 200, X = 820
                // gives 0.5.
                Image newGreet = greetsInView[i];
                (newGreet.RenderTransform as CompositeTransform).TranslateX -= System.Math.Cos((newGreet.RenderTransform as CompositeTransform).Rotation * System.Math.PI / 180) * 3 * (newGreet.Effect as SwimmerEffect).SampleI * delta;
                (newGreet.RenderTransform as CompositeTransform).TranslateY -= System.Math.Sin((newGreet.RenderTransform as CompositeTransform).Rotation * System.Math.PI / 180) * 3 * (newGreet.Effect as SwimmerEffect).SampleI * delta;

                (newGreet.Effect as SwimmerEffect).Pos += 0.1 * delta;

                (newGreet.Effect as SwimmerEffect).Whiteout = System.Math.Min(1, System.Math.Max(0, (_width - 360 - (newGreet.RenderTransform as CompositeTransform).TranslateX) / newGreet.ActualWidth));
            }
            // The delta is added after the launch check, so a count that was just reset already
            // holds this frame's delta.
            tweenCount += delta;
            // The order is Clear, then Render of drCanvas, then Invalidate: without Clear earlier
            // frames would stay underneath, and the new pixels show only after Invalidate.
            bmd.Clear(Colors.Transparent);
            bmd.Render(drCanvas, null);
            bmd.Invalidate();
        }

        public override void Start(double time)
        {
            base.Start(time);
        }

        public override void Stop()
        {
        }

        public override string Id
        {
            get { return "OilSpil"; }
        }

        public override void Start(double time, int level)
        {
        }
    }

    /// <summary>
    /// Scrolls 200 bubble images upward with a sideways sway; Init adds each image straight to this
    /// effect's DrawingCanvas.
    /// </summary>
    public class Bubbles : Effect
    {
        /// <summary>
        /// Per-bubble state: angle drives the sway and speed the rise; ct is the same object as
        /// img.RenderTransform, so changing it moves the image.
        /// </summary>
        private class Bubble
        {
            public double angle;
            public double speed;
            public CompositeTransform ct;
            public Image img;
        }

        private List<Bubble> bubbles = new List<Bubble>();
        private int amount = 200;
        /// <summary>
        /// Its own generator, using the same seed 123 as OilLeak's.
        /// </summary>
        private Random rnd = new Random(123);

        public override void Init(int height, int width)
        {
            base.Init(height, width);

            for (int i = 0; i < amount; i++)
            {
                var image = new BitmapImage(new Uri("/OilSpill;Component/Assets/Bubble.png", UriKind.Relative));
                Image ball = new Image();
                ball.Source = image;
                Bubble bubble = new Bubble();
                bubble.img = ball;
                // The start angle is in [0, 3.14) and speed in [0.2, 3.2); scale is speed / 7, so
                // faster bubbles are larger (speed 2.1 gives 0.3).
                bubble.angle = rnd.NextDouble() * 3.14;
                bubble.speed = rnd.NextDouble() * 3 + 0.2;

                CompositeTransform trans = new CompositeTransform();

                // The bubbles form a grid of 20 columns 64 px apart and 10 rows 72 px apart, fixed
                // to 1280 by 720 instead of the passed size. Each bubble is jittered up to 60 px
                // either way; bubble 45 sits near X 320, Y 144.
                trans.TranslateX = (i % 20) * 1280 / 20 + (rnd.NextDouble() - rnd.NextDouble()) * 60;
                trans.TranslateY = Math.Floor(i / (double)20) * 720 / 10 + (rnd.NextDouble() - rnd.NextDouble()) * 60;
                trans.ScaleX = trans.ScaleY = bubble.speed / 7;
                trans.Rotation = -bubble.angle;

                bubble.ct = trans;
                
                ball.RenderTransform = trans;

                DrawingCanvas.Children.Add(ball);

                bubbles.Add(bubble);
            }
           
        }

        /// <summary>
        /// The loop runs to amount rather than bubbles.Count, so Init must have filled the list
        /// first.
        /// </summary>
        public override void Tick(double delta, double totalTime)
        {
            for (int i = 0; i < amount; i++)
            {
                var bubble = bubbles[i];
                // angle grows by a quarter of the scale and is read as degrees in the sine, so at
                // scale 0.3 one sway takes 360 / 0.075 = 4800 Ticks. Neither movement uses delta,
                // so speed follows the Tick rate.
                bubble.angle += bubble.ct.ScaleX / 4 ;
                
                bubble.ct.TranslateX += Math.Sin(bubble.angle * Math.PI / 180) * bubble.speed;
                bubble.ct.TranslateY -= bubble.speed;



                // The horizontal wrap has a 10 px margin on both sides; the vertical wrap handles
                // only leaving the top, since bubbles only rise.
                if (bubble.ct.TranslateX > _width + 10)
                {
                    bubble.ct.TranslateX = -10;
                }
                else if (bubble.ct.TranslateX < -10)
                {
                    bubble.ct.TranslateX = _width + 10;
                }

                if (bubble.ct.TranslateY < -10)
                {
                    bubble.ct.TranslateY = _height + 10;
                }
            }
        }

        public override void Start(double time)
        {
        }

        public override void Stop()
        {
        }

        public override string Id
        {
            get { return "Rain"; }
        }

        public override void Start(double time, int level)
        {
        }
    }
}
