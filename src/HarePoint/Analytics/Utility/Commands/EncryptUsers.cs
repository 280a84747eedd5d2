/*
 * Command that prints a start line, makes one argument-free call to
 * DradeNo.MLEncryption.EncryptUserInfo, then prints Done.
 */
using MAPILab.SharePoint.Statistics.Common;

namespace HarePoint.Analytics.Utility.Commands
{
	[Command("encrypt-users", "Encript all user's information in Statistics DataBase")]
	public class EncryptUsers : CommandBase
	{
		protected override void BeginProcessing()
		{
			WriteObject("Encrypting all users data...");
		}

		protected override void ProcessRecord()
		{
			DradeNo.MLEncryption.EncryptUserInfo();
		}

		protected override void EndProcessing()
		{
			WriteObject("Done.");
		}
	}
}
