/*
 * Event signatures taking a sender and EventArgs, raised when initialisation, an effect or a
 * transition finishes, or when a transition switches to the next effect.
 */
using System;

namespace OilSpill
{
    public delegate void InitComplete(object sender, EventArgs e);
    public delegate void EffectComplete(object sender, EventArgs e);
    public delegate void TransitionComplete(object sender, EventArgs e);
    public delegate void DemoInitComplete(object sender, EventArgs e);
    public delegate void TransitionSwitchedToNext(object sender, EventArgs e);
}
