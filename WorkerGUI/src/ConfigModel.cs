/*
 * Presents a worker configuration to a property grid. Urls reads and writes the wrapped
 * configuration directly through the string collection editor, and Save writes the configuration
 * to WorkerConfigurationManager.ConfigPath. The service variant adds two read-only fields that the
 * caller fills in.
 */
namespace WorkerGUI
{
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing.Design;
	using Quavezo.Share.Configuration;

	/// <summary>
	/// The property grid model of one worker configuration.
	/// </summary>
	public class ConfigModel
	{
		public ConfigModel(WorkerConfiguration config)
		{
			Load(config);
		}

		[Browsable(false)]
		public WorkerConfiguration Config { get; private set; }

		[Category("Http")]
		[Description("The URL prefixes the worker listens on, such as http://+:8500/.")]
		[Editor("System.Windows.Forms.Design.StringCollectionEditor, System.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor))]
		public List<string> Urls
		{
			// Grid edits change the wrapped WorkerConfiguration itself, so Save writes them
			// without any copying step.
			get { return Config.Urls; }
			set { Config.Urls = value; }
		}

		public void Load(WorkerConfiguration config)
		{
			Config = config;
		}

		public void Save()
		{
			// A null path means ConfigPath, which must have been set before Save is called.
			WorkerConfigurationManager.SaveConfiguration(Config, null);
		}
	}

	/// <summary>
	/// Adds what the service registration tells of the worker.
	/// </summary>
	public class ServiceConfigModel : ConfigModel
	{
		public ServiceConfigModel(WorkerConfiguration config)
			: base(config)
		{
		}

		[Category("Service")]
		[ReadOnly(true)]
		public string ServiceImagePath { get; set; }

		[Category("Service")]
		[ReadOnly(true)]
		public string ServiceUserName { get; set; }
	}
}
