/*
 * Shows up to 100 groups of queued records from the MLSTQueue table of the queue database in a
 * read-only grid, grouped by extension and user login and ordered by count, largest first. The
 * form's Load event and the Refresh button both call LoadHits. LoadHits builds a new table each
 * time, reads the rows over its own SQL connection and binds the table to the grid. A failure,
 * including having no queue database connected, is shown in a message box.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using MAPILab.SharePoint.Statistics.Administration;

namespace DradeNo
{
    /// <summary>
    /// Lists the hits that wait most often in the queue database: the queued records grouped by
    /// extension and user, most frequent first.
    /// </summary>
    public partial class PopularQueueHits : Form
    {
        /// <summary>
        /// LoadHits reads the reader's columns by position, so the SELECT must keep the order
        /// count, extension, user to match the three table columns.
        /// </summary>
        private const string PopularHitsQuery =
            "SELECT TOP 100 COUNT(*) AS [Cnt], [Extension], [UserLogin] FROM [dbo].[MLSTQueue] " +
            "GROUP BY [Extension], [UserLogin] ORDER BY COUNT(*) DESC";

        public PopularQueueHits()
        {
            this.InitializeComponent();
        }

        private void PopularQueueHits_Load(object sender, EventArgs e)
        {
            this.LoadHits();
        }

        private void refreshBtn_Click(object sender, EventArgs e)
        {
            this.LoadHits();
        }

        private void LoadHits()
        {
            DataTable hits = new DataTable();
            hits.Columns.Add(CommonStrings.PopHitsTblCnt, typeof(int));
            hits.Columns.Add(CommonStrings.PopHitsTblExtension, typeof(string));
            hits.Columns.Add(CommonStrings.PopHitsTblUser, typeof(string));
            try
            {
                var queueDb = MLConfig.Local.QueueDatabase;
                if (queueDb == null)
                {
                    throw new InvalidOperationException("No queue database is connected.");
                }
                using (SqlConnection connection = new SqlConnection(queueDb.DatabaseConnectionString))
                using (SqlCommand command = new SqlCommand(PopularHitsQuery, connection))
                {
                    connection.Open();
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // A DBNull extension or login becomes an empty string through
                            // ToString.
                            hits.Rows.Add(Convert.ToInt32(reader[0]), reader[1].ToString(), reader[2].ToString());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("There was an error while reading the queue database.\n{0}", ex.Message), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // This runs after the catch as well, so a failed read replaces the previous result
            // with whatever rows were read before the error, possibly none.
            this.hitsGrid.DataSource = hits;
        }

        private void closeBtn_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
