/*
 * Runs one timed demo on a canvas. InitDemo builds a numbered table of effects, an inner effect
 * canvas and the background music, then raises DemoInitComplete. StartDemo starts the music and a
 * 33 ms DispatcherTimer and shows effect 7. Each tick adds the measured elapsed milliseconds to
 * _currentLength, ticks the running effects and transition, then asks GetEffect whether the
 * schedule calls for a switch. A switch runs a SimpleTransition whose two events stop the old
 * effect, start the new one and finally swap the new effect's canvas into place.
 */
using System.Windows.Threading;
using System;
using System.Windows.Controls;
using OilSpill.Effects;
using System.Collections.Generic;
using OilSpill.Transitions;

namespace OilSpill.DemoEngine
{
    /// <summary>
    /// Signature of DemoInitComplete, which is raised once at the end of InitDemo.
    /// </summary>
    public delegate void DemoInitComplete(object sender, EventArgs e);

    public class Engine
    {
        //An Engine instance handles one demo.
        
        private int _height;
        private int _width;

        private Canvas _effectCanvas;
        private Canvas _demoHolder;

        /// <summary>
        /// Raised synchronously inside InitDemo, so a subscriber has to attach before calling it.
        /// </summary>
        public event DemoInitComplete DemoInitComplete;

        protected void InvokeDemoInitComplete(EventArgs e)
        {
            // Copying to a local means a handler removed between the null check and the call
            // cannot cause a NullReferenceException.
            var handler = DemoInitComplete;
            if (handler != null)handler(this, e);
        }

        /// <summary>
        /// _currentEffect is the effect on screen; _nextEffect is the one being brought in during a
        /// transition and is null otherwise; _currentTransition is non-null only while a transition
        /// runs.
        /// </summary>
        private IEffect _currentEffect;
        private IEffect _nextEffect;
        private ITransition _currentTransition;

        private DispatcherTimer _timer;

        /// <summary>
        /// Demo clock in milliseconds, summed from measured tick gaps; it drives both the effects
        /// and the switch schedule.
        /// </summary>
        private double _currentLength;

        private MediaElement _backgroundMusic;
        private double _runningTime;
        private DateTime _lastTime;
        private DateTime _startTime;

        /// <summary>
        /// Effects keyed 1 to 9 by BuildEffects; GetEffect and StartDemo pick them by key.
        /// </summary>
        private IDictionary<int, IEffect> _effects;

        /// <summary>
        /// Schedule step: set to 1 by StartDemo and raised by one in TransitionToNextEffect each
        /// time a switch begins.
        /// </summary>
        private int _effectInPlay;

        public void InitDemo(int height, int width, Canvas demoholder)
        {
            this._effects = new Dictionary<int, IEffect>();

            this._timer = new DispatcherTimer();
            // 33 ms gives about 30 ticks per second, matching the 30 fps cap set in MainPage.
            this._timer.Interval = new TimeSpan(0, 0, 0, 0, 33);
            this._timer.Tick += this._timer_Tick;

            this._height = height;
            this._width = width;

            this._effectCanvas = new Canvas();
            this._effectCanvas.Name = "EffectCanvas";
            this._effectCanvas.Height = this._height;
            this._effectCanvas.Width = this._width;

            this._demoHolder = demoholder;
            // The effect canvas is the single slot the engine swaps effect and transition canvases
            // into.
            this._demoHolder.Children.Add(this._effectCanvas);

            // BuildEffects fills _effects and passes _height and _width, so it must run after both
            // are set above.
            this.BuildEffects();

            this._backgroundMusic = new MediaElement();
            this._backgroundMusic.AutoPlay = false;
            this._backgroundMusic.Source = new Uri("/OilSpill;Component/Assets/silence_after_storm_ver1.mp3", UriKind.Relative);
            demoholder.Children.Add(this._backgroundMusic);


            // Raised last, after effects and music exist, so handlers can treat the demo as ready
            // to start.
            InvokeDemoInitComplete(new EventArgs());
        }

