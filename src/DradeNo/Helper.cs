/*
 * Static helpers that turn a DataTable or DataGridView into comma-style text or a padded text
 * table, size grid columns, and write text either into a SharePoint document library or into a
 * local CSV file the user picks. The CSV builders return null for a source with no rows, and
 * SaveStringToCsv returns on null without opening a dialog, so chaining them on an empty table
 * writes nothing. The SharePoint method opens the site and web from the same URL and disposes
 * both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Windows.Forms;
using System.IO;
using Microsoft.SharePoint;

namespace DradeNo
{
    static class Helper
    {
        public static void SaveInDocLibrary(string text, string filename, string docLibPath)
        {
            using (SPSite site = new SPSite(docLibPath))
            using (SPWeb web = site.OpenWeb())
            {
                // The list is resolved from the full URL; if it is not a document library, nothing
                // is uploaded and no error is raised.
                SPList list = web.GetListFromUrl(docLibPath);
                if (list is SPDocumentLibrary)
                {
                    using (MemoryStream stream = new MemoryStream())
                    using (StreamWriter writer = new StreamWriter(stream))
                    {

                        writer.Write(text);
                        // Flush moves the writer's buffered text into the stream, and the rewind
                        // lets Add read from the start; without either step the uploaded file
                        // would be empty or cut short.
                        writer.Flush();
                        stream.Position = 0;
                        // Passing true overwrites a file of the same name in the library's root
                        // folder.
                        list.RootFolder.Files.Add(
                           filename, stream, true);
                        list.RootFolder.Update();
                    } 
                }
            }
        }

        /// <summary>
        /// Every header and value is followed by sep, the last one included, so columns A,B with a
        /// row 1,2 give "A,B," and "1,2," as lines.
        /// </summary>
        public static string GetCSVFromDataTable(DataTable dt, string sep = ",")
        {
            if (dt.Rows.Count == 0)
            {
                return null;
            }
            StringBuilder sb = new StringBuilder();

            string colnames = "";

            for (int i = 0; i < dt.Columns.Count; i++)
            {
                colnames += dt.Columns[i].ColumnName + sep;
            }

            sb.Append(colnames + Environment.NewLine);

            foreach (DataRow dr in dt.Rows)
            {
                for (int i = 0; i < dr.ItemArray.Length; i++)
                {
                    sb.Append(dr[i].ToString() + sep);
                }
                sb.Append(Environment.NewLine);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Headers use each column's Name, not its header text, and the separator is always a
        /// comma. When the grid allows adding rows, the placeholder new row counts in Rows.Count,
        /// so a grid holding only that row passes the empty check and yields just the header line.
        /// </summary>
        public static StringBuilder GetCSVFromDataGridView(DataGridView dgv)
        {
            if (dgv.Rows.Count == 0)
            {
                return null;
            }
            StringBuilder sb = new StringBuilder();
            string colnames = "";
            for (int i = 0; i < dgv.Columns.Count; i++)
            {
                colnames += dgv.Columns[i].Name + ",";
            }

            sb.Append(colnames + Environment.NewLine);

            foreach (DataGridViewRow row in dgv.Rows)
            {
                if (!row.IsNewRow)
                {
                    for (int i = 0; i < row.Cells.Count; i++)
                    {
                        // A null cell value becomes an empty field through the null-conditional
                        // call.
                        sb.Append(row.Cells[i].Value?.ToString() + ",");
                    }

                    sb.Append(Environment.NewLine);
                }
            }
            return sb;
        }

        public static void AutoresizeDataGridView(DataGridView dgv)
        {
            // The early return keeps the last-column index below from being -1.
            if (dgv.ColumnCount == 0)
            {
                return;
            }

            foreach (DataGridViewColumn col in dgv.Columns)
            {
                col.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            }
            dgv.Columns[dgv.ColumnCount - 1].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
        }

        public static string DataTableToFormattedString(DataTable dt)
        {
            StringBuilder sb = new StringBuilder();

            //get columns width
            List<int> maxLength = new List<int>();
            // All is used only to walk the columns; the lambda always returns true so every column
            // is visited. Each width is the larger of the header length and the longest cell text,
            // e.g. header "Id" with values "7" and "123" gives 3.
            dt.Columns.Cast<DataColumn>().All((DataColumn col) =>
            {
                int maxColLength = col.ColumnName.Length;
                int maxDataLength = 0;
                if (dt.Rows.Count > 0)
                {
                    maxDataLength = dt.Rows.Cast<DataRow>().Select(row => row[col].ToString().Length).Max();
                }
                if (maxColLength > maxDataLength)
                {
                    maxDataLength = maxColLength;
                }
                maxLength.Add(maxDataLength);
                return true;
            });

            //header of table
            StringBuilder topHatch = new StringBuilder();
            StringBuilder colNames = new StringBuilder();
            for (int i = 0; i < maxLength.Count; i++)
            {
                // A cell takes width+2 characters (padded text plus " |"), and each hatch segment
                // is width+1 underscores plus "|", so rule lines match the rows.
                colNames.AppendFormat("{0} |", dt.Columns[i].ToString().PadRight(maxLength[i]));
                topHatch.AppendFormat("{0}|", "".PadRight(maxLength[i] + 1, '_'));
            }

            // The top rule is the hatch with its pipes turned into underscores, followed by the
            // column names.
            sb.AppendFormat(@"{1}{2}{0}", colNames, topHatch.ToString().Replace('|', '_'), 
                Environment.NewLine);
            sb.AppendFormat(@"{0}{1}{0}", Environment.NewLine, topHatch);

            //data rows
            foreach (DataRow row in dt.Rows)
            {
                for (int i = 0; i < maxLength.Count; i++)
                {
                    sb.AppendFormat(@"{0} |", row[i].ToString().PadRight(maxLength[i]));
                }
                sb.Append(Environment.NewLine);
            }

            sb.AppendFormat(@"{0}{1}", topHatch, Environment.NewLine);
            return sb.ToString();
        }

        /// <summary>
        /// The chosen file is overwritten, not appended to, and WriteLine adds one more newline
        /// after text that already ends in one.
        /// </summary>
        public static void SaveStringToCsv(string csvStr)
        {
            if (csvStr == null)
            {
                return;
            }

            SaveFileDialog fileDialog = new SaveFileDialog();
            fileDialog.Filter = @"CSV files (*.csv)|*.csv";
            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                using (StreamWriter outf = new StreamWriter(fileDialog.FileName, false))
                {
                    outf.WriteLine(csvStr);
                }
                MessageBox.Show(string.Format(InterfaceStrings.SavedCsvFileMsg, 
                    fileDialog.FileName), InterfaceStrings.MainFormTitle);
            }
        }
    }
}
