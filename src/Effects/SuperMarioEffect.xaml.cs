/*
 * Pans a 3D view's camera left or right while the mouse rests near either side of the control.
 */
using System.Windows.Controls;
using Balder.Execution;
using System.Windows.Input;
using Balder.View;
using Balder.Particles;
using System.Windows;
using System;

namespace OilSpill.Effects
{
    public partial class SuperMarioEffect : UserControl, IEffect
    {
        /// <summary>
        /// Direction set by the mouse handler; _iskeydown says whether to move at all.
        /// </summary>
        private Key _key;
        private bool _iskeydown;
        private bool _started;

        public SuperMarioEffect()
        {
            InitializeComponent();
        }
        
        public void Init(int height, int width)
        {
           
        }

        public void Tick(double delta, double totalTime)
        {
            // Moves 0.5 units per tick regardless of delta; position and target shift together so
            // the view pans without turning, with Right lowering X.
            if (this._iskeydown)
            {
                if (this._key == Key.Right)
                {
                    this.Camera.Position.X -= 0.5;
                    this.Camera.Target.X -= 0.5;
                }
                else if (this._key == Key.Left)
                {
                    this.Camera.Position.X += 0.5;
                    this.Camera.Target.X += 0.5;
                }
            }
        }

        /// <summary>
        /// Only marks the effect started; the engine ticks it only after this.
        /// </summary>
        public void Start(double time)
        {
            _started = true;
        }

        public void Stop()
        {
           
        }

        public string Id
        {
            get { return "Supermario"; }
        }

        public Guid EffectId
        {
            get { return System.Guid.NewGuid(); }
        }

        public bool Started
        {
            get
            {
                return this._started;
            }
        }
        
        public UIElement GetEffectCanvas()
        {
            return this;
        }

        private void UserControl_MouseMove(object sender, MouseEventArgs e)
        {
            var position = e.GetPosition(this);

           // X of 400 or more means pan right, 100 or less means pan left, and anything between
           // stops panning.
           if (position.X >= 400)
           {
               this._key = Key.Right;
               this._iskeydown = true;
           }
            else if (position.X <= 100)
           {
               this._key = Key.Left;
               this._iskeydown = true;
           }
           else
               this._iskeydown = false;
        }
    }
}
