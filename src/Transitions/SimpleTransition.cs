/*
 * Cross-fades between two effects by darkening the canvas corners through a DarkenEffect shader.
 * For the first half of the length it darkens while showing the start effect. After that it swaps
 * in the end effect, raises the switched event once, and lightens again.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using OilSpill.Effects;
using OilSpill.Shaders;

namespace OilSpill.Transitions
{
    public class SimpleTransition :Transition
    {
        private double _length;
        private double _startTime;
        private bool _hasBeenNotified;
        private IEffect _endEffect;
        private DarkenEffect _darken;


        public override void DoTransition(IEffect startEffect, IEffect endEffect, double length, double startTime)
        {
            _darken = new DarkenEffect();
            _darken.CornerAlpha = 1;
            _darken.Center = new Point(0.5,0.5);
            _drawingCanvas.Effect = _darken;

            _length = length;
            _startTime = startTime;
            _endEffect = endEffect;
            _hasBeenNotified = false;
            _drawingCanvas.Children.Clear();
            if (startEffect != null)
            {
                _drawingCanvas.Children.Add(startEffect.GetEffectCanvas());
            }
        }

        public override void Tick(double delta, double totalTime)
        {
            // With length 2000 and delta 1: (2000/2)/33 ≈ 30.3, so speed ≈ 0.033 per tick and the
            // fade runs from 1 to 0 in about 30 ticks.
            var speed = 1/((_length/2)/ 33)*delta;
            if(totalTime-_startTime <= (_length/2) )
            {
                _darken.CornerAlpha -= speed ;
            } 
            else if(totalTime - _startTime >= (_length/2) )
            {
                _darken.CornerAlpha += speed;
            }


            // Past halfway, every tick clears the canvas and adds the end effect's canvas again,
            // except for a BalderEffectHolder. The _hasBeenNotified flag limits the switched event
            // to one call.
            if (totalTime - _startTime > (_length / 2))
            {
                _drawingCanvas.Background = new SolidColorBrush(Colors.Black);
                _drawingCanvas.Children.Clear();
                if (!_hasBeenNotified)
                {
                    InvokeTransitionSwitchedToNext(new System.EventArgs());
                    _hasBeenNotified = true;
                }
               if (!(_endEffect is BalderEffectHolder)) 
                   _drawingCanvas.Children.Add(_endEffect.GetEffectCanvas());
            }
            // This fires on every tick once the elapsed time reaches the length.
            if (totalTime - _startTime >= _length)
            {
                InvokeTransitionComplete(new System.EventArgs());
            }
        }
    }
}
