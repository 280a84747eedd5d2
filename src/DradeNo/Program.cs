/*
 * Runs as a windowed tool when started without arguments and as a command-line tool otherwise. In
 * window mode it hides the console and installs handlers that show any unhandled exception in a
 * message box and then exit. It also installs an assembly resolver that reports missing SharePoint
 * or analytics libraries before MainForm runs. Console mode dispatches on the first argument:
 * -report parses report names, an optional date range and a target, and GenerateAndSaveReport
 * builds one text from the requested sections and writes it to a file or a document library. -help
 * prints the syntax, -config saves or loads the analytics configuration as XML, and anything else
 * goes to CommandsService.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Diagnostics;

using MAPILab.SharePoint.Statistics.Reports;
using HarePoint.Analytics.Utility.Commands;


namespace DradeNo
{
    static class Program
    {
        [DllImport("kernel32.dll")]
        static extern IntPtr GetConsoleWindow();

        [DllImport("user32.dll")]
        static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        /// <summary>
        /// The ShowWindow command value that hides a window.
        /// </summary>
        const int SW_HIDE = 0;

        /// <summary>
        /// Главная точка входа для приложения.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Any argument at all selects console mode, so the form is never created in that case.
            if (args.Length > 0)
            {
                ConsoleMode(args);
            }
            else
            {
                // In GUI mode the process's console window is hidden before the form is created,
                // so only the form stays visible.
                ShowWindow(GetConsoleWindow(), SW_HIDE);
                // This line goes to the console that was just hidden.
                Console.WriteLine("gui version started");
                AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
                // CatchException sends UI-thread exceptions to the ThreadException handler instead
                // of the AppDomain handler. WinForms requires this call before any window is
                // created, which is why it comes before MainForm.
                Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
                Application.ThreadException += Application_ThreadException;

                // Registered before MainForm is constructed, so a missing library that is first
                // needed while the form loads reaches the resolver below.
                AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new MainForm());
            }
        }

        const int SW_SHOW = 5;

        /// <summary>
        /// Shows the full exception text, including the stack trace. Exit sits in finally, so the
        /// application closes even if showing the box fails.
        /// </summary>
        static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            try
            {
                MessageBox.Show(e.Exception.ToString(), "Thread exception");
            }
            finally
            {
                Application.Exit();
            }
        }

        /// <summary>
        /// Follows the same show-then-exit pattern for exceptions raised outside the UI thread.
        /// </summary>
        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                MessageBox.Show((e.ExceptionObject as Exception).ToString(), "Unhandled exception");
            }
            finally
            {
                Application.Exit();
            }
        }

        /// <summary>
        /// "-report" and "-help" are compared case-sensitively, while "-config" ignores case. The
        /// list copy of args exists for IndexOf and Contains.
        /// </summary>
        private static void ConsoleMode(string[] args)
        {
            List<string> argslst = new List<string>(args);
            if ((argslst[0].CompareTo("-report")) == 0)
            {
                try
                {
                    // Each value is -1 when its flag is absent, and only the first occurrence
                    // counts.
                    int idxDate = argslst.IndexOf("-date");
                    int idxPath = argslst.IndexOf("-path");
                    if (idxPath < 0)
                    {
                        Console.WriteLine("missing -path argument");
                        return;
                    }
                    // Without -date, a request containing logs is rejected. For any other request,
                    // idxDate takes the path index so that endIdx below still marks where the
                    // report names stop.
                    if (idxDate < 0)
                    {
                        if (argslst.Contains("logs"))
                        {
                            Console.WriteLine("missing -date argument");
                            return;
                        }
                        idxDate = idxPath;
                    }
                    // Report names are the arguments between "-report" and whichever flag comes
                    // first. For "-report general jobs logs -date tonow h 12 -path X", idxDate is
                    // 4 and idxPath is 9, so endIdx is 4 and indices 1 to 3 are read.
                    int endIdx = idxDate > idxPath ? idxPath : idxDate;
                    List<ReportPart> rParts = new List<ReportPart>();
                    // Unknown names print a warning and are skipped, so parsing continues with the
                    // rest. A name given twice is added twice.
                    for (int i = 1; i < endIdx; i++)
                    {
                        switch (args[i])
                        {
                            case "general":
                                rParts.Add(ReportPart.General);
                                break;

                            case "jobs":
                                rParts.Add(ReportPart.Jobs);
                                break;

                            case "missings":
                                rParts.Add(ReportPart.Missings);
                                break;

                            case "policies":
                                rParts.Add(ReportPart.Policies);
                                break;

                            case "features":
                                rParts.Add(ReportPart.SitesAndFeatures);
                                break;

                            case "logs":
                                rParts.Add(ReportPart.UlsLogs);
                                break;

                            case "webconfmods":
                                rParts.Add(ReportPart.WebconfigModifications);
                                break;

                            case "installation":
                                rParts.Add(ReportPart.InstallationCheck);
                                break;

                            default:
                                Console.WriteLine("unknown report {0}", args[i]);
                                break;
                        }
                    }
                    // These defaults cover the last hour and are only used when the logs section
                    // is requested.
                    DateTime from = DateTime.Now.AddHours(-1);
                    DateTime to = DateTime.Now;
                    if (rParts.Contains(ReportPart.UlsLogs))
                    {
                        // The date arguments are read only for the logs section, so for other
                        // sections -date and its values are ignored.
                        string dateType = args[idxDate + 1];
                        if (dateType == "fromto")
                        {
                            // DateTime.Parse uses the current culture, so the same text can give
                            // different dates on machines with different regional settings.
                            from = DateTime.Parse(args[idxDate + 2]);
                            to = DateTime.Parse(args[idxDate + 3]);
                        }
                        else if (dateType == "tonow")
                        {
                            to = DateTime.Now;
                            // For "tonow d 2", count is 2 and from becomes the current time minus
                            // two days.
                            string unitType = args[idxDate + 2];
                            int count = int.Parse(args[idxDate + 3]);
                            from = DateTime.Now;
                            switch (unitType)
                            {
                                case "h":
                                    from = from.AddHours(-1 * count);
                                    break;

                                case "d":
                                    from = from.AddDays(-1 * count);
                                    break;

                                case "m":
                                    from = from.AddMinutes(-1 * count);
                                    break;

                                default:
                                    Console.WriteLine("Unknown unti type {0}. There are only h,m,d.", unitType);
                                    return;
                            }
                        }
                        else
                        {
                            Console.WriteLine("Unknown date type {0}. There are only fromto and tonow types", dateType);
                            return;
                        }

                    }
                    // If -path is the last argument, this index is out of range and the catch
                    // below prints that exception's message.
                    string path = args[idxPath + 1];

                    GenerateAndSaveReport(rParts, from, to, path);

                    Console.WriteLine("Report was generated and saved succesfully");

                }
                catch (Exception ex)
                {
                    // Only the message is printed, so the stack trace of a failure is not shown in
                    // console mode.
                    Console.WriteLine("Exception was thrown. Exception message: {0}.", ex.Message);
                    Console.WriteLine("For information about syntax use -help argument.");
                }

            }
            else if (args[0] == "-help")
            {
                Console.WriteLine("Report export syntax: ");
                Console.WriteLine("\t-report <report list> -date <datetype> <date arg1> <date arg2> -path <url or path>");
                Console.WriteLine();
                Console.WriteLine("report list:");
                Console.WriteLine("\tgeneral - general Harepoint Analytic's info");
                Console.WriteLine("\tjobs - timer jobs info");
                Console.WriteLine("\tlogs - ULS log records from Harepoint Analytic");
                Console.WriteLine("\tfeatures - list of site collections with activated Harepoint Analytics feature");
                Console.WriteLine("\tpolicies - Harepoint Analytic's policies");
                Console.WriteLine("\tmissings - Missing features and web-parts list");
                Console.WriteLine("\tinstallation - Harepoint Analytic installation checker's report");
                Console.WriteLine("\twebconfmods - Harepoint Analytic's web.config modifications");
                Console.WriteLine();
                Console.WriteLine("date types:");
                Console.WriteLine("\tfromto - <date arg1> - from datetime in system format; <date arg2> - to datetime in system format");
                Console.WriteLine("\ttonow - <date arg1> - type of unit (h for hour, m for minute, d for day); <date arg2> - difference value");
                Console.WriteLine();
                Console.WriteLine("examples:");
                Console.WriteLine("-report general jobs logs -date tonow h 12 -path \"C:\\log\\\"");
                Console.WriteLine("generate general, jobs and logs reports for last 12 hours and save it in C:\\log\\ folder with autogenerated name");
                Console.WriteLine("-report general jobs logs -date tonow h 12 -path http://portal.example/AllPages.aspx");
                Console.WriteLine("generate general, jobs and logs reports for last 12 hours and save it in document library provided by url with autogenerated name");
                Console.WriteLine("-report general jobs -path \"C:\\log\\1.log\"");
                Console.WriteLine("generate general and timer jobs reports and save it in C:\\log\\1.log file");
                Console.WriteLine("-report logs -date fromto 1/12/2013 1/1/2014 -path \"C:\\log\\1.log\"");
                Console.WriteLine("generate uls logs report from 1/12/2013 to 1/1/2014 and save it in C:\\log\\1.log file");
                Console.WriteLine("================================================");
                Console.WriteLine("Additional commands:");
                // The help text ends with the help for the commands that the final else branch
                // passes to CommandsService.
                CommandsService service = new CommandsService();
                Console.WriteLine(service.GetHelpMessage());
            }
            else if(args[0].Equals("-config", StringComparison.InvariantCultureIgnoreCase))
            {
                // Reads args[2] before checking the subcommand; without it the syntax hint is
                // printed instead.
                if (args.Length < 3)
                {
                    Console.WriteLine("For information about syntax use -help argument.");
                    return;
                }
                // args[1] picks the subcommand and args[2] is the file. A subcommand other than
                // save or load does nothing.
                string fPath = args[2];
                if (args[1].Equals("save", StringComparison.InvariantCultureIgnoreCase))
                {
                    var configuration = Infos.MLAnalyticConfiguration.GetAnalyticConfiguration();
                    // The serializer is built for the runtime type of the object returned, not a
                    // declared type.
                    var serializer = new System.Xml.Serialization.XmlSerializer(configuration.GetType());
                    using (StreamWriter writer = new StreamWriter(fPath))
                    {
                        var xtWriter = new System.Xml.XmlTextWriter(writer);
                        xtWriter.Formatting = System.Xml.Formatting.Indented;
                        xtWriter.Indentation = 4;
                        serializer.Serialize(xtWriter, configuration);
                    }
                }
                else if(args[1].Equals("load", StringComparison.InvariantCultureIgnoreCase))
                {
                    using (StreamReader reader = new StreamReader(fPath))
                    {
                        var xtReader = new System.Xml.XmlTextReader(reader);
                        // With no resolver, the reader does not fetch external resources
                        // referenced by the document.
                        xtReader.XmlResolver = null;
                        var serializer = new System.Xml.Serialization.XmlSerializer(typeof(Infos.MLAnalyticConfiguration));
                        var conf = (Infos.MLAnalyticConfiguration)serializer.Deserialize(xtReader);
                        // The configuration is applied only after the whole file has deserialized,
                        // so a malformed file throws before anything is applied.
                        Infos.MLAnalyticConfiguration.ApplyAnalyticConfiguration(conf);
                    }                 
                }
            }
            else
            {                
                // The full argument array, including the first argument, is handed to
                // CommandsService.
                CommandsService service = new CommandsService();
                service.ExecuteCommand(args);

            }
        }

        private static void GenerateAndSaveReport(List<ReportPart> reports, DateTime from, DateTime to, string path)
        {
            // Quotes are trimmed from both ends for file use, because the shell can pass a quoted
            // folder path through with its quotes.
            string cleanPath = path.Trim(new char[] { '\"' });
            DateTime now = DateTime.Now;
            // Year, month, day, hour and minute are joined by hyphens without zero padding, so
            // minute 7 appears as 7.
            string logFileName = string.Format("{0}-{1}-{2}-{3}-{4}.log", now.Year, now.Month, now.Day, now.Hour, now.Minute);
            bool isUrl = true;
            try
            {
                // An absolute URI with any scheme other than file counts as a URL. A local
                // absolute path parses as a file URI and a relative path throws, and both leave
                // isUrl false.
                Uri uri = new Uri(path);
                if (uri.Scheme == Uri.UriSchemeFile)
                {
                    isUrl = false;
                }
            }
            catch
            {
                isUrl = false;
            }

            // A file target without an extension is treated as a folder, and the generated file
            // name is placed inside it.
            if (!isUrl && !Path.HasExtension(cleanPath))
            {
                cleanPath = Path.Combine(cleanPath, logFileName);
            }
            StringBuilder reportBuilder = new StringBuilder();
            // Sections are appended in the order the names were given, each followed by a newline.
            foreach (ReportPart part in reports)
            {
                switch (part)
                {
                    case ReportPart.General:
                        {
                            reportBuilder.AppendLine(MLStatisticsInfo.ReportOverallInformation());
                            break;
                        }
                    case ReportPart.Jobs:
                        {
                            reportBuilder.AppendLine(MLJobsInfo.ReportJobsInfo());
                            break;
                        }
                    case ReportPart.Missings:
                        {
                            reportBuilder.AppendLine(MLMissingObjectsInfo.ReportMissingObjects());
                            break;
                        }
                    // The policies section contributes two blocks, policies and then filters.
                    case ReportPart.Policies:
                        {
                            reportBuilder.AppendLine(MLPoliciesInfo.ReportPoliciesInfo());
                            reportBuilder.AppendLine(MLPoliciesInfo.ReportFiltersInfo());
                            break;
                        }
                    case ReportPart.SitesAndFeatures:
                        {
                            reportBuilder.AppendLine(MLStatisticsInfo.ReportSitesAndFeatures());
                            break;
                        }
                    case ReportPart.UlsLogs:
                        {
                            reportBuilder.AppendLine(MLULSLogsInfo.ReportULSLogs(from, to));
                            break;
                        }
                    case ReportPart.WebconfigModifications:
                        {
                            reportBuilder.AppendLine(MLWebModificationsInfo.ReportWebModifications());
                            break;
                        }
                    case ReportPart.InstallationCheck:
                        {
                            reportBuilder.AppendLine(MLInstallationChecker.ReportInstallationCheck());
                            break;
                        }

                }
            }

            // The file is opened with append set to false, so an existing file at that path is
            // overwritten, in UTF-8.
            if (!isUrl)
            {
                using (var writer = new StreamWriter(cleanPath, false, System.Text.Encoding.UTF8))
                {
                    writer.WriteLine(reportBuilder.ToString());
                }
            }
            else
            {
                // For a URL target, cleanPath is passed as the library location together with the
                // generated name; an extension in the URL does not change the name.
                Helper.SaveInDocLibrary(reportBuilder.ToString(), logFileName, cleanPath);
            }
        }

        /// <summary>
        /// Returns null in every case, so it never supplies an assembly. It only reports and
        /// possibly ends the process.
        /// </summary>
        static System.Reflection.Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            bool showMsg = false;
            // Takes the simple name before the first comma of the full display name.
            string assemblyName = args.Name.Split(new char[] { ',' })[0];
            if (assemblyName == "Microsoft.SharePoint")
            {
                showMsg = true;
                MessageBox.Show(string.Format("{0}\nMissing library {1}.dll.\n{2}.", InterfaceStrings.SharepointErrorMsg, assemblyName, args.Name), InterfaceStrings.MainFormTitle);
            }
            if (assemblyName == "MAPILab.SharePoint.Statistics" || assemblyName == "MAPILab.SharePoint.Statistics.Reports")
            {
                showMsg = true;
                MessageBox.Show(string.Format("{0}\nMissing library {1}.dll.\n{2}.", InterfaceStrings.HarepointAnalyticErrorMsg, assemblyName, args.Name), InterfaceStrings.MainFormTitle);
            }
            if (showMsg)
            {
                System.Reflection.AssemblyName aName = new System.Reflection.AssemblyName(args.Name);
                // Culture-specific requests return null without exiting, after the message has
                // been shown.
                if (aName.CultureInfo != null && aName.CultureInfo.Name != "") return null;
                if (aName.Name.EndsWith(".resources")) return null;
                // Ends the process with exit code 0 once a required library was reported missing.
                Environment.Exit(0);
            }
            return null;
        }

    }
}
