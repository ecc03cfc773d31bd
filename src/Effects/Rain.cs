/*
 * Scatters a fixed set of raindrop images over the drawing canvas and moves them down a slight
 * slant, wrapping each one back to 10 when it nears the right or bottom edge. Init builds and
 * places the drops, and Tick moves them.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace OilSpill.Effects
{

    public class Rain : Effect
    {
        private List<Raindrop> drops = new List<Raindrop>();
        /// <summary>
        /// Number of drops built in Init and walked in Tick; 600 fills a starting grid of 30
        /// columns by 20 rows.
        /// </summary>
        private int amount = 600;
        /// <summary>
        /// A fixed seed gives the same speeds and jitter on every run.
        /// </summary>
        private Random rnd = new Random(123);
        public override void Init(int height, int width)
        {
            base.Init(height, width);
            for (int i = 0; i < amount; i++)
            {
                BitmapImage bmp = new BitmapImage(new Uri("/OilSpill;Component/Assets/raindrop.png", UriKind.Relative));

                Image img = new Image();
                img.Source = bmp;
                Raindrop drop = new Raindrop();
                drop.img = img;

                drop.angle = 3;
                // Speed is in [11, 28) pixels per tick and also sets the scale below, so faster
                // drops draw larger, from 11/32 ≈ 0.34 up to about 0.875.
                drop.speed = rnd.NextDouble()*17+11;
               CompositeTransform ct = new CompositeTransform();
               // Column i%30 is spaced by integer steps of 1280/30 (column 1 sits at 42), and row
               // i/30 by 720/20 = 36, each jittered by up to ±10.
               ct.TranslateX = (i%30)*1280/30+(rnd.NextDouble()-rnd.NextDouble())*10;
               ct.TranslateY = Math.Floor((double) i/30)*720/20+(rnd.NextDouble()-rnd.NextDouble())*10;
                ct.ScaleX = ct.ScaleY = drop.speed/32;
               ct.Rotation = -drop.angle;
               drop.ct = ct;
               img.RenderTransform = ct;
               DrawingCanvas.Children.Add(img);
               drops.Add(drop);
            }
            Tick(1,0);
        }

        private class Raindrop
        {
            public double angle;
            public double speed;
            public CompositeTransform ct;
            public Image img;
        } 
        public override void Tick(double delta, double totalTime)
        {
            for (int i = 0; i < amount; i++)
            {
                Raindrop droplet = drops[i];
                droplet.ct.TranslateX += Math.Sin(droplet.angle*Math.PI/180)*droplet.speed;
                droplet.ct.TranslateY += Math.Cos(droplet.angle * Math.PI / 180) * droplet.speed;
                if (droplet.ct.TranslateX >= _width-10)
                    droplet.ct.TranslateX = 10;
                if (droplet.ct.TranslateY >= _height-30)
                    droplet.ct.TranslateY = 10;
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
