/*
 * Base for transitions. It owns the canvas they draw on and the two events they raise.
 * InitTransition must run before DoTransition or Tick, because subclasses use _drawingCanvas.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using OilSpill.Effects;

namespace OilSpill.Transitions
{
    public abstract class Transition : ITransition
    {
        public abstract void DoTransition(IEffect startEffect, IEffect endEffect, double length, double startTime);
        public abstract void Tick(double delta, double totalTime);
        #region Events
        public event TransitionComplete TransitionComplete;
        protected void InvokeTransitionComplete(EventArgs e)
        {
            // The handler is copied to a local first, so a listener unsubscribing between the null
            // check and the call cannot cause a null call.
            var handler = TransitionComplete;
            if (handler != null) handler(this, e);
        }
        public event TransitionSwitchedToNext TransitionSwitchedToNext;
        protected void InvokeTransitionSwitchedToNext(EventArgs e)
        {
            var handler = TransitionSwitchedToNext;
            if (handler != null) handler(this, e);
        }
        #endregion

        protected int _height, _width;

        protected Canvas _drawingCanvas;

        /// <summary>
        /// Takes width before height, the reverse of the effects' Init(height, width).
        /// </summary>
        public virtual void InitTransition(int width, int height)
        {
            _drawingCanvas = new Canvas();
            _drawingCanvas.Height = height;
            _drawingCanvas.Width = width;
            _height = height;
            _width = width;
        }

        public virtual UIElement GetTransitionCanvas()
        {
            return _drawingCanvas;
        }

   
    }
}
