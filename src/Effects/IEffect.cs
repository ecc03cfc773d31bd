using System;
using System.Windows;

namespace OilSpill.Effects
{
    /// <summary>
    /// Ett interface som gör att en effekt kan startas, stoppas och få sig en tickmetod som
    /// körs varje gång rendering uppdateras
    /// </summary>
    public interface IEffect
    {
        /// <summary>
        /// this is the init method called before the tick and start 
        /// </summary>
        /// <param name="height">The height of the window</param>
        /// <param name="width">The width of the window</param>
        void Init(int height, int width);


        /// <summary>
        /// Blir anropad varje gång ramen uppdateras
        /// </summary>
        void Tick(double delta, double totalTime);


        /// <summary>
        /// Anropas då effekten ska starta
        /// </summary>
        void Start(double time);


        /// <summary>
        /// Avbryter animationen direkt !UTAN! entrance och exitanimation!!
        /// </summary>
        void Stop();


        /// <summary>
        /// En unik identifierare för effekten
        /// </summary>
        string Id { get; }


        /// <summary>
        /// Ett unikt id för effektens instans
        /// </summary>
        Guid EffectId { get; }


        /// <summary>
        /// Skall sätta sig till true då animationen startats och false då den avslutas
        /// Tickmetoden kan annars börja uppdatera animationen i förtid i brid-klassen
        /// </summary>
        bool Started { get; }


        /// <summary>
        /// Return the canvas where the drawning is supposed to take place
        /// </summary>
        UIElement GetEffectCanvas();
    }
}
