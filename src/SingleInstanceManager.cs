using System;
using System.Collections.Generic;
using Microsoft.VisualBasic.ApplicationServices;

namespace edLib
{
    /// <summary>
    /// Keeps the program to one instance: a second launch hands its command line to the running
    /// instance, which opens the files named there, and then ends.
    /// </summary>
    public class SingleInstanceManager : WindowsFormsApplicationBase
    {
        private MultipleInstanceSDIApplication mApp;

        public SingleInstanceManager()
        {
            IsSingleInstance = true;
        }

        protected override bool OnStartup(StartupEventArgs e)
        {
            mApp = new MultipleInstanceSDIApplication(e.CommandLine);
            mApp.Run();
            // The program ends with the WPF application; the base class runs no form of its own.
            return false;
        }

        protected override void OnStartupNextInstance(StartupNextInstanceEventArgs e)
        {
            mApp.Dispatcher.Invoke(new Action(() => mApp.OpenFiles(e.CommandLine)));
        }
    }
}