        private void _timer_Tick(object sender, EventArgs e)
        {
            //apply timing, and send information to objects playing as they go so they can sync til the engines time.
            this._runningTime = (DateTime.Now - this._startTime).TotalMilliseconds;

            var timeDiff = DateTime.Now-this._lastTime;
            // timeFraction is the gap since the last tick measured in 33 ms intervals, so a 66 ms
            // gap gives 2.0.
            var timeFraction = timeDiff.TotalMilliseconds / this._timer.Interval.TotalMilliseconds;

            this._lastTime = DateTime.Now;

            // A gap of 1000 intervals (about 33 s) adds nothing to the clock. On the first tick
            // _lastTime still holds its default value, so this branch is taken and that tick only
            // records the time.
            if (timeFraction >= 1000)
                return;

            // Interval times timeFraction equals the measured gap, so a 50 ms gap adds 50 ms.
            this._currentLength += this._timer.Interval.TotalMilliseconds * timeFraction;

            if (this._currentEffect != null && this._currentEffect.Started)
            {
                this._currentEffect.Tick(timeFraction, this._currentLength);
            }

            // During a transition both effects tick, each only after its Start has been called.
            if ( this._nextEffect!= null && this._nextEffect.Started )
            {
                this._nextEffect.Tick(timeFraction, this._currentLength);
            }

            if (this._currentTransition != null)
            {
                this._currentTransition.Tick(timeFraction, this._currentLength);
            }

            // A non-null result comes at most once per schedule step, because
            // TransitionToNextEffect raises _effectInPlay within this same tick.
            var nextEffect = GetEffect(this._currentLength);

            if (nextEffect != null)
            {
                this._nextEffect = nextEffect;

                // Each switch gets a new SimpleTransition lasting 1500 ms, wired to the two
                // handlers below before it starts.
                var trans = new SimpleTransition();
                trans.TransitionSwitchedToNext += this.trans_TransitionSwitchedToNext;
                trans.TransitionComplete += this.trans_TransitionComplete;
                this.TransitionToNextEffect(nextEffect, trans, 1500);
            }
        }

      

        private void trans_TransitionComplete(object sender, EventArgs e)
        {
            // At the end of the transition the incoming effect becomes current, the transition
            // canvas is emptied, and the current effect's canvas replaces it in the effect slot.
            this._currentEffect = this._nextEffect;
            this._nextEffect = null;

            var homeCanvas = this._currentTransition.GetTransitionCanvas() as Canvas;
            homeCanvas.Children.Clear();

            this._effectCanvas.Children.Clear();
            this._effectCanvas.Children.Add(this._currentEffect.GetEffectCanvas());

            this._currentTransition = null;
        }

        private void trans_TransitionSwitchedToNext(object sender, EventArgs e)
        {
            // At the switch point inside the transition the outgoing effect is stopped and the
            // incoming one started at the present demo time.
            this._currentEffect.Stop();
            this._nextEffect.Start(this._currentLength);
        }
        
        /// <summary>
        /// Switch schedule against _currentLength: at 30000 ms step 1 goes to effect 2, at 80000
        /// step 2 to 4, at 120000 step 3 to 8, at 167500 step 4 to 5, at 205000 step 5 to 9. Once
        /// step 6 is reached it returns null for good.
        /// </summary>
        private IEffect GetEffect(double runningTime)
        {
         
            if (this._currentLength >= 30000 && this._effectInPlay == 1)
            {
                return this._effects[2];
            }

            if (this._currentLength >= 80000 && this._effectInPlay == 2)
            {
                return this._effects[4];
            }

            if (this._currentLength >= 120000 && this._effectInPlay == 3)
            {
                return this._effects[8];
            }

            if (this._currentLength >= 167500 && this._effectInPlay == 4)
            {
                return this._effects[5];
            }

            if(this._currentLength >=205000 && this._effectInPlay == 5)
                return this._effects[9];

            return null;
        }

