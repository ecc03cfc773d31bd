/*
 * Implements IEffect as an empty holder: Init only builds a blank Canvas of the given size, which
 * GetEffectCanvas returns, while Tick, Start and Stop do nothing, Started stays false and Id is
 * empty.
 */
using System;
using System.Windows.Controls;
using System.Windows;

namespace OilSpill.Effects
{
    public class BalderEffectHolder : IEffect
    {
        private Canvas _holder;

        public string BalderEffect { get; set; }

        #region IEffect Members

        public void Init(int height, int width)
        {

            _holder = new Canvas();
            _holder.Width = width;
            _holder.Height = height;
        }

        public void Tick(double delta, double totalTime)
        {

        }

        public void Start(double time)
        {
        }

        public void Stop()
        {
        }

        public string Id
        {
            get { return ""; }
        }

        public Guid EffectId
        {
            // A new Guid is made on every read, so two reads never match.
            get { return Guid.NewGuid(); }
        }

        public bool Started
        {
            get
            {
                return false;
            }
        }

        public System.Windows.UIElement GetEffectCanvas()
        {
            return this._holder;
        }

        #endregion
    }
}
