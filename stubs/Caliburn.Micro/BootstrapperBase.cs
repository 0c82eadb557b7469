// Stand-in for the Caliburn.Micro WPF platform package, which no registry here serves: the bootstrapper.
using System;
using System.Collections.Generic;
using System.Windows;

namespace Caliburn.Micro
{
    /// <summary>
    /// Points Caliburn's IoC at the derived bootstrapper's container and runs it with the WPF application.
    /// </summary>
    public abstract class BootstrapperBase
    {
        protected void Initialize()
        {
            IoC.GetInstance = GetInstance;
            IoC.GetAllInstances = GetAllInstances;
            IoC.BuildUp = BuildUp;
            Configure();
            Application.Current.Startup += OnStartup;
            Application.Current.Exit += OnExit;
        }

        protected abstract void Configure();
        protected abstract object GetInstance(Type service, string key);
        protected abstract IEnumerable<object> GetAllInstances(Type service);
        protected abstract void BuildUp(object instance);
        protected abstract void OnStartup(object sender, StartupEventArgs e);
        protected abstract void OnExit(object sender, EventArgs e);

        /// <summary>
        /// Shows the view of what the container gives for TViewModel as the main window.
        /// </summary>
        protected void DisplayRootViewFor<TViewModel>()
        {
            IoC.Get<IWindowManager>().ShowWindow(IoC.GetInstance(typeof(TViewModel), null));
        }
    }
}
