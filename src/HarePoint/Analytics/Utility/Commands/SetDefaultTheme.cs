/*
 * Command that sets the configuration's default-theme switch from -default and saves it.
 */
using MAPILab.SharePoint.Statistics.Administration;

namespace HarePoint.Analytics.Utility.Commands
{
	[Command("use-default-theme", "Overwrite existing Sharepoint Theme for Harepoint Analytics Pages to default one.")]
	public class SetDefaultTheme : CommandBase
	{
		/// <summary>
		/// The flag is required: "-default" alone gives true, "-default false" gives false, and
		/// leaving it out throws before Process runs.
		/// </summary>
		[CommandParameter("-default")]
		public bool Default { get; set; }

		protected override void BeginProcessing()
		{
		}

		protected override void ProcessRecord()
		{
			var spFarm = Microsoft.SharePoint.Administration.SPFarm.Local;
			var conf = MLConfig.Local;

			if (Default)
			{
				conf.UseDefaultTheme = true;
			}
			else
			{
				conf.UseDefaultTheme = false;
			}

			// Update persists the changed setting.
			conf.Update();
		}

		protected override void EndProcessing()
		{
			WriteObject(string.Format("{0} theme is using now.", Default ? "Default" : "Current"));
		}
	}
}
