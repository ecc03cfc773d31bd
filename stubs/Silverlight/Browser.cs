// Stand-in for Silverlight's System.Windows.Browser: the hosting page prints the script it is given.
using System;

namespace System.Windows.Browser
{
    public static class HtmlPage
    {
        private static readonly HtmlWindow _window = new HtmlWindow();

        public static HtmlWindow Window
        {
            get { return _window; }
        }
    }

    public class HtmlWindow
    {
        internal HtmlWindow()
        {
        }

        public object Eval(string code)
        {
            Console.WriteLine("page: " + code);
            return null;
        }
    }
}
