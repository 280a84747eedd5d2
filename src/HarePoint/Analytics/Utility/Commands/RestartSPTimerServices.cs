/*
 * Command that restarts the timer Windows service on each server that hosts a timer service
 * instance, one server at a time; a failure on one server is reported and the loop moves on to the
 * next.
 */
using Microsoft.SharePoint.Administration;
using System;
using System.ServiceProcess;
using System.Threading;

namespace HarePoint.Analytics.Utility.Commands
{
	[Command("restart-sptimer", "Restart SPTimer Service across all Servers in the Farm.")]
	class RestartSPTimerServices: CommandBase
	{
		/// <summary>
		/// Only the wording of console messages depends on this; the service controller uses the
		/// timer service's own Name.
		/// </summary>
		string TimerServiceName => typeof(SPFarm).Assembly .FullName.IndexOf("14.0.0.0") > 0 ? "SharePoint 2010 Timer service" : "SharePoint Timer Service";

		protected override void BeginProcessing()
		{
			WriteObject("Restarting timer service on each server in the farm...");
		}

		protected override void ProcessRecord()
		{
			var farm = SPFarm.Local;
			if (farm == null)
			{
				WriteError(new Exception("Can not access to SharePoint object model"));
				return;
			}

			SPTimerService service = farm.TimerService;
			var serviceName = service.Name;

			foreach (SPTimerServiceInstance instance in service.Instances)
			{
				try
				{
					var machineName = instance.Server.DisplayName;
					using ServiceController serviceController = new ServiceController(serviceName, machineName);
					WriteObject("Restarting "+TimerServiceName+ " on server " + machineName + "...");
					WriteObject("The "+ TimerServiceName + " is stopping.");
					// A service that is not running is left untouched, and the server is skipped.
					if (serviceController.Status != ServiceControllerStatus.Running)
					{
						WriteObject("Can't restart " + TimerServiceName + ". It must be enabled and running.");
						continue;
					}

					if (serviceController.Status != ServiceControllerStatus.Stopped && serviceController.Status != ServiceControllerStatus.StopPending)
					{
						serviceController.Stop();
						// WaitForStatus without a timeout blocks until the service reports
						// Stopped.
						serviceController.WaitForStatus(ServiceControllerStatus.Stopped);
					}
					WriteObject("The " + TimerServiceName + " was stopped successfully.");
					Thread.Sleep(1000);
					WriteObject("The " + TimerServiceName + " is starting.");
					// Start is called only from a stopped or stopping state, and the call then
					// blocks until the service reports Running.
					if (serviceController.Status == ServiceControllerStatus.Stopped || serviceController.Status == ServiceControllerStatus.StopPending)
					{
						serviceController.Start();
						serviceController.WaitForStatus(ServiceControllerStatus.Running);
						WriteObject("The " + TimerServiceName + " was started successfully.");
					}
				}
				catch (Exception ex)
				{
					// Only the inner message is kept, so the server name appears only in the
					// earlier progress lines.
					WriteError(new Exception("Server error. " + ex.Message));
				}
			}
		}

		protected override void EndProcessing()
		{
			WriteObject("Done.");
		}
	}
}
