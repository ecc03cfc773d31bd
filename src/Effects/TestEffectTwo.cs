/*
 * Presents itself as an effect while doing no drawing or animation of its own: only Start changes
 * state, by setting the started flag, and GetEffectCanvas returns the control itself.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace OilSpill.Effects
{
    public partial class TestEffectTwo : UserControl, IEffect
    {
        private bool _started;

        public TestEffectTwo()
        {
            InitializeComponent();
            
           
        }



        public void Init(int height, int width)
        {
        
        }

        public void Tick(double delta, double totalTime)
        {
    
        }

        public void Start(double time)
        {
            _started = true;
        }

        public void Stop()
        {
            
        }

        public string Id { get { return "TestTwo"; } }

        /// <summary>
        /// A new Guid is made on each read, so two reads never match.
        /// </summary>
        public Guid EffectId { get { return Guid.NewGuid(); } }

        public bool Started { get { return _started; }}

        public UIElement GetEffectCanvas()
        {
            return this;
        }
    }
}
