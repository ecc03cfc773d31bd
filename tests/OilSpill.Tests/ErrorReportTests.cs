/*
 * Checks that an exception escaping a queued dispatcher action is reported to the hosting page as
 * one line of script, and that an action queued after it still runs. The console is swapped for a
 * StringWriter during the run, because the page script is read from what is written there, and it
 * is restored in finally even if the run throws.
 */
using System;
using System.IO;
using System.Windows;
using Host;
using Xunit;

namespace OilSpill.Tests
{
    public class ErrorReportTests
    {
        [Fact]
        public void EscapedErrorReachesThePageAndTheRunGoesOn()
        {
            var plugin = new Plugin();
            plugin.Start(new App());
            var page = new StringWriter();
            var console = Console.Out;
            var ranAfter = false;
            Console.SetOut(page);
            try
            {
                Deployment.Current.Dispatcher.BeginInvoke(() => { throw new InvalidOperationException("C:\\oil \"spill\"\nleak"); });
                Deployment.Current.Dispatcher.BeginInvoke(() => ranAfter = true);
                plugin.Run(TimeSpan.FromMilliseconds(50));
            }
            finally
            {
                Console.SetOut(console);
            }

            var script = page.ToString();
            // As plain text the expected prefix reads C:\\oil 'spill'\nleak, with a literal
            // backslash and n: the message's backslash is doubled, its double quotes become single
            // quotes and its line break is escaped, which keeps the script on one line.
            Assert.StartsWith("page: throw new Error(\"Unhandled Error in Silverlight Application C:\\\\oil 'spill'\\nleak", script);
            Assert.EndsWith("\");" + Environment.NewLine, script);
            Assert.DoesNotContain("\n", script.TrimEnd());
            Assert.True(ranAfter);
        }
    }
}