        /// <summary>
        /// Builds the table once; keys 2, 4, 5, 6 and 7 hold BalderEffectHolder name tags that
        /// FindBalderEffect turns into concrete effects when they are shown.
        /// </summary>
        private void BuildEffects()
        {
            IEffect effect = new TestEffectOne();
            effect.Init(this._height, this._width);
            this._effects.Add(1,effect);

            effect = new BalderEffectHolder {BalderEffect = "GearEffect"};
            effect.Init(this._height, this._width);
            this._effects.Add(2, effect);

            var testeffecttwo = new TestEffectTwo();
            testeffecttwo.Init(this._height, this._width);
            this._effects.Add(3, testeffecttwo);

            effect = new BalderEffectHolder { BalderEffect = "OilRig" };
            effect.Init(this._height, this._width);
            this._effects.Add(4, effect);

            effect = new BalderEffectHolder { BalderEffect = "SkyBox" };
            effect.Init(this._height, this._width);
            this._effects.Add(5, effect);

            effect = new BalderEffectHolder { BalderEffect = "WaterTunnel" };
            effect.Init(this._height, this._width);
            this._effects.Add(6, effect);

            effect = new BalderEffectHolder { BalderEffect = "OilSign" };
            effect.Init(this._height, this._width);
            this._effects.Add(7, effect);

            effect = new OilLeak();
            effect.Init(this._height, this._width);
            this._effects.Add(8, effect);

            effect = new EndPopup();
            effect.Init(this._height,this._width);
            this._effects.Add(9, effect);

        }

        /// <summary>
        /// Maps a holder's BalderEffect name to a new, initialized effect; a non-holder or an
        /// unmatched name yields null. Each call builds a fresh instance.
        /// </summary>
        private IEffect FindBalderEffect(IEffect effectHolder)
        {
            IEffect e = null;
            if (effectHolder is BalderEffectHolder)
            {
                var holder = effectHolder as BalderEffectHolder;

                if (holder.BalderEffect == "SkyBox")
                {
                    e = new TestSkyBoxEffect();
                    e.Init(this._height,this._width);
                }
                if (holder.BalderEffect == "GearEffect")
                {
                    e = new GearEffect();
                    e.Init(this._height,this._width);
                }
                if (holder.BalderEffect == "OilRig")
                {
                    e = new OilRigEffect();
                    e.Init(this._height,this._width);
                }

                if (holder.BalderEffect == "WaterTunnel")
                {
                    e = new TestWaterTunnel();
                    e.Init(this._height, this._width);
                }

                if (holder.BalderEffect == "OilSign")
                {
                    e = new StartEffect();
                    e.Init(this._height, this._width);
                }
                if (holder.BalderEffect == "OilRigArmageddon")
                {
                    e = new OilRigArmageddonEffect();
                    e.Init(this._height, this._width);
                }
            }
            return e;

        }

        private void ShowEffect(IEffect e)
        {
            this._currentEffect = e;

            // A holder is swapped for its concrete effect before starting, so the tag itself is
            // never started or displayed here.
            if (this._currentEffect is BalderEffectHolder)
            {
                this._currentEffect = FindBalderEffect(this._currentEffect);
            }

            this._currentEffect.Start(this._currentLength);
            this._effectCanvas.Children.Clear();
            this._effectCanvas.Children.Add(this._currentEffect.GetEffectCanvas());
        }
        
        private void TransitionToNextEffect(IEffect nextEffect, ITransition transition, int length)
        {
            // Raised first so GetEffect stops matching the step that triggered this switch.
            this._effectInPlay++;

            transition.InitTransition(this._width, this._height);
            // The transition canvas takes over the effect slot until TransitionComplete puts an
            // effect canvas back.
            this._effectCanvas.Children.Clear();
            this._effectCanvas.Children.Add(transition.GetTransitionCanvas());

            // For a holder the outgoing effect is stopped at once and the concrete effect is built
            // and stored in _nextEffect, so the transition and both handlers work with the real
            // effect rather than the tag.
            if (nextEffect is BalderEffectHolder)
            {
                this._currentEffect.Stop();
                this._nextEffect = FindBalderEffect(nextEffect);
                nextEffect = this._nextEffect;
            }

            transition.DoTransition(this._currentEffect, nextEffect, length,this._currentLength);
            this._currentTransition = transition;
        }

        public void StartDemo()
        {
            // _startTime only feeds _runningTime; the schedule runs off _currentLength, which
            // starts at 0.
            this._startTime = DateTime.Now;
            this._backgroundMusic.Play();
            this._timer.Start();
            // Step 1 pairs with the first entry in GetEffect, and effect 7 opens the demo. The
            // timer's first tick cannot run before this method returns, since DispatcherTimer
            // ticks on the same UI thread.
            this._effectInPlay = 1;
            this.ShowEffect(_effects[7]);
        }

    }
}
