/*
 * Plays the whole demo in real time for 208 s after a windowed start and records, on each rendered
 * frame, which scene the engine's canvas holds and whether the transition wraps it. It then checks
 * that the scenes come in order, each handover passing through the transition, and that no scene
 * appears earlier than its scheduled time. The test takes more than three minutes of wall-clock
 * time, because the stub dispatcher sleeps until its next timer or frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Host;
using OilSpill.Shaders;
using Xunit;

namespace OilSpill.Tests
{
    public class TimelineTests
    {
        /// <summary>
        /// The scene in the engine's canvas, and whether the transition's canvas holds it. The
        /// canvas-drawn scenes are told apart by their background: the end picture's is black.
        /// </summary>
        private static string Shown(Canvas effectCanvas)
        {
            var shown = effectCanvas.Children.Single();
            // The exact type check keeps the canvas-drawn scenes, which also show up as Canvas,
            // from being taken for the transition wrapper.
            var transition = shown.GetType() == typeof(Canvas) && shown.Effect is DarkenEffect;
            var scene = transition ? ((Canvas)shown).Children.Single() : shown;
            var name = scene is Canvas ? (((Canvas)scene).Background != null ? "EndPopup" : "OilLeak") : scene.GetType().Name;
            return transition ? name + " in transition" : name;
        }

        [Fact]
        public void DemoShowsEachSceneInTurnThroughTheTransition()
        {
            var plugin = new Plugin();
            plugin.Start(new App());
            var effectCanvas = (Canvas)((Canvas)((MainPage)plugin.Application.RootVisual).FindName("mainCanvas")).Children
                .Single(c => c is Canvas && ((Canvas)c).Name == "EffectCanvas");
            var seen = new List<string>();
            var firstShown = new Dictionary<string, double>();
            var clicked = DateTime.Now;
            CompositionTarget.Rendering += (sender, e) =>
            {
                var shown = Shown(effectCanvas);
                // Only changes are recorded, so each scene or transition state appears once in a
                // row however many frames it lasts.
                if (seen.Count == 0 || seen[seen.Count - 1] != shown)
                    seen.Add(shown);
                // The key drops " in transition", so a scene's first showing inside the transition
                // already counts as its arrival.
                if (!firstShown.ContainsKey(shown.Split(' ')[0]))
                    firstShown[shown.Split(' ')[0]] = (DateTime.Now - clicked).TotalSeconds;
            };

            plugin.Click("windowed");
            plugin.Run(TimeSpan.FromSeconds(208));

            var scenes = new[] { "StartEffect", "GearEffect", "OilRigEffect", "OilLeak", "TestSkyBoxEffect", "EndPopup" };
            var expected = new List<string> { scenes[0] };
            for (var i = 1; i < scenes.Length; i++)
                expected.AddRange(new[] { scenes[i - 1] + " in transition", scenes[i] + " in transition", scenes[i] });
            Assert.Equal(expected, seen);

            // These are the earliest arrival times, in seconds after the click, for GearEffect
            // through EndPopup in order.
            var times = new[] { 30, 80, 120, 167.5, 205 };
            for (var i = 0; i < times.Length; i++)
                Assert.True(firstShown[scenes[i + 1]] >= times[i], scenes[i + 1] + " came at " + firstShown[scenes[i + 1]] + " s");
        }
    }
}
