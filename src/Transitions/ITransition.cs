using System.Windows;
using OilSpill.Effects;

namespace OilSpill.Transitions
{
    /// <summary>
    /// Detta interface används då man vill ha en transition
    /// För att kunna gå mellan effekter
    /// Den ska kunna hantera tickevents och ge dem vidare till rätt effekt
    /// </summary>
    public interface ITransition
    {
        event TransitionComplete TransitionComplete;
        event TransitionSwitchedToNext TransitionSwitchedToNext;

        /// <summary>
        /// Moves from startEffect to endEffect over length, counted from startTime; raises
        /// TransitionSwitchedToNext when the next effect takes over and TransitionComplete at the
        /// end.
        /// </summary>
        void DoTransition(IEffect startEffect, IEffect endEffect, double length, double startTime);
        /// <summary>
        /// Den ska tala om för transitionen att den ska göra init med detta antal pixlar
        /// </summary>
        void InitTransition(int width, int height);

        /// <summary>
        /// Denna metoden simulerar tiden (Skickat via flash eller timeEvent eller liknande)
        /// </summary>
        void Tick(double delta, double totalTime);


        /// <summary>
        /// Returnerar ett uielement vilket är hela transitionen
        /// </summary>
        UIElement GetTransitionCanvas();

    }
}
