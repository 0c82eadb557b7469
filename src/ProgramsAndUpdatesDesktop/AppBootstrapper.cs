/*
 * Boots the Caliburn.Micro application: the constructor's Initialize call leads the framework to
 * run Configure, which fills a SimpleContainer, and later view model and service lookups go
 * through the GetInstance, GetAllInstances and BuildUp overrides into that container. On startup
 * it logs OS details, makes sure the history folder exists, hands the application name and product
 * version to Obs.Start on a background task, and shows the view for IShell.
 */
using Caliburn.Micro;
using log4net;
using log4net.Appender;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using ProgramsAndUpdatesDesktop.Functions;
using ProgramsAndUpdatesDesktop.Interfaces;
using ProgramsAndUpdatesDesktop.Interfaces.ViewModels;
using ProgramsAndUpdatesDesktop.Services;
using ProgramsAndUpdatesDesktop.Services.DataService;
using ProgramsAndUpdatesDesktop.ViewModels;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;

namespace ProgramsAndUpdatesDesktop
{
	public class AppBootstrapper : BootstrapperBase
	{
		private SimpleContainer container;
		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// Runs as a field initializer, before the constructor body, and expands %VARIABLE% tokens
		/// in the setting; a missing HistoryFolderPath setting makes ExpandEnvironmentVariables
		/// throw during construction.
		/// </summary>
		private string historyFolderPath = Environment.ExpandEnvironmentVariables(ConfigurationManager.AppSettings["HistoryFolderPath"]);

		public AppBootstrapper()
		{
			Initialize();
		}
		#region AppMethods
		protected override void Configure()
		{
			container = new SimpleContainer();

			// Singletons share one instance per application, while PerRequest registrations below
			// build a new object on every resolve.
			container.Singleton<IWindowManager, WindowManager>();
			container.Singleton<IEventAggregator, EventAggregator>();

			container.PerRequest<IShell, MainViewModel>();
			container.PerRequest<IDeleteHistoryViewModel, DeleteHistoryViewModel>();
			container.PerRequest<ISoftwareComparationViewModel, SoftwareComparationViewModel>();
			// Registered as a singleton, so every view model that takes IJsonDbFileDS gets the
			// same data service object.
			container.Singleton<IJsonDbFileDS, JsonDbFileDS>();
			container.PerRequest<IGetApplicationsData, GetApplicationsData>();
			container.PerRequest<IGetWindowsUpdatesData, GetWindowsUpdatesData>();
			container.PerRequest<ICompareApplicationHistory, CompareApplicationHistory>();
			container.PerRequest<ICompareWindowsUpdateHistory, CompareWindowsUpdateHistory>();
		}

		protected override object GetInstance(Type service, string key)
		{
			object instance = container.GetInstance(service, key);

			// A failed lookup throws instead of returning null, so a missing registration surfaces
			// at resolve time.
			if (instance != null)
			{
				return instance;
			}
			throw new InvalidOperationException("Could not locate any instances.");
		}

		protected override IEnumerable<object> GetAllInstances(Type service)
		{
			return container.GetAllInstances(service);
		}

		protected override void BuildUp(object instance)
		{
			container.BuildUp(instance);
		}

		#endregion
		protected override void OnStartup(object sender, StartupEventArgs e)
		{

			log.Info("--------------- APPLICATION STARTED ---------------");
			log.Info($"OS Version: {Environment.OSVersion.VersionString} {Environment.OSVersion.ServicePack} Is64bit: {Environment.Is64BitOperatingSystem}");

			// CreateDirectory also creates any missing parent folders of the expanded path.
			if (!Directory.Exists(historyFolderPath))
			{
				Directory.CreateDirectory(historyFolderPath);
			}

			// Obs.Start runs on the thread pool, so showing the main window does not wait for it.
			Task.Factory.StartNew(() =>
			{
				Obs.Start("ProgramsAndUpdatesDesktop", FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion);
			});

			DisplayRootViewFor<IShell>();
		}

		protected override void OnExit(object sender, EventArgs e)
		{
			log.Info("--------------- APPLICATION ENDED ---------------");
		}
	}
}
