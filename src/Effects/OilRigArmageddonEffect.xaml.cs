/*
 * Renders a 3D scene in which a crane swings over a heightmap sea, cut into timed camera shots
 * joined by shader fades. Start stores the start time and seeds a wave. Each Tick swings the
 * crane, drifts the active camera, steps the shot schedule through SwitchState and then runs
 * UpdateWater. The water is a two-layer wave map shared with the HeightInput handler: UpdateWater
 * drops random disturbances and flips the frame index, and the handler computes each inner height
 * from its neighbours and writes it into the other layer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Balder.Math;
using Balder.Objects.Geometries;
using Balder.View;
using Balder.Lighting;
using OilSpill.Shaders;
using Point = System.Windows.Point;

namespace OilSpill.Effects
{
    public partial class OilRigArmageddonEffect : UserControl, IEffect
    {
        private Guid _effectId;
        private double _rotation;
        private int _frameNumber;
        /// <summary>
        /// Layer index 0 or 1 selects the current or the previous wave state, taken from
        /// _frameNumber.
        /// </summary>
        private float[, ,] _waveMap;
        private DarkenEffect _darkenShader;
        private Camera _activeCamera;
        /// <summary>
        /// The fixed seed repeats the same drop positions on every run, and the static field is
        /// shared by all instances.
        /// </summary>
        private static readonly Random rnd = new Random(6432);

        public OilRigArmageddonEffect()
        {
            InitializeComponent();
            // Sized from HeightMap, so this must come after InitializeComponent creates the XAML
            // elements.
            _waveMap = new float[2, HeightMap.LengthSegments * 2, HeightMap.HeightSegments * 2];
            _rotation = crane1.Rotation.Y;
            _darkenShader = new DarkenEffect();
            _darkenShader.Center = new Point(0.5, 0.5);
            _darkenShader.CornerAlpha = 1.0;
            _darkenShader.Radius = 0;

            Effect = _darkenShader;
        }

        public void Init(int height, int width)
        {
            _effectId = Guid.NewGuid();

            _height = height;
            _width = width;

            // The viewport renders at half size and is scaled 2x about its own centre to fill the
            // window, so 800x600 gives a 400x300 viewport drawn at 800x600.
            oilRigGame.Width = width/2;
            oilRigGame.Height = height/2;
            backgroundCanvas.Height = height;
            backgroundCanvas.Width = width;
            Camera1.Far = 10000;
            oilRigGame.Effect = _darkenShader;
            backgroundCanvas.Background = new SolidColorBrush(Colors.Blue);
            var transform = new ScaleTransform(){CenterX = width/4, CenterY = height/4, ScaleY = 2.0, ScaleX = 2.0};
            oilRigGame.RenderTransform = transform;
            _activeCamera = Camera1;
        }

        private int _direction = 1;
        private int _rainCounter = 50;
        /// <summary>
        /// The height written at each disturbance point.
        /// </summary>
        private int _differential = -420;
        /// <summary>
        /// Even index: the fade-out before a shot finished. Odd index: the fade-in after it
        /// finished. Only indices 0 to 9 are used.
        /// </summary>
        private bool[] phasesEnded = new bool[15];

        public void Tick(double delta, double totalTime)
        {
            TickFirstLevel(delta, totalTime);   
        }

        private void TickFirstLevel(double delta, double totalTime)
        {
            // Stays null until Start sets _startTime, and lifted comparisons with null are false,
            // so no shot change or drop happens before Start.
            _currentTime = totalTime - _startTime;
            // Ping-pong swing: the limits are tested before stepping, so one step of 0.85*delta
            // can overshoot 95 or -80 before the direction flips.
            if (_rotation >= 95)
            {
                _direction = -1;
            }
            if (_rotation <= -80)
            {
                _direction = 1;
            }
            crane1.Rotation.Y = _rotation;
            _rotation += _direction*0.85*delta;
          
            // Camera1 moves its target along with its position, so it tracks straight ahead.
            // Cameras 2, 3 and 6 move only their position, so their view angle changes.
            if (_activeCamera == Camera1)
            {
                _activeCamera.Position.Z -= 0.85*delta;
                _activeCamera.Target.Z -= 0.85 * delta;
            }
            else if (_activeCamera == Camera2)
            {
                _activeCamera.Position.X -= 0.85 * delta;
                _activeCamera.Position.Y += 0.85 * delta;
            }
            else if (_activeCamera == Camera3)
            {
                _activeCamera.Position.X += 0.85 * delta;
                _activeCamera.Position.Z += 0.85 * delta;
            }
            else if (_activeCamera == Camera4)
            {
                _activeCamera.Position.X -= 0.85 * delta;
                _activeCamera.Position.Z += 0.85 * delta;
                _activeCamera.Position.Y += 0.14*delta;
                _activeCamera.Target.X -= 0.85 * delta;
                _activeCamera.Target.Z += 0.85 * delta;
            }
            else if (_activeCamera == Camera5)
            {
                _activeCamera.Position.X += 0.85 * delta;
                _activeCamera.Position.Z -= 0.85 * delta;
                _activeCamera.Position.Y += 0.14 * delta;
                _activeCamera.Target.X += 0.85 * delta;
                _activeCamera.Target.Z -= 0.85 * delta;
            }
            else if (_activeCamera == Camera6)
            {
                _activeCamera.Position.X += 0.15 * delta;
                _activeCamera.Position.Z -= 0.15 * delta;
                _activeCamera.Position.Y += 0.14 * delta;
            }

            // Shots change at 3.5, 7, 10, 13 and 16 seconds, and each stage waits for the previous
            // fade-in flag.
            if (!phasesEnded[1])
            {
                if (_currentTime > 3500 && _currentTime != null)
                    SwitchState(0, 3500, 300, Camera2, delta, !phasesEnded[0]);
            }
            if (phasesEnded[1] && !phasesEnded[3])
            {
                if (_currentTime > 7000 && _currentTime != null)
                    SwitchState(2, 7000, 300, Camera3, delta, false);
            }
            if (phasesEnded[3] && !phasesEnded[5])
            {
                if (_currentTime > 10000 && _currentTime != null)
                    SwitchState(4, 10000, 300, Camera4, delta, false);
            }
            if (phasesEnded[5] && !phasesEnded[7])
            {
                if (_currentTime > 13000 && _currentTime != null)
                    SwitchState(6, 13000, 300, Camera5, delta, false);
            }
            if (phasesEnded[7] && !phasesEnded[9])
            {
                if (_currentTime > 16000 && _currentTime != null)
                    SwitchState(8, 16000, 300, Camera6, delta, false);
            }

            UpdateWater(delta);
        }

        /// <summary>
        /// Two halves. First, fade out and set the even flag. Then, after a hold of transitiontime
        /// past changeTime, switch the camera, fade in and set the odd flag.
        /// </summary>
        private void SwitchState(int lastState, double changeTime, double transitiontime, Camera nextCamera, double delta, bool ignoreLastState) {
            if ((ignoreLastState || !phasesEnded[lastState]) && !phasesEnded[lastState + 1])
            {
                if (_currentTime > changeTime && _currentTime != null && _darkenShader.CornerAlpha > 0)
                {
                    // At delta 1 a fade takes 10 ticks each way.
                    _darkenShader.CornerAlpha -= 0.1*delta;
                    if (_darkenShader.CornerAlpha <= 0)
                    {
                        phasesEnded[lastState] = true;

                        // A fresh wave map with one drop at (8,8) restarts the sea for the new
                        // shot.
                        _waveMap = new float[2, HeightMap.LengthSegments * 2, HeightMap.HeightSegments * 2];
                        _waveMap[0, 8, 8] = _differential;
                    }
                    // Returning here keeps the fade-out and the fade-in from both running in the
                    // same tick.
                    return;
                }
            }


            if (phasesEnded[lastState] && !phasesEnded[lastState+1])
            {
                if (_currentTime > (changeTime + transitiontime) && _currentTime != null && _darkenShader.CornerAlpha < 1)
                {
                    if (_activeCamera != nextCamera)
                    {
                        _activeCamera = nextCamera;
                        // The camera is taken out of the viewport's children and made the active
                        // camera. The identity check makes this happen once per switch.
                        oilRigGame.Children.Remove(nextCamera);
                        oilRigGame.Camera = nextCamera;
                    }
                    // Only the fade-in clamps, setting CornerAlpha to exactly 1 when it is done.
                    _darkenShader.CornerAlpha += 0.1*delta;
                    if (_darkenShader.CornerAlpha >= 1)
                    {
                        phasesEnded[lastState + 1] = true;
                        _darkenShader.CornerAlpha = 1;
                    }
                }
            }
        }
        private void UpdateWater(double delta)
        {
            int frame = _frameNumber;
            // A drop happens only in the first 33 ms of each 800 ms window of run time.
            if ((_currentTime % 800) <= 33 && (_currentTime % 800) != null)
            {
                // rnd.Next(n) returns 0 to n-1, so x spans 1 to LengthSegments-14. Segment counts
                // below 14 give a negative bound, which makes Next throw.
                int x=(Math.Abs(rnd.Next(HeightMap.LengthSegments - 14) + 1));
                int z = (Math.Abs(rnd.Next(HeightMap.HeightSegments - 14) + 1));
                _waveMap[frame, x, z] = _differential;
            }

            // Flips which layer the handler treats as current and which it overwrites.
            _frameNumber ^= 1;

            // Normals are recomputed from the new heights, but only when the full detail level has
            // geometry.
            IGeometryDetailLevel level = HeightMap.GeometryContext.GetDetailLevel(Balder.Rendering.DetailLevel.Full);
            if (level.FaceCount > 0 && level.VertexCount > 0)
            {
                GeometryHelper.CalculateFaceNormals(level);
                GeometryHelper.CalculateVertexNormals(level);
            }
        }


        public void Start(double time)
        {
            _started = true;
            _startTime = time;
            // Seeds the first ripple in layer 0.
            _waveMap[0, 8, 8] = _differential; 

        }

        /// <summary>
        /// Tears down the 3D viewport itself. _started is left unchanged.
        /// </summary>
        public void Stop()
        {
            oilRigGame.Uninitialize();
            oilRigGame.Unload();
        }
        private int _ticker = 0;

        public string Id
        {
            get { return "OilRig"; }
        }

        public Guid EffectId
        {
            get { return _effectId; }
        }
        private bool _started = false;

        public bool Started
        {
            get { return _started; }
        }

        public UIElement GetEffectCanvas()
        {
            return this;
        }
        public double? _currentTime = null;
        public double? _startTime = null;
        private int _width, _height;
        
        /// <summary>
        /// Points on the grid edge are skipped and keep height 0, which also keeps the neighbour
        /// indices in range.
        /// </summary>
        private void Heightmap_HeightInput(object sender, HeightmapEventArgs e)
        {
            _ticker++;
            float value = 0;
            int x = e.GridX;
            int z = e.GridY;
            if (x > 0 && z > 0 && x < HeightMap.LengthSegments - 1 && z < HeightMap.HeightSegments - 1)
            {
                int frame = _frameNumber;
                int prevFrame = _frameNumber ^ 1;
                // Wave step: half the sum of the four neighbours minus this point's older value.
                // For example, neighbours -420, 0, 0, 0 with an older value of 0 give -210.
                value = (_waveMap[frame, x - 1, z] + _waveMap[frame, x + 1, z] + _waveMap[frame, x, z - 1] + _waveMap[frame, x, z + 1])/2 - _waveMap[prevFrame, x, z];
                // Damping keeps 15/16 of the value, so -210 becomes -196.875 and ripples die out.
                value -= (float) (value/16.0);
                // Stored in the older layer, which becomes the current one after the next flip.
                _waveMap[prevFrame, x, z] = value;
                e.Height = value;
            }
        }
    }
}
