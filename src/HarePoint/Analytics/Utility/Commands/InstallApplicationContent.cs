using System;
using System.Management;
using System.Reflection;
using Microsoft.SharePoint.Administration;

namespace HarePoint.Analytics.Utility.Commands
{
	/// <summary>
	/// By default it runs or creates the farm timer job; with -wmi it starts a process on each
	/// content server instead.
	/// </summary>
	[Command("copy-appbincontent", "Install all Harepoint Analytics resources across all sites.")]
	class InstallApplicationContent : CommandBase
	{
		const string mlCopyAppBinContentJob = "MLSTCopyAppBinContent";

		[CommandParameter("-wmi", false)]
		public bool WMI { get; set; }

		protected override void BeginProcessing()
		{
			WriteObject("Installing HarePoint Analytics application content on all servers in the farm...");
		}

		protected override void ProcessRecord()
		{
			if (WMI)
			{
				CopyAppBinContentWMI();
			}
			else
			{
				CopyAppBinContentTimerJob(SPFarm.Local);
			}
		}

		protected override void EndProcessing()
		{
			WriteObject("Done.");
		}

		/// <summary>
		/// If the job does not exist yet, it is created with a one-time schedule rather than run at
		/// once. Failures are reported, not rethrown.
		/// </summary>
		void CopyAppBinContentTimerJob(SPFarm farm)
		{
			try
			{
				//Asynchro call of solution content deployment
				var service = farm.TimerService;
				if (service != null)
				{
					var jobDefinition = service.JobDefinitions.GetValue<MLCopyAppBinContentJobDefinition>(mlCopyAppBinContentJob);
					if (jobDefinition != null)
					{
						// Execute runs in this process, so resources are deployed only on the
						// local server.
						jobDefinition.Execute(jobDefinition.Service.Id);
						WriteObject("Timer job \"" + mlCopyAppBinContentJob + "\" executed...");
					}
					else
					{
						var jobDef = new MLCopyAppBinContentJobDefinition(mlCopyAppBinContentJob, service);
						jobDef.Update();
						WriteObject("Timer job \"" + mlCopyAppBinContentJob + "\" created...");
					}
				}
			}
			catch (Exception ex)
			{
				WriteError(new Exception("Error executing of Timer job for Content installation.", ex));
			}
		}

		/// <summary>
		/// Runs this same executable remotely with this command. A failure on one server
		/// is reported, and the loop goes on to the next.
		/// </summary>
		void CopyAppBinContentWMI()
		{
			var contentService = SPWebService.ContentService;
			var remoteCommand = string.Format("\"{0}\" {1}", Assembly.GetEntryAssembly().Location, "copy-appbincontent");

			foreach (SPWebServiceInstance instance in contentService.Instances)
			{
				try
				{
					string serverName = instance.Server.DisplayName;
					WriteObject("Executing \"" + remoteCommand + "\" on server " + serverName + "...");
					CreateRemoteProcess(serverName, remoteCommand);
				}
				catch (Exception ex)
				{
					WriteError(new Exception("Error executing of WMI command for server " + instance.Server.DisplayName + ".", ex));
				}
			}
		}

		/// <summary>
		/// Win32_Process.Create returns 0 on success. A nonzero code is printed but not thrown, and
		/// the process is not waited for.
		/// </summary>
		void CreateRemoteProcess(string computerName, string remoteCommand)
		{
			var wmiPath = new ManagementPath(string.Format(@"\\{0}\root\cimv2:Win32_Process", computerName));

			var wmiScope = new ManagementScope(wmiPath);

			// Create the scope and connect
			wmiScope.Connect();

			// Create the class which we will use to create the process
			using var processClass = new ManagementClass(wmiPath);

			// Get the "in" parameters for the Create method, and set the commandline
			using ManagementBaseObject processParams = processClass.GetMethodParameters("Create");
			processParams["CommandLine"] = remoteCommand;

			// Invoke the WMI Create method, thus spawning the command on the remote computer
			var result = processClass.InvokeMethod("Create", processParams, null)["returnValue"];

			if (result is UInt32)
			{
				var resultNumber = (UInt32)result;
				if (resultNumber == 0)
				{
					WriteObject("Command started successfully...");
				}
				else
				{
					WriteObject($"Command started with errors (Error code: {resultNumber})...");
				}
			}
			else
			{
				WriteObject("Command started with errors (Error code not available)...");
			}
		}
	}
}
