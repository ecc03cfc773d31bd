/*
 * Holds one bubble image, its CompositeTransform and a phase value.
 */
using System.Windows.Controls;
using System.Windows.Media;

namespace OilSpill.Effects
{
    public class OilBubble
    {
        public Image image;
        public CompositeTransform originalPosition;
        public double phase;
    }
}
