/*
 * Opening effect: a 3D scene with a rotating sign, a rain overlay and a darkening shader, whose
 * camera flies through five fixed waypoints. Init sets up the shader, waypoint tables and rain;
 * Start records the start time and aims the first 6000 ms leg from wherever the camera sits toward
 * waypoint 0. Each Tick moves camera position and target linearly along the current leg, and when
 * the leg's time runs out snaps to its waypoint and begins the next, stopping at the last. Shortly
 * after 3500 ms it flashes the shader's corner darkness for one tick.
 */
using System.Windows.Controls;
using Balder.Execution;
using OilSpill.Shaders;
using System;
using System.Collections.Generic;
using Balder.Math;
using System.Windows;

namespace OilSpill.Effects
{
    public partial class StartEffect : UserControl, IEffect
    {
        private bool _started;
        private double _sin;
        /// <summary>
        /// Duration of each camera leg in milliseconds.
        /// </summary>
        double _traversetime = 6000;

        /// <summary>
        /// Camera positions and look-at points keyed 0 to 4; one key in each is one waypoint.
        /// </summary>
        private Dictionary<int,Coordinate> _targets;
        private  Dictionary<int, Coordinate> _locations;
        private DarkenEffect _darken;
        /// <summary>
        /// 0 before the flash, 1 during its single tick, 2 after.
        /// </summary>
        private int _lightningCount;
        private double _traverseStartTime;
        private double _usedTime;
        private int _currentTraversePoint;
        /// <summary>
        /// Per-millisecond change of camera position and target on the current leg, recomputed by
        /// UpdateCameraDeltas.
        /// </summary>
        private double[] _movementDelta;
        private double[] _targetDelta;
        private Rain rain = new Rain();
        private double _idleStart;
        private bool _idleKickStarted;
        
        public StartEffect()
        {
            InitializeComponent();
        }
        
        public void Init(int height, int width)
        {
            this._darken = new DarkenEffect();
            // CornerAlpha 0.7 is the resting darkness; Tick raises it to 2.5 for the flash.
            this._darken.Center = new Point(0.5, 0.5);
            this._darken.CornerAlpha = 0.7;
            this.LayoutRoot.Effect = this._darken;

            this._targets = new Dictionary<int, Coordinate>();
            this._locations = new Dictionary<int, Coordinate>();

           this._locations.Add(0, new Coordinate(22,7, 2));
           this._locations.Add(1, new Coordinate(46, 5, 2));
           this._locations.Add(2, new Coordinate(69, 5, -18));
           this._locations.Add(3, new Coordinate(69, 25, -22));
           this._locations.Add(4, new Coordinate(69, 55, -26));
            
            this._targets.Add(0, new Coordinate(14, 11,-4));
            this._targets.Add(1, new Coordinate(14, 9, -4));
            this._targets.Add(2, new Coordinate(14, 6, 3));
            this._targets.Add(3, new Coordinate(10, 3, 8));
            
             this._targets.Add(4, new Coordinate(10, 3, 8));

             this._movementDelta = new double[3];
             this._targetDelta = new double[3];

             // The rain overlay is sized like this effect, drawn inside LayoutRoot, and ticked
             // from this effect's Tick.
             this.rain.Init(height, width);

             this.LayoutRoot.Children.Add(rain.GetEffectCanvas());
        }

        public void Tick(double delta, double totalTime)
        {
            this.rain.Tick(delta, totalTime);
            // The checks run in this order so the flash lasts one tick: the first tick past 3500
            // ms sets 2.5 in the second block, and the next tick restores 0.7 in the first.
            if (totalTime >= 3500 && this._lightningCount == 1)
            {
                this._lightningCount++;
                this._darken.CornerAlpha = 0.7;
            }

            if(totalTime >= 3500 && this._lightningCount == 0)
            {
                this._lightningCount++;
                this._darken.CornerAlpha = 2.5;
            }

            this._sin += 0.005;

            // Scaled by delta so the spin rate follows measured time rather than tick count.
            this.oilSign.Rotation.Y += 1.5  * delta;

           
            this._usedTime = totalTime - this._traverseStartTime;

            var timeLeft = (this._traversetime - this._usedTime);

            if (timeLeft > 0)
            {
                // Position is waypoint minus delta times time left, so it equals the leg's start
                // at 6000 ms left and the waypoint at 0. For a leg from X 22 to 46, delta is
                // 24/6000 = 0.004, and with 3000 ms left X is 46 - 12 = 34.
                this.camera.Position.X =  this._locations[this._currentTraversePoint].X - _movementDelta[0] * timeLeft;
                this.camera.Position.Y = this._locations[this._currentTraversePoint].Y - _movementDelta[1] * timeLeft;
                this.camera.Position.Z = this._locations[this._currentTraversePoint].Z - _movementDelta[2] * timeLeft;

                this.camera.Target.X = this._targets[this._currentTraversePoint].X - _targetDelta[0] * timeLeft;
                this.camera.Target.Y = this._targets[this._currentTraversePoint].Y - _targetDelta[1] * timeLeft;
                this.camera.Target.Z = this._targets[this._currentTraversePoint].Z - _targetDelta[2] * timeLeft;
            }
            else
            {
                // When a leg ends and a later waypoint exists, the camera snaps exactly onto the
                // reached waypoint before the next leg's deltas are taken from it. After waypoint
                // 4 nothing moves the camera.
                if (this._locations.ContainsKey(this._currentTraversePoint + 1))
                {
                    this.camera.Position = this._locations[this._currentTraversePoint];
                    this.camera.Target = this._targets[this._currentTraversePoint];
                   
                    this._currentTraversePoint++;
                    
                    this._traverseStartTime = totalTime;
                    this._usedTime = 0;
                    this.UpdateCameraDeltas();
                }
            }
        }

        /// <summary>
        /// Deltas come from the camera's present position, so this must run after the camera sits
        /// at the leg's start and after _currentTraversePoint names the leg's end.
        /// </summary>
        private void UpdateCameraDeltas()
        {
            this._movementDelta[0] = (this._locations[this._currentTraversePoint].X - this.camera.Position.X)/this._traversetime;
            this._movementDelta[1] = (this._locations[this._currentTraversePoint].Y - this.camera.Position.Y)/this._traversetime;
            this._movementDelta[2] = (this._locations[this._currentTraversePoint].Z - this.camera.Position.Z)/this._traversetime;

            this._targetDelta[0] = (this._targets[this._currentTraversePoint].X - this.camera.Target.X) / this._traversetime;
            this._targetDelta[1] = (this._targets[this._currentTraversePoint].Y - this.camera.Target.Y) / this._traversetime;
            this._targetDelta[2] = (this._targets[this._currentTraversePoint].Z - this.camera.Target.Z) / this._traversetime;
        }
        
        public void Start(double time)
        {
            // The first leg runs from the camera's initial position to waypoint 0, timed from the
            // demo time passed in.
            this.UpdateCameraDeltas();
            this._traverseStartTime = time;
            this._started = true;
        }

        public void Stop()
        {
            this._started = false;
            // Releases the scene's game; the engine calls Stop when switching away from this
            // effect.
            this.EffectGame.Uninitialize();
            this.EffectGame.Unload();
        }

        public string Id
        {
            get { return "foobar"; }
        }

        public Guid EffectId
        {
            // A new Guid on every read.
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
    }
}
