/*
 * Replaces personal data in the statistics database with short hash tags. EncryptUserInfo covers
 * every row of each listed table, and EncryptSingleUser covers only rows tied to one login. Both
 * pass through UpdateTable, which loads the selected rows and rewrites each listed field with
 * HideStringValue's "[Hidden: XXXXXXXX]" tag. It then writes the rows back, either through a
 * generated command or through a supplied UPDATE whose @p1..@pN parameters are the fields in
 * order, followed by the keys. Values that already contain "Hidden" or "Anonymous" are left as
 * they are, so running it again does not hash a tag a second time.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;
using System.Data;
using MAPILab.SharePoint.Statistics;
using MAPILab.SharePoint.Statistics.Administration;
using System.Security.Cryptography;
using MAPILab.SharePoint.Statistics.Utils;

namespace DradeNo {
    public class MLEncryption {
        /// <summary>
        /// Every step shares the one open connection and runs in sequence with no enclosing
        /// transaction, so a failure partway through leaves earlier tables already hashed.
        /// </summary>
        public static void EncryptUserInfo() {
            using (SqlConnection connect = new SqlConnection(MLConfig.Local.StatDatabase.DatabaseConnectionString)) {
                connect.Open();

                var fieldsSP = new[] {
                    "Name",
                    "Email",
                    "Notes",
                    "Title"
                };
                // With no update statement, SqlCommandBuilder builds the UPDATE from this select,
                // which needs the table's primary key in the result set.
                UpdateTable(connect, "select * from [dbo].[SPUsersVersions]", fieldsSP, null, null);

                fieldsSP = new[] {
                    "Login",
                    "FormattedLogin"
                };
                UpdateTable(connect, "select * from [dbo].[SPUsers]", fieldsSP, null, null);

                fieldsSP = new[] {
                    "Login"
                };
                UpdateTable(connect, "select * from [dbo].[SPUsersProfileVersions]", fieldsSP, null, null);

                fieldsSP = new[] {
                    "Mail",
                    "SAMAccountName",
                    "StateProvince",
                    "StreetAddress",
                    "Title",
                    "UserPrincipalName",
                    "WWWHomePage"
                };
                UpdateTable(connect, "select * from [dbo].[ADUsersVersions]", fieldsSP,
                    "UPDATE [dbo].[ADUsersVersions] SET [Mail] = @p1, [SAMAccountName] = @p2, [StateProvince] = @p3, [StreetAddress] = @p4, [Title] = @p5, [UserPrincipalName] = @p6, [WWWHomePage] = @p7 WHERE ([Id] = @p8)", new[]{
                    "Id"
                });

                fieldsSP = new[] {
                    "DistinguishedName",
                    "Name",
                    "DisplayName",
                    "CanonicalName",
                    "CommonName",
                    "Description"
                };
                UpdateTable(connect, "select ado.* from [dbo].[ADObjectsVersions] ado right join [dbo].[ADUsersVersions] adu On ado.id = adu.id", fieldsSP,
                    "UPDATE [dbo].[ADObjectsVersions] SET [DistinguishedName] = @p1, [Name] = @p2, [DisplayName] = @p3, [CanonicalName] = @p4, [CommonName] = @p5, [Description] = @p6 WHERE ([Id] = @p7)", new[]{
                    "Id"
                });

                fieldsSP = new[] {
                    "UserName"
                };
                UpdateTable(connect, "select * from [dbo].[Identities]", fieldsSP, null, null);

                fieldsSP = new[] {
                    "Login",
                    "Name"
                };
                UpdateTable(connect, "select * from [dbo].[SPUsersProfiles]", fieldsSP, null, null);

                fieldsSP = new[] {
                    "CanonicalName",
                    "ADAccountName",
                    "SPUserName",
                    "SPAccountName"
                };

                foreach (var report in new List<string>() { "ReportVisitsWeb", "ReportVisitsSite", "ReportSearches", "ReportPageviews", "ReportMonthlyTopContent", "ReportListItemsUsage", "ReportDocumentsUsage" }) {
                    // For "ReportSearches" this gives "select
                    // Id,CanonicalName,ADAccountName,SPUserName,SPAccountName  from
                    // [dbo].[ReportSearches]". Id is included so the command builder can locate
                    // each row.
                    UpdateTable(connect, string.Format("select {0} from [dbo].[{1}]", string.Format(" Id,{0} ", string.Join(",", fieldsSP)), report), fieldsSP, null, null);
                }

                // This table is keyed by month, site and web, not by Id; SPUserVersionId is added
                // because several rows for one month, site and web can belong to different users.
                UpdateTable(connect, "select * from [dbo].[ReportMonthlyTrafficSources]", fieldsSP,
                    "UPDATE [dbo].[ReportMonthlyTrafficSources] SET [CanonicalName] = @p1, [ADAccountName] = @p2, [SPUserName] = @p3, [SPAccountName] = @p4 WHERE ([Month] = @p5 AND [SiteGuid]=@p6 AND [WebGuid] = @p7 AND [SPUserVersionId] = @p8)", new[]{
                    "Month",
                    "SiteGuid",
                    "WebGuid",
                    "SPUserVersionId"
                });
            }
        }

        private static void UpdateTable(SqlConnection connect, string query, string[] fields, string update, string[] keys, string login = null) {
            using (DataSet dataSet = new DataSet()) {
                using (SqlDataAdapter sqlAdapter = new SqlDataAdapter(query, connect))
                using (SqlCommandBuilder sqlCommandBuilder = new SqlCommandBuilder(sqlAdapter)) {
                    if (login != null)
                        sqlAdapter.SelectCommand.Parameters.AddWithValue("@login", login);
                    sqlAdapter.Fill(dataSet);
                    var table = dataSet.Tables[0];
                    foreach (DataRow actRow in table.Rows) {
                        foreach (var field in fields) {
                            // A database NULL becomes "" here. It is then hashed and written back
                            // as a tag, not left as NULL.
                            var data = actRow[field].ToString();
                            // The check is case-sensitive and looks for the word anywhere in the
                            // value. Any text containing "Hidden", including an earlier tag, is
                            // kept unchanged.
                            if (!data.Contains("Hidden") && !data.Contains("Anonymous"))
                                data = HideStringValue(data);
                            actRow[field] = data;
                        }
                    }

                    // A null or empty update lets the adapter write all modified rows through the
                    // builder-generated commands.
                    if (string.IsNullOrEmpty(update)) {
                        sqlAdapter.Update(dataSet);
                    } else {
                        // Each row gets its own UPDATE. For ADUsersVersions the seven fields
                        // become @p1..@p7 and Id becomes @p8. For ReportMonthlyTrafficSources the
                        // four fields take @p1..@p4 and the four keys take @p5..@p8.
                        foreach (DataRow actRow in table.Rows) {
                            using (var updateCommand = new SqlCommand(update, connect)) {
                                int index = 1;
                                foreach (var field in fields) {
                                    // Every value, key columns included, is sent as a string, so
                                    // SQL Server must convert it for non-text columns such as
                                    // Month or SiteGuid.
                                    updateCommand.Parameters.AddWithValue($"@p{index}", actRow[field].ToString());
                                    index++;
                                }
                                foreach (var key in keys) {
                                    updateCommand.Parameters.AddWithValue($"@p{index}", actRow[key].ToString());
                                    index++;
                                }
                                updateCommand.ExecuteNonQuery();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns any text into a fixed-width tag. Null is treated like "", so it always yields the
        /// same tag as an empty value.
        /// </summary>
        private static string HideStringValue(string input) {
            if (input == null) input = "";
            // Encoding.Default depends on the machine and runtime, so non-ASCII text can produce
            // different tags on different systems.
            var hash = MLMD5HashUtils.ComputeHashForBuffer(System.Text.Encoding.Default.GetBytes(input));
            var sb = new StringBuilder();
            // Each byte becomes two lowercase hex digits. The first eight characters, which are
            // the first four bytes, are kept and upper-cased: bytes 3a 0f b2 11 give "[Hidden:
            // 3A0FB211]".
            for (var i = 0; i < hash.Length; i++)
                sb.Append(hash[i].ToString("x2"));
            return $"[Hidden: {sb.ToString().Substring(0, 8).ToUpper()}]";
        }

        public static void EncryptSingleUser(string login) {
            if (login.Length > 65)
                throw new ArgumentException("Login for encryption is too long.");

            using (SqlConnection connect = new SqlConnection(MLConfig.Local.StatDatabase.DatabaseConnectionString)) {
                connect.Open();

                var fieldsSP = new[] {
                    "Name",
                    "Email",
                    "Notes",
                    "Title"
                };
                // A login matches as given or after the "|" of its claims form, such as
                // "i:0#.w|domain\user". Any % or _ in the login acts as a wildcard there.
                UpdateTable(connect, "select spuv.* from [dbo].[SPUsersVersions] spuv LEFT JOIN [dbo].[SPUsers] spu ON spuv.UserId = spu.Id WHERE (spu.Login = @login or spu.Login like '%|' + @login)", fieldsSP,
                    "UPDATE [dbo].[SPUsersVersions] SET [Name] = @p1, [Email] = @p2, [Notes] = @p3, [Title] = @p4 WHERE ([Id] = @p5)", new[]{
                    "Id"
                }, login);

                fieldsSP = new[] {
                    "Login"
                };
                // Rows are matched on this table's own Login column, not through SPUsers.
                UpdateTable(connect, "select * from [dbo].[SPUsersProfileVersions] WHERE ([Login] = @login or [Login] like '%|' + @login)", fieldsSP,
                    "UPDATE [dbo].[SPUsersProfileVersions] SET [Login] = @p1 WHERE ([Id] = @p2)", new[]{
                    "Id"
                }, login);

                fieldsSP = new[] {
                    "Mail",
                    "SAMAccountName",
                    "StateProvince",
                    "StreetAddress",
                    "Title",
                    "UserPrincipalName",
                    "WWWHomePage"
                };
                // The inner query collects the distinct AD user version ids linked from the
                // matched user's SP user versions. Joining back then returns each full row once,
                // even when several SP versions point to it.
                var query = @"select aduv.* from 
                                (
	                                select distinct aduv.Id from [dbo].[ADUsersVersions] aduv 
	                                inner join [dbo].[SPUsersVersions] spuv on aduv.Id = spuv.ADUserVersion 
	                                inner join [dbo].[SPUsers] spu on spuv.UserId = spu.Id where (spu.Login = @login or spu.Login like '%|' + @login)
                                ) as aduId 
                                left join [dbo].[ADUsersVersions] aduv on aduId.Id = aduv.Id";
                UpdateTable(connect, query, fieldsSP,
                    "UPDATE [dbo].[ADUsersVersions] SET [Mail] = @p1, [SAMAccountName] = @p2, [StateProvince] = @p3, [StreetAddress] = @p4, [Title] = @p5, [UserPrincipalName] = @p6, [WWWHomePage] = @p7 WHERE ([Id] = @p8)", new[]{
                    "Id"
                }, login);

                fieldsSP = new[] {
                    "DistinguishedName",
                    "Name",
                    "DisplayName",
                    "CanonicalName",
                    "CommonName",
                    "Description"
                };
                // AD object versions are found through the same ADUserVersion link, so an object
                // version is hashed only if it shares its Id with an AD user version referenced by
                // the user.
                query = @"select adov.* from 
                                (
	                                select distinct adov.Id from [dbo].[ADObjectsVersions] adov 
	                                inner join [dbo].[SPUsersVersions] spuv on adov.Id = spuv.ADUserVersion 
	                                inner join [dbo].[SPUsers] spu on spuv.UserId = spu.Id where (spu.Login = @login or spu.Login like '%|' + @login)
                                ) as adoId 
                                left join [dbo].[ADObjectsVersions] adov on adoId.Id = adov.Id";
                UpdateTable(connect, query, fieldsSP,
                    "UPDATE [dbo].[ADObjectsVersions] SET [DistinguishedName] = @p1, [Name] = @p2, [DisplayName] = @p3, [CanonicalName] = @p4, [CommonName] = @p5, [Description] = @p6 WHERE ([Id] = @p7)", new[]{
                    "Id"
                }, login);

                fieldsSP = new[] {
                    "Login",
                    "FormattedLogin"
                };
                // SPUsers comes after the SPUsers versions, AD user and AD object steps, whose
                // queries find their rows through SPUsers.Login, which this step hashes.
                UpdateTable(connect, "select * from [dbo].[SPUsers] WHERE ([Login] = @login or [Login] like '%|' + @login)", fieldsSP,
                    "UPDATE [dbo].[SPUsers] SET [Login] = @p1, [FormattedLogin] = @p2 WHERE ([Id] = @p3)", new[]{
                    "Id"
                }, login);

                fieldsSP = new[] {
                    "UserName"
                };
                // Identities are matched on UserName with the same plain-or-claims pattern.
                UpdateTable(connect, "select * from [dbo].[Identities] where (UserName = @login or UserName like '%|' + @login)", fieldsSP,
                    "update [dbo].[Identities] set [UserName] = @p1 WHERE ([Id] = @p2)", new[]{
                        "Id"
                    }, login);

                fieldsSP = new[] {
                    "Login",
                    "Name"
                };
                UpdateTable(connect, "select * from [dbo].[SPUsersProfiles] where ([Login] = @login or [Login] like '%|' + @login)", fieldsSP,
                    "update [dbo].[SPUsersProfiles] set [Login] = @p1, [Name] = @p2 where ([Id] = @p3)", new[]{
                        "Id"
                    }, login);

                fieldsSP = new[] {
                    "CanonicalName",
                    "ADAccountName",
                    "SPUserName",
                    "SPAccountName"
                };

                foreach (var report in new List<string>() { "ReportVisitsWeb", "ReportVisitsSite", "ReportSearches", "ReportPageviews", "ReportMonthlyTopContent", "ReportListItemsUsage", "ReportDocumentsUsage" }) {
                    // Each report table is matched on SPAccountName. For "ReportPageviews" the
                    // select ends with "where ([SPAccountName] = @login or [SPAccountName] like
                    // '%|' + @login)", and rows are rewritten by Id.
                    UpdateTable(connect, string.Format("select {0} from [dbo].[{1}] where ([{2}] = @login or [{2}] like '%|' + @login)", string.Format(" Id,{0} ", string.Join(",", fieldsSP)), report, "SPAccountName"), fieldsSP, $"update [dbo].[{report}] SET [CanonicalName] = @p1, [ADAccountName] = @p2, [SPUserName] = @p3, [SPAccountName] = @p4 where ([Id] = @p5)", new[]{
                        "Id"
                    }, login);
                }

                // Matching uses SPAccountName, but the write locates the row by the four-part key
                // from the bulk pass, since this table has no Id.
                UpdateTable(connect, "select * from [dbo].[ReportMonthlyTrafficSources] where ([SPAccountName] = @login or [SPAccountName] like '%|' + @login)", fieldsSP,
                    "UPDATE [dbo].[ReportMonthlyTrafficSources] SET [CanonicalName] = @p1, [ADAccountName] = @p2, [SPUserName] = @p3, [SPAccountName] = @p4 WHERE ([Month] = @p5 AND [SiteGuid]=@p6 AND [WebGuid] = @p7 AND [SPUserVersionId] = @p8)", new[]{
                    "Month",
                    "SiteGuid",
                    "WebGuid",
                    "SPUserVersionId"
                }, login);
            }
        }
    }
}
