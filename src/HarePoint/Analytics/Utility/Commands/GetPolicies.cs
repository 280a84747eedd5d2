/*
 * Command that prints each public field of the local configuration's policies object as "name -
 * values", choosing a text form by the field's value type.
 */
using MAPILab.SharePoint.Statistics.Administration;
using MAPILab.SharePoint.Statistics.Administration.Policy;
using Microsoft.SharePoint;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace HarePoint.Analytics.Utility.Commands
{
	[Command("get-policies", "Show all policies.")]
	public class GetPolicies : CommandBase
	{
		protected override void BeginProcessing()
		{
			WriteObject("HarePoint Analytic's policies:");
		}

		protected override void ProcessRecord()
		{
			var policies = MLConfig.Local.Policies;

			// GetFields with no flags returns public instance and static fields, so a new public
			// field is listed automatically.
			var policiesFields = policies.GetType().GetFields();

			foreach (var field in policiesFields)
			{
				var value = field.GetValue(policies);
				var name = field.Name;
				var values = new List<string>();

				// Fields are matched by type-name text, so any value whose type name contains
				// MLReportSecurityDataType lands here and is cast to the collection type.
				if (value != null && value.GetType().ToString().Contains("MLReportSecurityDataType"))
				{
					foreach (MLReportSecurityDataType restrictedDataType in (MLReportSecurityDataTypeCollection)value)
					{
						values.Add(restrictedDataType.Command + " = " + restrictedDataType.Value.ToString().ToLower());
					}
				}
				else if (value != null && field.Name.Equals("disabledSiteCollections", StringComparison.CurrentCultureIgnoreCase))
				{
					foreach (Guid siteId in (Guid[]) value)
					{
						// Each site id is opened only to read its URL, and the site is disposed
						// right after.
						using (SPSite site = new SPSite(siteId)) {
							values.Add(site.Url);
						}
					}
				} else if (value is string[])
				{
					values.AddRange((string[])value);
				}
				else if (value == null)
				{
					values.Add("null");
				}
				else
				{
					values.Add(value.ToString());
				}

				WriteObject(new PolicyDisplay(name, string.Join("; ", values.ToArray())));
			}
		}

		protected override void EndProcessing()
		{
			WriteObject("Done.");
		}
	}
}
