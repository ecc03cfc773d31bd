/*
 * Drives a Balder 3D gear scene as an IEffect. The constructor fixes four camera waypoints with
 * matching look-at targets. Init sizes and scales the viewport, applies a darkening shader and
 * adds a cloud of small boxes to the scene. Each Tick spins the gear meshes, drifts the boxes and
 * glides the camera toward the current waypoint. Start must run before Tick, because it sets the
 * start time and the first leg's per-time-unit deltas that Tick interpolates from.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Balder;
using Balder.Objects.Geometries;
using Balder.Materials;
using Balder.Math;
using System.Windows.Media;
using OilSpill.Shaders;
using System.Collections.Generic;

namespace OilSpill.Effects
{
	public partial class GearEffect : UserControl, IEffect
	{
        #region consts
        private const double LENGTH = 8.0;

        /// <summary>
        /// how long it takes to traverse from one point to another
        /// </summary>
        private const double TRAVERSETIME = 11000.0;
        #endregion

        private bool _started;
        private double _rotation;
        private double _sin;
        private Balder.Math.Coordinate _lastRigCoordinate;
        private System.Random _rnd;
        private double _CameraLocation;
        private double _traverseStartTime;
        private double[] _movementDelta;
        private double[] _targetDelta;
        private double _usedTime;
        private Dictionary<int, Coordinate> _traversePoints;
        private Dictionary<int, Coordinate> _targetPoints;
        private int _currentTraversePoint;
        private Queue<Particle> boxes;
        private DarkenEffect _darken;
        private int amount = 180;
        private double xb = -129.0, yb = -70.0;
        private double travel = 180;
        private double disperse = 70;
        private double dirX = Math.PI;
        private double dirY = 1;
        private int _flashCount;
        private List<Balder.Imaging.Image> clips;


        public GearEffect()
		{
			this.InitializeComponent();

            boxes = new Queue<Particle>();

            // The fixed seed gives the same particle layout on every run.
            _rnd = new System.Random(125125);
            _targetPoints = new Dictionary<int, Coordinate>();
            _lastRigCoordinate = new Coordinate(-25.0,-35.0, 0.0);
            _traversePoints = new Dictionary<int, Coordinate>();
            // Camera waypoints and the target points below pair by key: leg i moves the camera
            // toward _traversePoints[i] while it looks toward _targetPoints[i].
            _traversePoints.Add(0, new Coordinate(-25.0, -35.0, 40.0));
            _traversePoints.Add(1, new Coordinate(-65.0, -65.0, 40.0)); // move in x and y
            _traversePoints.Add(2, new Coordinate(-80.0,-65.0, 40.0));
            _traversePoints.Add(3, new Coordinate(-40, -20, 40.0));
            
            _targetPoints.Add(0, new Coordinate(-28.0, -40.0, 0.0));
            _targetPoints.Add(1, new Coordinate(-60.0, -75.0, 0.0));
            _targetPoints.Add(2, new Coordinate(-110.0, -65.0, 0.0));   
            _targetPoints.Add(3, new Coordinate(-111.0, -65, 0.0));     

            _movementDelta = new double[3];
            _targetDelta = new double[3];
        }
        #region IEffect Members

        public void Init(int height, int width)
        {
            
            // The viewport is built at half size and drawn at double scale; for a width of 1280 it
            // is 640 wide, drawn 1280 wide and shifted 320 left.
            this.GearGame.Height = height / 2;
            this.GearGame.Width = width / 2;

            var transform = new CompositeTransform();
            transform.ScaleX = 2.0;
            transform.ScaleY = 2.0;
            transform.TranslateX = -width / 4;
            transform.TranslateY = -height / 4;

            this.GearGame.RenderTransform = transform;
            
            
            this._darken = new DarkenEffect();
            this._darken.CornerAlpha = .5;
            this._darken.Center = new Point(.5, .5);
            this.LayoutRoot.Effect = this._darken;

            this.imgback.Height = height;
            this.imgback.Width = width;



            // Each of the amount boxes gets phase in [0,1), speed in [0.05, about 0.133) and an
            // angle dir that places it on a radius-5 circle around (xb, yb, -2.5) in the Y-Z
            // plane.
            for (var i = 0; i < amount; i++)
            {
                var p = new Particle();
                p.phase = _rnd.NextDouble();
                p.ystep = (_rnd.NextDouble() - _rnd.NextDouble()) * 2;
                p.dir = _rnd.NextDouble() * Math.PI * 2;
                p.xd = -1;
                p.yd = -1;

                var ct = new CompositeTransform();
                
                ct.ScaleX = ct.ScaleY = (p.phase + 0.1);
                p.speed = _rnd.NextDouble() / 12 + 0.05;

                ct.TranslateX = xb + p.xd * travel * p.phase;
                ct.TranslateY = yb + p.yd * travel * p.phase;

                p.box = new Box();
                p.box.Color = new Balder.Color(125, 125, 125, 255);
                var mat = new Material();
                mat.Diffuse = new Balder.Color(125, 125, 125, 135);
                mat.Shade = MaterialShade.Gouraud;
                p.box.Material = mat;
                p.box.Dimension = new Coordinate(0.2, 0.2, 0.2);
                p.box.Position = new Coordinate(xb, yb + Math.Sin(p.dir) * 5, -2.5 + Math.Cos(p.dir) * 5);
                GearGame.Scene.AddNode(p.box);
                boxes.Enqueue(p);
            }
        }

        public void Tick(double delta, double totalTime)
        {
            // The spin step is proportional to delta, so rotation speed follows elapsed time
            // rather than frame rate.
            _rotation = 0.85 * delta;
            _sin += 0.05 * delta;

            int x = 0;
            List<RenderableNode> toExclude = new List<RenderableNode>();
            foreach (var node in GearGame.Scene.RenderableNodes)
            {
                if (node is Mesh)
                {
                    var mesh = node as Mesh;
                    // Meshes tagged "NoNo" are left alone, and meshes named or tagged
                    // "noRotateGear" turn about Y without advancing the counter x.
                    if ((string)mesh.Tag == "NoNo")
                    {
                        continue;
                    }
                    if (mesh.Name == "noRotateGear" || (string)mesh.Tag == "noRotateGear")
                    {
                        mesh.Rotation.Y -= _rotation;
                        continue;
                    }
                    // Because x counts only the gears that turn about Z, consecutive gears in the
                    // node list alternate direction and so counter-rotate.
                    if (x % 2 == 0)
                    {
                        mesh.Rotation.Z += _rotation;
                    }
                    else
                    {
                        mesh.Rotation.Z -= _rotation;
                    }
                    x++;
                    // Once the leg toward waypoint index 3 has begun, every mesh that reaches this
                    // point is queued for removal.
                    if (_currentTraversePoint >= 3)
                    {
                        if (mesh.Name != "noRotateGear" || (string)mesh.Tag != "noRotateGear")
                        {
                            toExclude.Add(mesh);
                        }
                    }
                }
                if (node is Cylinder)
                {
                    var cylinder = node as Cylinder;
                    cylinder.Rotation.Y -= _rotation;
                }
            }
            // Nodes are removed only after the loop, because removing them while RenderableNodes
            // is being enumerated would change the collection mid-iteration.
            foreach (var renderableNode in toExclude)
            {
                this.GearGame.Scene.RemoveNode(renderableNode);
            }
            //disperse boxes
            if (_currentTraversePoint >= 2)
            {
                // From leg index 2 on, each box moves a fixed step per Tick, whatever delta is;
                // with speed 0.1, phase gains about 0.033 per tick and wraps after about 30 ticks.
                // While xd is still -1, a phase of 0.5 gives X = -129 + 180*0.5/10 = -120.
                foreach (var p in boxes)
                {

                    p.phase += p.speed / 3;


                    p.box.Position.X = xb - p.xd * travel * p.phase / 10.0;
                    p.box.Position.Y = yb - p.yd * travel * p.phase / 12.0 + Math.Sin(p.dir) * 5;
                    // yd rises by 0.03 per tick, so after about 34 ticks it passes zero and the
                    // vertical drift reverses; phase above 1 resets the box to its start.
                    p.yd += 0.03;
                    p.xd -= 0.01;

                    if (p.phase > 1)
                    {
                        p.phase = 0;
                        p.yd = -1;
                        p.xd = -1;
                    }
                }
            }
            _usedTime = totalTime - _traverseStartTime;
            var dif = TRAVERSETIME - _usedTime;
            // The camera position is the waypoint minus delta times remaining time: at the leg
            // start (dif = 11000) it equals the leg's start point, at dif = 5500 it is midway, and
            // at dif = 0 it reaches the waypoint. Only X and Y are interpolated.
            if (dif>= 0 && _traversePoints.ContainsKey(_currentTraversePoint))
            {
                camera.Position.X = _traversePoints[_currentTraversePoint].X - (_movementDelta[0] * dif);
                camera.Position.Y = _traversePoints[_currentTraversePoint].Y - (_movementDelta[1] * dif);

                camera.Target.X = _targetPoints[_currentTraversePoint].X - (_targetDelta[0] * dif);
                camera.Target.Y = _targetPoints[_currentTraversePoint].Y - (_targetDelta[1] * dif);

            }
            else if (_traversePoints.ContainsKey(_currentTraversePoint + 1 ))
            {
                camera.Position = _traversePoints[_currentTraversePoint];
                camera.Target = _targetPoints[_currentTraversePoint];

                _currentTraversePoint += 1;
                _traverseStartTime = totalTime;
                _usedTime = 0;
                _movementDelta[0] = (_traversePoints[_currentTraversePoint].X - camera.Position.X)/ TRAVERSETIME;
                _movementDelta[1] = (_traversePoints[_currentTraversePoint].Y - camera.Position.Y) / TRAVERSETIME;
                _targetDelta[0] = (_targetPoints[_currentTraversePoint].X - camera.Target.X) / TRAVERSETIME;
                _targetDelta[1] = (_targetPoints[_currentTraversePoint].Y - camera.Target.Y) / TRAVERSETIME;
            }
            
        }


        /// <summary>
        /// When effect got started
        /// </summary>
        public void Start(double time)
        {
            _started = true;
            this._traverseStartTime = time;
            // The deltas are measured from wherever the camera stands now, so the first leg starts
            // from the camera's current pose.
            _currentTraversePoint = 0;
            _movementDelta[0] = (_traversePoints[_currentTraversePoint].X - camera.Position.X) / TRAVERSETIME;
            _movementDelta[1] = (_traversePoints[_currentTraversePoint].Y - camera.Position.Y) / TRAVERSETIME;
            _targetDelta[0] = (_targetPoints[_currentTraversePoint].X - camera.Target.X) / TRAVERSETIME;
            _targetDelta[1] = (_targetPoints[_currentTraversePoint].Y - camera.Target.Y) / TRAVERSETIME;
        }

        /// <summary>
        /// When Effect got stopped
        /// </summary>
        public void Stop()
        {
            _started = false;
            // The Balder game is uninitialized and unloaded after _started is cleared.
            GearGame.Uninitialize();
            GearGame.Unload();
        }

        public string Id
        {
            get { return "Gears"; } 
        }

        public Guid EffectId
        {
            // A new Guid is produced on each read, so two reads never compare equal.
            get { return Guid.NewGuid(); }
        }

        public bool Started
        {
            get { return _started; }
        }

        public UIElement GetEffectCanvas()
        {
            return this;
        }

        #endregion

        /// <summary>
        /// Per-box state: phase is progress from 0 to 1, speed is the phase step, dir fixes the
        /// box's offset on its circle, and xd and yd are drift factors changed on every tick.
        /// </summary>
        private class Particle
        {
            public double phase;
            public double ystep;
            public double dir;
            public double xd;
            public double yd;
            public double speed;
            public ImageMap image;
            public Box box;
        }
    }
}
