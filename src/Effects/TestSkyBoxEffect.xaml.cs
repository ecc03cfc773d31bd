/*
 * Drives a Balder 3D scene behind a DarkenEffect pixel shader. Tick orbits a red light, drifts
 * whichever camera is active, and at set elapsed times (9000, 17700, 30000) calls SwitchState.
 * SwitchState fades the shader's corners to dark, waits, switches to the next camera and fades
 * back in. Flags in _phasesEnded record each fade: indices 0/1 belong to the switch to camera2,
 * 2/3 to camera3 and 4/5 to camera4. Start must run first, since it picks camera1 and the start
 * time that elapsed time is measured from.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Balder.View;
using OilSpill.Shaders;

namespace OilSpill.Effects
{
    public partial class TestSkyBoxEffect : UserControl, IEffect
    {
        private double _sin;
        private double _sin2;
        private bool _started;
        private DarkenEffect _darken;
        private double _currentTime;
        private double _startTime;
        public bool[] _phasesEnded;
        public Camera _activeCamera;
        public TestSkyBoxEffect()
        {
            InitializeComponent();
            _sin = 0;
        }



        public void Init(int height, int width)
        {
            // CornerAlpha 1 leaves the edges undarkened, and 0 is fully dark; SwitchState steps it
            // between the two.
            _darken = new DarkenEffect();
            _darken.Center = new Point(0.5,0.5);
            _darken.CornerAlpha = 1;
            Effect = _darken;
            _phasesEnded = new bool[15];
        }

        public void Tick(double delta, double totalTime)
        {
            // The light's path comes from _sin, which grows by a fixed 0.05 per call regardless of
            // delta.
            var moveY = Math.Cos(_sin)*30;
            var moveX = Math.Sin(_sin)*30;
            var moveZ = Math.Sin(_sin*2)*30;

            RedLight.Position.Y = -moveZ;
            RedLight.Position.Z = -moveX * 3;
            RedLight.Position.X = -moveY * 3;

            _sin += 0.05;
            _sin2 += 0.015 * delta;

            _currentTime = totalTime - _startTime;

            // Each camera has its own drift, scaled by delta. Before Start, _activeCamera is null
            // and no camera moves.
            if (_activeCamera == camera1)
            {
                _activeCamera.Position.Z -= 0.1 * delta;
                _activeCamera.Position.X -= 0.105*delta;
                _activeCamera.Position.Y += 0.05 * delta;
            }
           
            else if (_activeCamera == camera2)
            {
                _activeCamera.Position.X -= 0.05 * delta;
                _activeCamera.Position.Z += 0.25 * delta;
                _activeCamera.Position.Y -= 0.15 * delta;
            }
            else if (_activeCamera == camera3)
            {
                _activeCamera.Position.X += 0.15 * delta;
                _activeCamera.Position.Z -= 0.15 * delta;
            }
            else if (_activeCamera == camera4)
            {
                _activeCamera.Position.X -= 0.15 * delta;
                _activeCamera.Position.Z += 0.15 * delta;
                _activeCamera.Position.Y -= 0.005 * delta;
            }
           

            // The checks run in sequence: each later switch needs the odd flag set by the fade-in
            // before it.
            if(!_phasesEnded[1] && _currentTime > 9000)
            {
                var ignore = !_phasesEnded[0];
                SwitchState(0, 9000, 300, camera2, delta, ignore);
            }
            if (_phasesEnded[1] && !_phasesEnded[3] && _currentTime > 17700)
            {
                SwitchState(2, 17700, 300, camera3, delta);
            }
            if(_phasesEnded[3] && !_phasesEnded[5] && _currentTime > 30000)
            {
                 SwitchState(4, 30000, 300, camera4, delta);
            }
        }


        private void SwitchState(int lastState, double changeTime, double transitiontime, Camera nextCamera, double delta, bool ignoreLastState = false)
        {
            // Fade-out stage: once changeTime has passed, CornerAlpha falls by 0.1*delta per tick,
            // roughly ten ticks at delta 1. When it reaches 0 the even flag is set, and the return
            // keeps this tick from also starting the fade-in.
            if (ignoreLastState || !_phasesEnded[lastState])
            {
                if (!_phasesEnded[lastState + 1] && _currentTime > changeTime)
                {
                    if (_darken.CornerAlpha > 0)
                    {
                        _darken.CornerAlpha -= 0.1 * delta;
                        if (_darken.CornerAlpha <= 0)
                        {
                            _phasesEnded[lastState] = true;
                        }
                        return;
                    }
                }
            }
            if (_phasesEnded[lastState])
            {
                // Fade-in stage: it waits a further transitiontime (300) in darkness. The camera
                // swap happens once, and the camera is taken out of LayoutRoot's children before
                // it becomes LayoutRoot.Camera. Alpha is clamped to exactly 1 when the odd flag is
                // set.
                if (!_phasesEnded[lastState + 1] && _currentTime > changeTime + transitiontime)
                {

                    if (_darken.CornerAlpha < 1)
                    {
                        if (_activeCamera != nextCamera)
                        {
                            _activeCamera = nextCamera;
                            LayoutRoot.Children.Remove(nextCamera);
                            LayoutRoot.Camera = nextCamera;
                        }
                        _darken.CornerAlpha += 0.1 * delta;
                        if (_darken.CornerAlpha >= 1)
                        {
                            _phasesEnded[lastState + 1] = true;
                            _darken.CornerAlpha = 1.0;
                        }
                    }
                }
            }
        }


        public void Start(double time)
        {
            _activeCamera = camera1;
            _started = true;
            _startTime = time;
        }

        /// <summary>
        /// Uninitialize and then Unload are called on the Balder view.
        /// </summary>
        public void Stop()
        {
            LayoutRoot.Uninitialize();
            LayoutRoot.Unload();
        }

        public string Id { get { return "TestSkyBox"; } }

        public Guid EffectId { get { return Guid.NewGuid(); } }

        public bool Started { get { return _started;} }

        public UIElement GetEffectCanvas()
        {
            return this;
        }

    }
}
