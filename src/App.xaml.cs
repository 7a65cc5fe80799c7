/*
 * Sets up the Silverlight application's lifecycle. The constructor subscribes to the startup, exit
 * and unhandled-exception events before loading its XAML. Startup registers a
 * PelrevoScriptableManagedType instance with the host page under "LUNA_SL_APP", so page script can
 * reach it, and then shows MainPage. When no debugger is attached, unhandled exceptions are turned
 * into a JavaScript Error in the browser.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Threading;

using System.Windows.Browser;


namespace zalsafen
{
    public partial class App : Application
    {
        public App()
        {
            this.Startup += this.Application_Startup;
            this.Exit += this.Application_Exit;
            this.UnhandledException += this.Application_UnhandledException;

            this.InitializeComponent();
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            PelrevoScriptableManagedType sVal = new PelrevoScriptableManagedType();
            HtmlPage.RegisterScriptableObject("LUNA_SL_APP", sVal);

            this.RootVisual = new MainPage();
        }

        private void Application_Exit(object sender, EventArgs e)
        {

        }

        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            if (!Debugger.IsAttached)
            {
                // Marking the exception handled keeps the plugin running, and the report is queued
                // on the dispatcher instead of running inside the handler.
                e.Handled = true;

                Deployment.Current.Dispatcher.BeginInvoke(delegate
                {
                    ReportErrorToDOM(e);
                });
            }
        }
        private void ReportErrorToDOM(ApplicationUnhandledExceptionEventArgs e)
        {
            // Any failure while reporting is swallowed, so the error handler never raises an error
            // of its own.
            try
            {
                String errorMsg = e.ExceptionObject.Message + e.ExceptionObject.StackTrace;
                // Double quotes become apostrophes and CRLF becomes a literal backslash-n, so the
                // text fits inside the double-quoted JavaScript string that Eval receives.
                errorMsg = errorMsg.Replace('"', '\'').Replace("\r\n", @"\n");

                HtmlPage.Window.Eval("throw new Error(\"Unhandled Error in Silverlight Application " + errorMsg + "\");");
            }
            catch (System.Exception)
            {
            }
        }

    }
}
