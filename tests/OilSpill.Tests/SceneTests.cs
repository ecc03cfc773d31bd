/*
 * Drives the demo's scenes through their Init, Start and Tick calls on a simulated effect clock,
 * and checks what each scene shows at chosen times: camera paths, fades at cuts, lightning
 * flashes, turning gears and dispersed boxes, fish, the end picture's overshoot, typed text and
 * mouse panning. Tick receives the effect time as an argument, so most tests run no dispatcher at
 * all. Two tests build a Plugin: the water tunnel test makes the tunnel the root visual and runs
 * the dispatcher between ticks, and the panning test feeds mouse moves through it. All times are
 * milliseconds since the scene's Start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Balder.Execution;
using Balder.Lighting;
using Balder.Math;
using Balder.Objects.Geometries;
using Balder.View;
using Host;
using OilSpill.Effects;
using OilSpill.Shaders;
using Xunit;

namespace OilSpill.Tests
{
    public class SceneTests
    {
        /// <summary>
        /// Each scene is initialised with 720 and 1280, the size the fish test reads 1280 of as the
        /// right edge, and started at time zero so tick times count from the scene's start.
        /// </summary>
        private static T Build<T>() where T : IEffect, new()
        {
            var effect = new T();
            effect.Init(720, 1280);
            effect.Start(0);
            return effect;
        }

        /// <summary>
        /// Ticks the effect every 33 ms of effect time, as the engine does, from one time to another.
        /// </summary>
        private static void Play(IEffect effect, double from, double to)
        {
            // For example, Play(effect, 0, 100) ticks at 0, 33, 66 and 99 and then at exactly 100,
            // so the last tick always lands on the requested time even when it is not a multiple
            // of 33.
            for (var time = from; time < to; time += 33)
                effect.Tick(1, time);
            effect.Tick(1, to);
        }

        private static void AssertAt(Coordinate expected, Coordinate actual)
        {
            // Positions come from interpolation over many ticks, so they are compared to six
            // decimal places instead of exactly.
            Assert.Equal(expected.X, actual.X, 6);
            Assert.Equal(expected.Y, actual.Y, 6);
            Assert.Equal(expected.Z, actual.Z, 6);
        }

        [Fact]
        public void OpeningSceneFliesToItsWaypointsUnderRainAndLightning()
        {
            var start = Build<StartEffect>();
            var camera = (Camera)start.FindName("camera");
            var root = (Grid)start.FindName("LayoutRoot");
            var drop = (CompositeTransform)root.Children.OfType<Canvas>().Single().Children[0].RenderTransform;
            var fallen = drop.TranslateY;

            // Play(start, 0, 3499) ends with ticks at 3498 and 3499, so the tick at 3500 is the
            // first one in which the lightning flash is expected, and the tick at 3533 expects the
            // corner darkness back at 0.7.
            Play(start, 0, 3499);
            Assert.Equal(0.7, ((DarkenEffect)root.Effect).CornerAlpha);
            Assert.NotEqual(fallen, drop.TranslateY);
            start.Tick(1, 3500);
            Assert.Equal(2.5, ((DarkenEffect)root.Effect).CornerAlpha);
            start.Tick(1, 3533);
            Assert.Equal(0.7, ((DarkenEffect)root.Effect).CornerAlpha);

            Play(start, 3566, 6000);
            AssertAt(new Coordinate(22, 7, 2), camera.Position);
            Play(start, 6033, 12000);
            AssertAt(new Coordinate(46, 5, 2), camera.Position);
            AssertAt(new Coordinate(14, 9, -4), camera.Target);
        }

        [Fact]
        public void GearsTurnAndTheCameraDispersesBoxesThenRemovesTurningGears()
        {
            var gears = Build<GearEffect>();
            var game = (Game)gears.FindName("GearGame");
            var turning = game.Scene.RenderableNodes.OfType<Mesh>().Where(m => m.Name != "noRotateGear").ToList();
            var box = game.Scene.RenderableNodes.OfType<Box>().First();

            gears.Tick(1, 0);
            // After the first tick the turning gears are expected to alternate direction, 0.85,
            // -0.85, 0.85, while the fixed gear and the cylinder turn about Y instead.
            Assert.Equal(new[] { 0.85, -0.85, 0.85 }, turning.Select(m => m.Rotation.Z));
            Assert.Equal(-0.85, ((Mesh)gears.FindName("noRotateGear")).Rotation.Y);
            Assert.Equal(-0.85, game.Scene.RenderableNodes.OfType<Cylinder>().Single().Rotation.Y);

            Play(gears, 33, 11000);
            var camera = (Camera)gears.FindName("camera");
            Assert.Equal(-25, camera.Position.X, 6);
            Assert.Equal(-35, camera.Position.Y, 6);
            Play(gears, 11033, 22033);
            // The box is expected to stay at X = -129 up to 22033 ms and to have moved by 33066
            // ms.
            Assert.Equal(-129, box.Position.X);
            Play(gears, 22066, 33066);
            Assert.NotEqual(-129, box.Position.X);
            // Meshes still present equal the turning gears plus noRotateGear, so no turning gear
            // has been removed by 33066 ms.
            Assert.Equal(turning.Count, game.Scene.RenderableNodes.OfType<Mesh>().Count() - 1);

            Play(gears, 33099, 34000);
            // By 34000 ms only noRotateGear is left among the meshes, while all 180 boxes remain.
            Assert.Equal("noRotateGear", game.Scene.RenderableNodes.OfType<Mesh>().Single().Name);
            Assert.Equal(180, game.Scene.RenderableNodes.OfType<Box>().Count());
        }

        [Theory]
        [InlineData(typeof(OilRigEffect), "oilRigGame", "Camera1", "Camera2", 7000)]
        [InlineData(typeof(OilRigArmageddonEffect), "oilRigGame", "Camera1", "Camera2", 3500)]
        [InlineData(typeof(TestSkyBoxEffect), "LayoutRoot", "camera1", "camera2", 9000)]
        public void CutFadesOutThenChangesCameraAndFadesIn(Type type, string gameName, string firstCamera, string nextCamera, double cut)
        {
            var effect = (IEffect)Activator.CreateInstance(type);
            effect.Init(720, 1280);
            effect.Start(0);
            var control = (UserControl)effect;
            var game = (Game)control.FindName(gameName);
            var darken = (DarkenEffect)control.Effect;

            Play(effect, 0, cut);
            Assert.Same(control.FindName(firstCamera), game.Camera);
            Play(effect, cut + 33, cut + 330);
            Assert.Same(control.FindName(firstCamera), game.Camera);
            // About 330 ms after the cut the first camera is still active but the view is almost
            // black; by one second the next camera is active and the fade is back to 1.0.
            Assert.True(darken.CornerAlpha < 0.01);

            Play(effect, cut + 333, cut + 1000);
            Assert.Same(control.FindName(nextCamera), game.Camera);
            // The active camera is expected not to sit among the game's children after the switch.
            Assert.DoesNotContain((UIElement)game.Camera, game.Children);
            Assert.Equal(1.0, darken.CornerAlpha);
        }

        [Fact]
        public void OilRigCraneSwingsAndLightningFlashes()
        {
            var rig = Build<OilRigEffect>();
            var crane = (Mesh)rig.FindName("crane1");
            var darken = (DarkenEffect)rig.Effect;

            Play(rig, 0, 94499);
            // The crane is expected to have swung away from zero and to stay between -81 and 96
            // degrees.
            Assert.InRange(crane.Rotation.Y, -81, 96);
            Assert.NotEqual(0, crane.Rotation.Y);
            rig.Tick(1, 94500);
            // The flash at 94500 ms lasts a single tick: 1.4, then 1.0 at 94533.
            Assert.Equal(1.4, darken.CornerAlpha);
            rig.Tick(1, 94533);
            Assert.Equal(1.0, darken.CornerAlpha);
        }

        [Fact]
        public void SkyBoxLightOrbits()
        {
            var sky = Build<TestSkyBoxEffect>();
            var light = (OmniLight)sky.FindName("RedLight");

            sky.Tick(1, 0);
            var first = light.Position.X;
            Play(sky, 33, 1000);
            Assert.NotEqual(first, light.Position.X);
            Assert.InRange(light.Position.X, -90, 90);
        }

        [Fact]
        public void DropMakesTheTunnelWaterMove()
        {
            var plugin = new Plugin();
            var tunnel = new TestWaterTunnel();
            tunnel.Init(720, 1280);
            // Constructing the Application sets Application.Current, and making the tunnel its
            // root visual lets the tunnel count as shown.
            plugin.Start(new Application { RootVisual = tunnel });
            var moved = 0f;
            ((Heightmap)tunnel.FindName("HeightMap")).HeightInput += (sender, e) => moved = Math.Max(moved, Math.Abs(e.Height));
            tunnel.Start(0);

            // A dispatcher run before the first tick is expected to produce no height input, so
            // the movement seen later comes from the tick at 33 ms.
            plugin.Run(TimeSpan.FromMilliseconds(100));
            Assert.Equal(0, moved);
            tunnel.Tick(1, 33);
            plugin.Run(TimeSpan.FromMilliseconds(100));
            Assert.True(moved > 0);
            Assert.IsType<TunnelShader>(tunnel.Effect);
        }

        [Fact]
        public void FishSwimInFromTheRightAtMostFourAtATimeWhitening()
        {
            var leak = Build<OilLeak>();
            // The list of fish in view is private, so it is read by reflection.
            var inView = (List<Image>)typeof(OilLeak).GetField("greetsInView", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(leak);

            Play(leak, 0, 60 * 33);
            Assert.Empty(inView);
            leak.Tick(1, 61 * 33);
            var fish = Assert.Single(inView);
            // The fish enters at the right edge, offset by three times its SampleI along its
            // heading; with a rotation of 0, cos is 1 and X is 1280 - 3 * SampleI.
            Assert.Equal(1280 - 3 * ((SwimmerEffect)fish.Effect).SampleI * Math.Cos(((CompositeTransform)fish.RenderTransform).Rotation * Math.PI / 180), ((CompositeTransform)fish.RenderTransform).TranslateX, 6);

            var most = 0;
            // This runs 793 further ticks, from tick 62 through tick 854, counting how many fish
            // are in view at once.
            for (var tick = 62; tick < 62 + 13 * 61; tick++)
            {
                leak.Tick(1, tick * 33);
                most = Math.Max(most, inView.Count);
            }
            Assert.Equal(4, most);
            Assert.Equal(1, ((SwimmerEffect)inView[0].Effect).Whiteout);
        }

        [Fact]
        public void EndPictureGrowsWithOvershootToFullSize()
        {
            var end = Build<EndPopup>();
            var canvas = (Canvas)end.GetEffectCanvas();
            var scale = (CompositeTransform)canvas.Children.Single().RenderTransform;
            var most = 0d;

            for (var tick = 1; tick <= 200; tick++)
            {
                end.Tick(1, tick * 33);
                most = Math.Max(most, scale.ScaleX);
            }
            Assert.Equal(1, scale.ScaleX);
            Assert.Equal(1, scale.ScaleY);
            Assert.True(most > 3);
            // With t = 100, b = 0, c = 1 and d = 200, the half-way ease value is expected to be 1
            // + 0.5 / 32 = 1.015625, just above the target.
            Assert.Equal(1 + 0.5 / 32, end.easeOut(100, 0, 1, 200), 9);
            Assert.Equal(Colors.Black, ((SolidColorBrush)canvas.Background).Color);
        }

        [Fact]
        public void TestEffectOneTypesItsLabelACharacterATick()
        {
            var one = Build<TestEffectOne>();
            var text = ((Canvas)one.GetEffectCanvas()).Children.OfType<TextBlock>().Single();

            // Play(one, 0, 330) makes eleven ticks, 0 through 297 and then 330, after which the
            // label shows only its prefix; the twelfth tick adds the first character.
            Play(one, 0, 10 * 33);
            Assert.Equal("tick-tack: ", text.Text);
            one.Tick(1, 11 * 33);
            Assert.Equal("tick-tack: t", text.Text);
        }

        [Fact]
        public void MouseInASideZonePansTheCameraAndBetweenStopsIt()
        {
            var plugin = new Plugin();
            var mario = Build<SuperMarioEffect>();
            var camera = (Camera)mario.FindName("Camera");

            // x = 400 is expected to pan by -0.5 per tick and x = 100 by +0.5, so after two ticks
            // the camera goes -0.5 + 0.5 + 0.5 = 0.5; at x = 250 it stays put.
            plugin.MoveMouse(mario, new Point(400, 10));
            mario.Tick(1, 0);
            Assert.Equal(-0.5, camera.Position.X);
            Assert.Equal(-0.5, camera.Target.X);
            plugin.MoveMouse(mario, new Point(100, 10));
            mario.Tick(1, 33);
            mario.Tick(1, 66);
            Assert.Equal(0.5, camera.Position.X);
            plugin.MoveMouse(mario, new Point(250, 10));
            mario.Tick(1, 99);
            Assert.Equal(0.5, camera.Position.X);
        }
    }
}
