/*
 * Tests pin down two behaviours. A SimpleTransition darkens the start effect's canvas over the
 * first half of its duration, swaps in the end effect's canvas once past the midpoint, and raises
 * its completion event at the end. Each listed shader effect writes one property through to a
 * numbered register.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using OilSpill.Effects;
using OilSpill.Shaders;
using OilSpill.Transitions;
using Xunit;

namespace OilSpill.Tests
{
    public class TransitionTests
    {
        [Fact]
        public void FadeOutSwitchesOnceAtMidpointThenFadesIn()
        {
            var start = new TestEffectOne();
            start.Init(720, 1280);
            var end = new EndPopup();
            end.Init(720, 1280);
            var transition = new SimpleTransition();
            int switched = 0, completed = 0;
            transition.TransitionSwitchedToNext += (sender, e) => switched++;
            transition.TransitionComplete += (sender, e) => completed++;
            transition.InitTransition(1280, 720);
            transition.DoTransition(start, end, 1500, 1000);
            // The canvas and its DarkenEffect are fetched once and read across every later tick
            // and the second run, so they must stay the same objects.
            var canvas = (Canvas)transition.GetTransitionCanvas();
            var darken = (DarkenEffect)canvas.Effect;

            // The duration of 1500 from 1000 gives a 750-unit fade-out, so at 1033 the alpha is 1
            // - 33/750, about 0.956.
            transition.Tick(1, 1033);
            Assert.Equal(1 - 33 / 750d, darken.CornerAlpha, 9);
            Assert.Same(start.GetEffectCanvas(), Assert.Single(canvas.Children));
            // Exactly at the midpoint of 1750 nothing has switched yet.
            transition.Tick(1, 1750);
            Assert.Equal(0, switched);

            // Two ticks past the midpoint must raise the switch event only once, and they must
            // leave the end canvas as the sole child.
            transition.Tick(2, 1783);
            transition.Tick(1, 1816);
            Assert.Equal(1, switched);
            Assert.Same(end.GetEffectCanvas(), Assert.Single(canvas.Children));
            Assert.Equal(1 - 33 / 750d + 2 * 33 / 750d, darken.CornerAlpha, 9);
            Assert.Equal(0, completed);

            // At 2500, start plus duration, the complete event fires.
            transition.Tick(1, 2500);
            Assert.Equal(1, completed);

            // On the same transition with the effects swapped, 3800 is past the new midpoint of
            // 3750, so the switch fires again.
            transition.DoTransition(end, start, 1500, 3000);
            transition.Tick(1, 3800);
            Assert.Equal(2, switched);
        }

        /// <summary>
        /// Each row names a shader type, one of its properties and the register that property must
        /// write.
        /// </summary>
        [Theory]
        [InlineData(typeof(DarkenEffect), "CornerAlpha", 2)]
        [InlineData(typeof(AlphaThresholdEffect), "ComparisonType", 1)]
        [InlineData(typeof(ContrastAdjustEffect), "Brightness", 0)]
        [InlineData(typeof(SwimmerEffect), "Pos", 1)]
        [InlineData(typeof(ThresholdEffect), "SampleI", 0)]
        [InlineData(typeof(TunnelShader), "Brightness", 3)]
        public void ShaderLoadsItsBytecodeAndHandsPropertyToItsRegister(Type type, string property, int register)
        {
            // A fresh instance must hold zero in that register until reflection sets the property
            // to 0.25.
            var shader = (ShaderEffect)Activator.CreateInstance(type);
            Assert.Equal(0d, shader.Registers[register]);

            type.GetProperty(property).SetValue(shader, 0.25);
            Assert.Equal(0.25, shader.Registers[register]);
        }
    }
}
