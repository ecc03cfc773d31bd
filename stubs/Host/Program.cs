// Stand-in for the browser that loads the OilSpill plug-in: starts it, clicks a start button and
// prints the screen each time it changes, with the seconds since the click.
using System;
using System.Globalization;
using System.Windows.Media;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1 || (args[0] != "windowed" && args[0] != "fullscreen"))
            {
                Console.Error.WriteLine("usage: Host windowed|fullscreen [seconds] [WIDTHxHEIGHT]");
                return 2;
            }
            var seconds = args.Length > 1 ? double.Parse(args[1], CultureInfo.InvariantCulture) : 30;
            var size = (args.Length > 2 ? args[2] : "1280x720").Split('x');
            var plugin = new Plugin(int.Parse(size[0]), int.Parse(size[1]));
            plugin.Start(new OilSpill.App());

            var shown = plugin.Screen();
            Console.WriteLine("--- loaded ---");
            Console.Write(shown);

            var clicked = DateTime.Now;
            plugin.Click(args[0]);
            CompositionTarget.Rendering += (sender, e) =>
            {
                var screen = plugin.Screen();
                if (screen == shown)
                    return;
                shown = screen;
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "--- {0:0.00} s ---", (DateTime.Now - clicked).TotalSeconds));
                Console.Write(screen);
            };
            plugin.Run(TimeSpan.FromSeconds(seconds));
            return 0;
        }
    }
}
