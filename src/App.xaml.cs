/*
 * Hooks the application's startup, exit and unhandled-exception events and shows MainPage as the
 * root visual on startup. When no debugger is attached, an unhandled exception is marked handled
 * and rethrown as a JavaScript error in the hosting browser page.
 */
using System;
using System.Windows;
using System.Windows.Browser;

namespace OilSpill
{
    public partial class App : Application
    {
        public App()
        {
            this.Startup += this.Application_Startup;
            this.Exit += this.Application_Exit;
            this.UnhandledException += this.Application_UnhandledException;

            InitializeComponent();
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            this.RootVisual = new MainPage();
        }

        private void Application_Exit(object sender, EventArgs e)
        {
        }

        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // Outside the debugger, mark the error as handled and hand it to the hosting page
            if (!System.Diagnostics.Debugger.IsAttached)
            {
                // Marking the error handled keeps the application running, and the report is
                // queued on the dispatcher instead of running inside the handler.
                e.Handled = true;
                Deployment.Current.Dispatcher.BeginInvoke(() => ReportErrorToDOM(e));
            }
        }

        private void ReportErrorToDOM(ApplicationUnhandledExceptionEventArgs e)
        {
            try
            {
                string message = e.ExceptionObject.Message + e.ExceptionObject.StackTrace;
                // Backslashes are doubled first so the escapes added after them are not doubled
                // again; CRLF is replaced before a lone LF or CR, so a CRLF pair becomes one \n
                // escape, not two.
                message = message.Replace("\\", "\\\\")
                                 .Replace('"', '\'')
                                 .Replace("\r\n", "\\n")
                                 .Replace("\n", "\\n")
                                 .Replace("\r", "\\n");

                // The message sits inside a double-quoted JavaScript string that the page
                // evaluates; any failure here is swallowed by the empty catch.
                HtmlPage.Window.Eval("throw new Error(\"Unhandled Error in Silverlight Application " + message + "\");");
            }
            catch (Exception)
            {
            }
        }
    }
}
