namespace OilSpill.Effects {
    using System;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Base for canvas-drawn effects: Init creates the drawing canvas and id, Start only flips the
    /// started flag, and subclasses supply Tick, Stop, Id and the leveled Start.
    /// </summary>
    public abstract class Effect : IEffect {

        protected int _height;
        protected int _width;
        public abstract void Tick(double delta, double totalTime);
        public event InitComplete InitComplete;

        public event EffectComplete EffectComplete;

        //Private members
        private Canvas _drawPanel;
        private Guid _effectId;
        private bool _started;

        /// <summary>
        /// Invokes the EffectComplete event handler
        /// </summary>
        /// <param name="e">EventArgs</param>
        protected void InvokeEffectComplete(EventArgs e) {
            // Handlers may be absent; raising a null event would throw.
            if (EffectComplete != null)
                EffectComplete(this, e);
        }

        protected void InvokeInitComplete(EventArgs e) {
            if (InitComplete != null) {
                InitComplete(this, e);
            }
        }

        /// <summary>
        /// Implements the IEffect interface Init method
        /// </summary>
        public virtual void Init(int height, int width)
        {
            // The id is assigned here, so EffectId is Guid.Empty until Init has run.
            _effectId = Guid.NewGuid();
            _drawPanel = new Canvas();
            _drawPanel.Height = height;
            _drawPanel.Width = width;
            // Kept for subclasses, which size their drawing from these rather than from the
            // canvas.
            _height = height;
            _width = width;
        }
        /// <summary>
        /// Implements the IEffect interface Start method
        /// </summary>
        public virtual void Start(double time)
        {
            _started = true;
        }
        /// <summary>
        /// Implements the IEffect interface Effect id
        /// </summary>
        public Guid EffectId
        {
            get { return _effectId; }
        }
        /// <summary>
        /// Is the effect already started
        /// </summary>
        public virtual bool Started
        {
            get { return _started; }
        }
        
        /// <summary>
        /// A virtual method what can be handled in overrided class.
        /// </summary>
        public virtual UIElement GetEffectCanvas()
        {
            return _drawPanel;
        }
        /// <summary>
        /// The canvas what can be overrided in inherited effect
        /// </summary>
        protected Canvas DrawingCanvas
        {
            get { return _drawPanel; }
        }
        /// <summary>
        /// Separate from the IEffect Start(double); subclasses must implement both overloads.
        /// </summary>
        public abstract void Start(double time, int level);
        public abstract void Stop();
        public abstract string Id { get; }

        protected Effect()
        {
        }
    }
}
