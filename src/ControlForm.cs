/*
 * Keeps the crawler's shared state and offers the operations that browse windows use on it. Site
 * lists live in six dictionaries keyed by lowercase base name and are read from and written to
 * `<V>`-separated text files. Settings, IP reservations, resolved domains and unresponsive IPs
 * live in DataTables backed by XML files. The load handler builds the tables and dictionaries,
 * fills them from disk, copies settings into the controls and may open a browse window at once.
 * Each browse window is given this form, so its public methods (IP check-out and check-in, DNS
 * lookup over UDP, adding found links, moving sites between lists, the end-of-cycle restart) act
 * on one shared copy. Config writes from the UI go through lockMutex and unlockMutex, and status
 * text from worker threads is marshalled back with BeginInvoke.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Crawler;

namespace Crawler
{
    public partial class ControlForm : Form
    {
        /// <summary>
        /// Number handed to the next browse window by ButtonNewBrowseClick. The load handler sets
        /// it to 1, so the first window gets 1 and each later window gets the next value.
        /// </summary>
        public volatile int nFormNumber = 0;
        /// <summary>
        /// Stop flag shared across threads; volatile so a thread reads the latest value. It is set
        /// by Stop All, by a cycle number wrapping back to 0, and when a restart leaves no sites to
        /// browse.
        /// </summary>
        public volatile bool _bStopAll = false;
        /// <summary>
        /// Count of running browse windows. While it is above zero, the form refuses to close and
        /// the sitemap dialog will not open.
        /// </summary>
        public volatile int nTotalFormsRunning = 0;
        private string cmdLine = "";
        /// <summary>
        /// ThreadStatic gives each thread its own copy, so this records whether the current thread
        /// already holds Utils._mSincron. lockMutex skips the wait when it is set, and unlockMutex
        /// throws when it is not.
        /// </summary>
        [ThreadStatic] private static bool isMutexCtrlOn = false;
        public string s1 = "";
        public string sUserAgent = "";
        private string sSiteHeader = "B-SiteBaseName <V> D-DateLastVisit <V> C-LastCycleNo <V> I-IPAddress <V> H - Last HTTP response code <V> N - total detected pages <V> R - number of out links to specific domain sites <V> S - HTTP download Speed <V> L - last visited page no in pages file <V> TL - Total Out Links detected";
        public int nLinksPerFile = 1;
        public int nPagesPerFile = 1;
        public int nIndexEntriesPerFile = 1;
        /// <summary>
        /// Time of the last cycle restart in the form "yyyyMMdd HH:mm:ss", read from config and
        /// rewritten at each restart. When it is empty, the next restart measures from the current
        /// time and computes no speed.
        /// </summary>
        public string sCycleRestartTimeStamp = "";
        /// <summary>
        /// Sites browsed per hour over the last cycle, computed in restartSiteListFromBrowsed and
        /// shown in the status text by checkInIPToTable.
        /// </summary>
        public int nAverageSpeedBetweenCycles = 0;
        /// <summary>
        /// Count of dcSitesBrowsed at load and at the end of each writeSitesXML call. writeSitesXML
        /// returns the growth since then, and the restart uses it as the cycle's browsed total.
        /// </summary>
        private int nLastTotalSites = 0;
        private int nTotalSites = 0;
        /// <summary>
        /// Running count of DNS failures. getIPAddress resets it when the primary server answers
        /// and raises it when the primary fails; getIPAddressBySocketAll changes it only when the
        /// alternate server is the only one in use.
        /// </summary>
        public volatile int nDNSErrorsCount = 0;
        /// <summary>
        /// Raised by each check-out and lowered by each check-in, including a check-in for an IP
        /// that had no row.
        /// </summary>
        public volatile int nIPCheckOut = 0; //represents the number of threads using ip's for browsing
        public string sDNSAlternateServerIP = "";
        public string sDNSServerIP = "";
        public bool bOnlyAlternateDNSServer = false;
        public bool bRestartBrowseAll = true;
        public bool bRetryNoResponse = true;
        public bool bSortSitesOnRestart = true;
        public bool bNotSpecificDomainAgain = false;
        public bool bSubdomainsAgain = true;
        public bool bArchiveOnRestartSites = true;
        public double dTotalTimeXML = 0;
        public double dTotalTimeUI = 0;
        public bool bUseIPFromFile = false;
        /// <summary>
        /// Number of IPs served side by side in the round robin of sortMethodBiggestFirst. It is
        /// parsed from textBoxSortedByIP only during load, so later edits to that box have no
        /// effect.
        /// </summary>
        private int nQueueCapacity = 0;

        /// <summary>
        /// Two characters sent as the 16-bit DNS transaction ID, built once by
        /// initDNSTransactionID. A reply whose first two bytes differ from the sent ones is
        /// rejected.
        /// </summary>
        public string DNSTransactionID = "";
        public int nTransactionID1 = 0;
        public int nTransactionID2 = 0;
        public string sUserAgentID = "";
        private byte[] aSaltBytes = new byte[8];
        /// <summary>
        /// Prefix material for getSaltedHash, set during load from aSaltBytes.
        /// </summary>
        public string sSalt = "";
        /// <summary>
        /// Settings table. Every reader and writer uses its first row only, so XML_Config.xml must
        /// hold at least one row.
        /// </summary>
        public DataTable configDataTable = null;
        /// <summary>
        /// Cache of resolved addresses keyed by domain; filled by getIPAddressForDomain and saved
        /// by writeSitesXML.
        /// </summary>
        public DataTable multiSubDomainsTable = null;
        /// <summary>
        /// IPs recorded by addIPToNullResponse, one row per IP.
        /// </summary>
        public DataTable nullResponseTable = null;
        /// <summary>
        /// One row per IP, holding the form number that currently has the IP checked out (empty
        /// when free) and the time of last access. It is saved to XML_IPLastAccess.xml at load and
        /// at each restart.
        /// </summary>
        public DataTable IPTable = null;
        /// <summary>
        /// Sites still to be browsed. The other site dictionaries use the same lowercase keys, and
        /// the same structSites objects move between them by reference rather than as copies.
        /// </summary>
        public Dictionary<string, structSites> dcSites = null;
        public Dictionary<string, structSites> dcSitesBrowsed = null;
        public Dictionary<string, structSites> dcSitesBrowsedAll = null;
        public Dictionary<string, structSites> dcSitesErrors = null;
        public Dictionary<string, structSites> dcSitesNotSpecifiedDomain = null;
        public Dictionary<string, structSites> dcSitesNotToBrowse = null;
        /// <summary>
        /// Groups the four tables by name. Only deleteAppDataTable reads it back.
        /// </summary>
        public DataSet aDs = null;

        /// <summary>
        /// Current cycle from config. restartSiteListFromBrowsed advances it by one and wraps it to
        /// 0 after nMaxCycleNo.
        /// </summary>
        public int nCycleNo = 0;
        public int nMaxCycleNo = 0;
        /// <summary>
        /// Period of fresh DNS checks. bUseIPFromFile is false when nCycleNo is a multiple of this
        /// value; a value of 0 makes the modulo throw.
        /// </summary>
        public int nCheckDNSAtEach = 0;
        public DateTime tStart;
        public DateTime tStop;
        public TimeSpan tsDeltaTime;
        private LinkLabel linkLabelSupport;
        private GroupBox groupBox4;
        private CheckBox checkBoxNotSpecificDomain;
        private Button buttonStopAll;
        private Label label10;
        private CheckBox checkBoxArchive;
        private Button buttonInbound;
        private CheckBox checkBoxSubdomainsAgain;
        private Label label9;
        private Label label8;
        private CheckBox checkBoxSortOnRestart;
        private GroupBox groupBox3;
        private Label label7;
        private CheckBox checkBoxRetryNoResponse;
        private GroupBox groupBox2;
        private Label label6;
        private Label label5;
        private CheckBox checkBoxUseIPFromFile;
        private Label label4;
        private TextBox textBoxSortedByIP;
        private Button buttonSortByIP;
        private GroupBox groupBox1;
        private CheckBox checkBoxRestartBrowse;
        private Label label3;
        private CheckBox checkBoxOnlyAlternateDNS;
        private TextBox textBoxDNSAlternate;
        private Label label2;
        private Label labelDNSServer;
        private Label label1;
        private Label labelUrlBrowsed;
        private Button buttonNewBrowse;
        private System.ComponentModel.IContainer components = null;


        public ControlForm()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Keeps the command line so that the load handler can react to "-A" and each browse window
        /// receives the same text.
        /// </summary>
        public ControlForm(string cmndLine)
        {

            InitializeComponent();
            cmdLine = cmndLine;

        }

        /// <summary>
        /// Returns the SHA-1 of the reversed, trimmed salt followed by the trimmed input, as 40
        /// lowercase hex digits. Blank input, input longer than 2000 characters after trimming, and
        /// any exception all give "".
        /// </summary>
        public string getSaltedHash(string i)
        {
            try
            {
                i = i.Trim();
                if (i.Length == 0) return "";
                if (i.Length > 2000) return "";
                StringBuilder hashBuilder = new StringBuilder();
                byte[] saltBytes = System.Text.Encoding.ASCII.GetBytes(sSalt);
                // The salt bytes are reversed before use, so the prefix is sSalt backwards rather
                // than sSalt itself.
                System.Array.Reverse(saltBytes);
                SHA1 sha = SHA1.Create();
                string saltedInput = System.Text.Encoding.ASCII.GetString(saltBytes).Trim() + i;
                // The salt goes through ASCII, while the combined text is hashed as UTF-8, so
                // non-ASCII characters in the input keep their full encoding.
                byte[] hash = sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(saltedInput));
                for (int n = 0; n < hash.Length; n++)
                {
                    // "x2" writes each byte as two lowercase hex digits; for example, 10 becomes
                    // "0a".
                    hashBuilder.Append(hash[n].ToString("x2"));
                }
                return hashBuilder.ToString();
            }
            catch (Exception)
            {
                return "";
            }

        }
        private void ButtonNewBrowseClick(object sender, EventArgs e)
        {

            // The new window receives the current number, this form as shared owner, and the
            // command line. The counter is raised only after Show, so two windows never get the
            // same number.
            MainForm x = new MainForm(nFormNumber, this, cmdLine);
            x.Show(this);
            nFormNumber++;
        }
        /// <summary>
        /// Runs only while the ID is empty, so later calls keep the first values. Random.Next(65,
        /// 90) excludes 90, so each code lies in 65..89 ('A'..'Y'). Example: 72 and 80 give
        /// DNSTransactionID "HP", sUserAgentID "7280" and a user agent ending in " 7280".
        /// </summary>
        public void initDNSTransactionID()
        {
            if (DNSTransactionID == "")
            {
                byte[] transactionID = new byte[2];
                Random TransactionId = new Random();
                nTransactionID1 = TransactionId.Next(65, 90);
                nTransactionID2 = TransactionId.Next(65, 90);
                DNSTransactionID = Convert.ToChar(nTransactionID1).ToString() + Convert.ToChar(nTransactionID2).ToString();
                // An int plus a string concatenates as text rather than adding numbers, so 72 and
                // 80 give "7280", not 152.
                sUserAgentID = nTransactionID1 + nTransactionID2.ToString();
                sUserAgent = "Compatible browsers .NET CLR 4.0 C " + sUserAgentID;
            }
        }
        /// <summary>
        /// Blocks on the shared mutex unless this thread already holds it. Nested lock calls on one
        /// thread therefore wait only once, and the first unlockMutex releases it.
        /// </summary>
        public void lockMutex(string sCodeLocation)
        {
            if (!isMutexCtrlOn)
            {
                Utils._mSincron.WaitOne();
                isMutexCtrlOn = true;
            }

        }
        /// <summary>
        /// Releases the mutex only when this thread's flag shows it holds it; releasing it without
        /// holding it throws with the caller's location text.
        /// </summary>
        public void unlockMutex(string sCodeLocation)
        {

            tStart = System.DateTime.Now;
            if (isMutexCtrlOn)
            {
                Utils._mSincron.ReleaseMutex();
                isMutexCtrlOn = false;
            }
            else
                throw new Exception("Control Form Try to release unlocked mutex / " + sCodeLocation);
        }
        /// <summary>
        /// Closing is cancelled while any browse window is counted as running. Otherwise the
        /// in-memory data is dropped and the shared log writer is closed and cleared.
        /// </summary>
        private void ControlFormFormClosing(object sender, FormClosingEventArgs e)
        {
            if (nTotalFormsRunning > 0)
            {
                Info.Dsp("Please stop the running browse forms first", "Control", this, true);
                e.Cancel = true;
            }
            else
            {
                deleteAppDataTable();
                deleteAppDictionaries();
                if (Utils.swLog != null)
                {
                    Utils.swLog.Close();
                    Utils.swLog = null;
                }
            }

        }
        private void ControlFormLoad(object sender, EventArgs e)
        {
            try
            {
                // Every later file path is built under this Files folder next to the executable.
                Utils.sRootFolder = Application.StartupPath.ToString() + "\\Files\\";
                nFormNumber = 1;
                nTotalFormsRunning = 0;
                // Must exist before the steps below. Setting textBoxDNSAlternate.Text and
                // checkBoxOnlyAlternateDNS.Checked fires their change handlers, and those handlers
                // call lockMutex to save config.
                Utils._mSincron = new Mutex();

                // readXMLData clears and fills these objects, so they must be created first.
                createAppDataTable();
                createAppDictionaries();

                readXMLData();
                // Utils.bDebug comes from config, so this check works only after readXMLData.
                if (Utils.bDebug) this.Text = this.Text + " (Debug)";
                sDNSServerIP = getFirstDNSAddress();
                labelDNSServer.Text = sDNSServerIP;
                // Assigning Text raises TextBoxDNSAlternateTextChanged, which writes
                // XML_Config.xml when the text is not blank. Assigning Checked raises its handler
                // only when the value actually changes.
                textBoxDNSAlternate.Text = sDNSAlternateServerIP;
                checkBoxOnlyAlternateDNS.Checked = bOnlyAlternateDNSServer;
                // Reads the values back from the controls, so the fields hold the trimmed text and
                // state the user sees.
                sDNSAlternateServerIP = textBoxDNSAlternate.Text.ToString().Trim();
                bOnlyAlternateDNSServer = checkBoxOnlyAlternateDNS.Checked;
                bRestartBrowseAll = checkBoxRestartBrowse.Checked;
                //neww ipp's to be verified at thiss cyccle 
                if (nCycleNo % nCheckDNSAtEach == 0)
                    bUseIPFromFile = false;
                else
                    bUseIPFromFile = true;
                // Example: with a period of 5, cycle 10 gives 0 and false, so IPs are resolved
                // again; cycle 7 gives true.
                checkBoxUseIPFromFile.Checked = bUseIPFromFile;
                bRetryNoResponse = checkBoxRetryNoResponse.Checked;

                bNotSpecificDomainAgain = checkBoxNotSpecificDomain.Checked;
                bSubdomainsAgain = checkBoxSubdomainsAgain.Checked;
                bArchiveOnRestartSites = checkBoxArchive.Checked;
                bSortSitesOnRestart = checkBoxSortOnRestart.Checked;
                // A non-numeric value throws here; the catch below shows the error and exits the
                // application.
                nQueueCapacity = int.Parse(textBoxSortedByIP.Text.ToString().ToLower());

                initDNSTransactionID();

                // The fixed salt bytes are converted back into sSalt, which getSaltedHash later
                // reverses.
                aSaltBytes = System.Text.Encoding.ASCII.GetBytes("SALT_PLACEHOLDER");

                sSalt = System.Text.Encoding.ASCII.GetString(aSaltBytes);
                // Lets pending UI messages run so the form paints before a browse window may be
                // opened automatically.
                System.Windows.Forms.Application.DoEvents();
                // With "-A", the first browse window starts as if New Browse had been pressed.
                if (cmdLine == "-A")
                {
                    ButtonNewBrowseClick (this, null); 
                }
                

            }
            catch (Exception ex)
            {
                // Any load failure, such as missing config or a bad line in a site file, shows the
                // message and stack trace and ends the application.
                MessageBox.Show(ex.Message + ex.StackTrace);
                Application.Exit();
            }

        }
        /// <summary>
        /// Loads the settings and every site list from disk into the objects made by
        /// createAppDataTable and createAppDictionaries, then clears leftover reservations.
        /// </summary>
        public void readXMLData()
        {
            configDataTable.Rows.Clear();
            // The table's schema already exists, so ReadXml fills the typed columns; the numeric
            // settings arrive as strings and are parsed below.
            configDataTable.ReadXml(Utils.getFolderForFile("", "Config") + "XML_Config.xml");

            // The first row is the only one used; an empty config makes this throw, and the load
            // handler exits.
            DataRow aDataTableRow = configDataTable.Rows[0];
            nCycleNo = int.Parse(aDataTableRow["CycleNo"].ToString());
            nMaxCycleNo = int.Parse(aDataTableRow["MaxCycleNo"].ToString());
            nCheckDNSAtEach = int.Parse(aDataTableRow["CheckDNSAtEach"].ToString());
            nLinksPerFile = int.Parse(aDataTableRow["LinksPerFile"].ToString());
            nPagesPerFile = int.Parse(aDataTableRow["PagesPerFile"].ToString());
            nIndexEntriesPerFile = int.Parse(aDataTableRow["IndexEntriesPerFile"].ToString());
            sCycleRestartTimeStamp = aDataTableRow["CycleRestartTimeStamp"].ToString();
            sDNSAlternateServerIP = aDataTableRow["AlternateDNSServer"].ToString();
            bOnlyAlternateDNSServer = Convert.ToBoolean(aDataTableRow["UseOnlyAlternateDNSServer"]);
            // Sets the shared debug flag that updateTextUrlBrowsed and the load handler check.
            Utils.bDebug = Convert.ToBoolean(aDataTableRow["Debug"]);

            FileInfo aFileSites = new System.IO.FileInfo(Utils.getFolderForFile("", "Sites") + "T_Sites.txt");
            FileInfo aFileSitesBrowsed = new System.IO.FileInfo(Utils.getFolderForFile("", "Sites") + "T_Sites_Browsed.txt");
            FileInfo aFileSitesBrowsedAll = new System.IO.FileInfo(Utils.getFolderForFile("", "Sites") + "T_Sites_BrowsedAll.txt");
            FileInfo aFileSitesErrors = new System.IO.FileInfo(Utils.getFolderForFile("", "Sites") + "T_Sites_Errors.txt");
            FileInfo aFileSitesNotToBrowse = new System.IO.FileInfo(Utils.getFolderForFile("", "Sites") + "T_Sites_NotToBrowse.txt");
            FileInfo aFileIPAccess = new System.IO.FileInfo(Utils.getFolderForFile("", "IP") + "XML_IPLastAccess.xml");

            // Each dictionary is cleared and then filled only if its file exists, so a missing
            // file leaves an empty list rather than an error.
            dcSites.Clear();
            if (aFileSites.Exists)
                DDAppReadText(ref dcSites, Utils.getFolderForFile("", "Sites") + "T_Sites.txt");

            dcSitesBrowsed.Clear();
            if (aFileSitesBrowsed.Exists)
                DDAppReadText(ref dcSitesBrowsed, Utils.getFolderForFile("", "Sites") + "T_Sites_Browsed.txt");
            // Marks the starting point for the growth that writeSitesXML returns next time.
            nLastTotalSites = dcSitesBrowsed.Count;

            dcSitesBrowsedAll.Clear();
            if (aFileSitesBrowsedAll.Exists)
                DDAppReadText(ref dcSitesBrowsedAll, Utils.getFolderForFile("", "Sites") + "T_Sites_BrowsedAll.txt");

            dcSitesErrors.Clear();
            if (aFileSitesErrors.Exists)
                DDAppReadText(ref dcSitesErrors, Utils.getFolderForFile("", "Sites") + "T_Sites_Errors.txt");

            // dcSitesNotToBrowse is loaded here but never written back, so its file is only ever
            // edited outside the program.
            dcSitesNotToBrowse.Clear();
            if (aFileSitesNotToBrowse.Exists)
                DDAppReadText(ref dcSitesNotToBrowse, Utils.getFolderForFile("", "Sites") + "T_Sites_NotToBrowse.txt");

            // Both the rows and any previous content are discarded before the saved reservations
            // are read.
            IPTable.Clear();
            if (aFileIPAccess.Exists)
                IPTable.ReadXml(Utils.getFolderForFile("", "IP") + "XML_IPLastAccess.xml");
            // Both resets clear reservation marks left by a previous run, so no IP or site counts
            // as taken when browsing starts.
            resetIPTableFormNumber();
            resetSitesTableReservedCounter();

        }
        /// <summary>
        /// Builds the in-memory schema that readXMLData and the XML writers depend on. Column names
        /// must match the element names in the XML files.
        /// </summary>
        private void createAppDataTable()
        {
            aDs = new DataSet();
            aDs.DataSetName = "Tables";

            configDataTable = new DataTable("Config");
            DataColumn CycleNo = new DataColumn("CycleNo", typeof(System.String));
            DataColumn MaxCycleNo = new DataColumn("MaxCycleNo", typeof(System.String));
            DataColumn CheckDNSAtEach = new DataColumn("CheckDNSAtEach", typeof(System.String));
            DataColumn LinksPerFile = new DataColumn("LinksPerFile", typeof(System.String));
            DataColumn PagesPerFile = new DataColumn("PagesPerFile", typeof(System.String));
            DataColumn IndexEntriesPerFile = new DataColumn("IndexEntriesPerFile", typeof(System.String));
            DataColumn CycleRestartTimeStamp = new DataColumn("CycleRestartTimeStamp", typeof(System.String));
            DataColumn AlternateDNSServer = new DataColumn("AlternateDNSServer", typeof(System.String));
            DataColumn UseOnlyAlternateDNSServer = new DataColumn("UseOnlyAlternateDNSServer", typeof(System.Boolean));
            DataColumn AppDebug = new DataColumn("Debug", typeof(System.Boolean));

            // The numeric settings are stored as strings and parsed in readXMLData. Only the two
            // flags are typed Boolean, which is why readXMLData converts them with
            // Convert.ToBoolean.
            configDataTable.Columns.AddRange(new DataColumn[] { CycleNo
                                                         , MaxCycleNo
                                                         , CheckDNSAtEach
                                                         , LinksPerFile
                                                         , PagesPerFile
                                                         , IndexEntriesPerFile
                                                         , CycleRestartTimeStamp
                                                         , AlternateDNSServer
                                                         , UseOnlyAlternateDNSServer
                                                         , AppDebug});

            aDs.Tables.Add(configDataTable);

            multiSubDomainsTable = new DataTable("Domains");
            DataColumn Domain = new DataColumn("Domain", typeof(System.String));
            DataColumn Subdomain = new DataColumn("Subdomain", typeof(System.String));
            DataColumn IP = new DataColumn("IP", typeof(System.String));

            multiSubDomainsTable.Columns.AddRange(new DataColumn[] { Domain
                                                         , Subdomain
                                                         , IP
                                                        });

            // The key on Domain makes Rows.Find in getIPAddressForDomain work. Adding a second row
            // for the same domain would throw a ConstraintException, so that method looks up a
            // domain before it adds it.
            multiSubDomainsTable.PrimaryKey = new DataColumn[] { Domain};

            aDs.Tables.Add(multiSubDomainsTable);

            nullResponseTable = new DataTable("NullResponse");

            DataColumn UrlNullResponseColumn = new DataColumn("Url", typeof(System.String));
            DataColumn IPNullResponseColumn = new DataColumn("IP", typeof(System.String));

            nullResponseTable.Columns.AddRange(new DataColumn[] { UrlNullResponseColumn
                                                         , IPNullResponseColumn
                                                        });
            // Keyed on IP, so each IP keeps only the first URL recorded for it.
            nullResponseTable.PrimaryKey = new DataColumn[] { IPNullResponseColumn };

            aDs.Tables.Add(nullResponseTable);

            IPTable = new DataTable("IPTable");

            DataColumn UrlColumn = new DataColumn("Url", typeof(System.String));
            DataColumn IPColumn = new DataColumn("IP", typeof(System.String));
            DataColumn DateLastAccessColumn = new DataColumn("DateLastAccess", typeof(System.String));
            DataColumn IdColumn = new DataColumn("Id", typeof(System.Int32));
            DataColumn FormNumberColumn = new DataColumn("FormNumber", typeof(System.String));

            // Id numbers rows as they are added; rows are looked up by IP and never by Id.
            IdColumn.AutoIncrement = true;
            IPTable.Columns.AddRange(new DataColumn[] { UrlColumn
                                                         , IPColumn
                                                         , DateLastAccessColumn
                                                         , IdColumn
                                                         , FormNumberColumn
                                                        });

            // The key on IP lets check-out and check-in find rows with Rows.Find. Check-in adds a
            // row only when Find returns null, so keys stay unique.
            IPTable.PrimaryKey = new DataColumn[] { IPColumn };

            aDs.Tables.Add(IPTable);

        }

        /// <summary>
        /// Used only by the closing handler, after every browse window has stopped. It detaches the
        /// tables, drops the data set and forces a garbage collection.
        /// </summary>
        private void deleteAppDataTable()
        {
            if (aDs == null) return;
            for (int i = 0; i < aDs.Tables.Count; i++)
            {
                aDs.Tables.RemoveAt(i);
            }
            aDs = null;
            GC.Collect();
        }
        /// <summary>
        /// The capacities only reserve space up front; each dictionary still grows past its
        /// starting size.
        /// </summary>
        private void createAppDictionaries()
        {
            dcSites = new Dictionary<string, structSites>(400000); //sites that remained
            dcSitesBrowsed = new Dictionary<string, structSites>(100000); //sites browsed at this cycle
            dcSitesBrowsedAll = new Dictionary<string, structSites>(70000); //all sites browsed
            dcSitesErrors = new Dictionary<string, structSites>(300000); //sites with browse errors
            dcSitesNotSpecifiedDomain = new Dictionary<string, structSites>(200000); //not used !!!
            dcSitesNotToBrowse = new Dictionary<string, structSites>(100);
        }
        /// <summary>
        /// Clears and releases every site dictionary; when all six are already null it returns at
        /// once.
        /// </summary>
        private void deleteAppDictionaries()
        {
            tStart = System.DateTime.Now;
            if (dcSites == null
                && dcSitesBrowsed == null
                && dcSitesBrowsedAll == null
                && dcSitesErrors == null
                && dcSitesNotSpecifiedDomain == null
                && dcSitesNotToBrowse == null) return;

            if (dcSites != null)
            {
                dcSites.Clear();
                dcSites = null;
            }
            if (dcSitesBrowsed != null)
            {
                dcSitesBrowsed.Clear();
                dcSitesBrowsed = null;
            }
            if (dcSitesBrowsedAll != null)
            {
                dcSitesBrowsedAll.Clear();
                dcSitesBrowsedAll = null;
            }
            if (dcSitesErrors != null)
            {
                dcSitesErrors.Clear();
                dcSitesErrors = null;
            }
            if (dcSitesNotSpecifiedDomain != null)
            {
                dcSitesNotSpecifiedDomain.Clear();
                dcSitesNotSpecifiedDomain = null;
            }
            if (dcSitesNotToBrowse != null)
            {
                dcSitesNotToBrowse.Clear();
                dcSitesNotToBrowse = null;
            }
        }

        /// <summary>
        /// A class, not a struct, so a dictionary holds a reference. Changing C through one
        /// dictionary or a filtered copy changes the same object wherever else it is stored.
        /// </summary>
        public class structSites
        {
            public string D;//LastDateVisited;
            public int C;//backed up cycle no ;
            public string I;//IPAddress;
            public int H;//LastHTTPCode;
            public int N;//TotalPages;
            public int R;//OutLinks to specific domain;
            public double S;//Speed;
            public int L;//LastPage downloaded from pages;
            public int TL; // Total Links Detected

            /// <summary>
            /// H and L start at -1, meaning no HTTP code and no page yet; getFieldsAsString writes
            /// them as "-1".
            /// </summary>
            public structSites()
            {
                D = "";//LastDateVisited;
                C = 0;//backed up cycle no ;
                I = "";//IPAddress;
                H = -1;//LastHTTPCode;
                N = 0;//TotalPages;
                R = 0;//OutLinks to specific domain;
                S = 0;//Speed;
                L = -1;//LastPage downloaded from pages;
                TL = 0; //Total Links detected
            }
            /// <summary>
            /// Token 0 is the site name and is ignored here; tokens 1 to 9 set D, C, I, H, N, R, S,
            /// L and TL in that order. A shorter array leaves the later fields unchanged. Example:
            /// "name&lt;V&gt;&lt;V&gt;3&lt;V&gt;ip" gives four tokens, so D="", C=3, I="ip" and the
            /// rest keep their values.
            /// </summary>
            public void SetFieldsFromArray(ref string[] sTokens)
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name + "1");
                int nElt = 0;

                if (sTokens == null) return;
                nElt = sTokens.Length;

                if (nElt >= 2) D = sTokens[1].Trim();
                // Int32.Parse throws on an empty or non-numeric token. DDAppReadText catches this
                // and rethrows with the file, line number and line text.
                if (nElt >= 3) C = Int32.Parse(sTokens[2].Trim());
                if (nElt >= 4) I = sTokens[3].Trim();
                if (nElt >= 5) H = Int32.Parse(sTokens[4].Trim());
                if (nElt >= 6) N = Int32.Parse(sTokens[5].Trim());
                if (nElt >= 7) R = Int32.Parse(sTokens[6].Trim());
                if (nElt >= 8) S = Convert.ToDouble(sTokens[7].Trim());
                if (nElt >= 9) L = Convert.ToInt32(sTokens[8].Trim());
                if (nElt >= 10) TL = Convert.ToInt32(sTokens[9].Trim());

                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name + "1");
            }
            /// <summary>
            /// Builds the line that SetFieldsFromArray reads back: the name and the nine fields
            /// joined by "&lt;V&gt;". Example: a fresh object gives
            /// "name&lt;V&gt;&lt;V&gt;0&lt;V&gt;&lt;V&gt;-1&lt;V&gt;0&lt;V&gt;0&lt;V&gt;0.00&lt;V&gt;-1&lt;V&gt;0".
            /// </summary>
            public string getFieldsAsString(string sSiteName)
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name + "3");
                string sLine = "";

                sLine = sSiteName + "<V>";
                // A null or empty D leaves that field empty, so the field count stays at ten
                // either way.
                if (D != "" && D != null) sLine = sLine + D.ToString() + "<V>"; else sLine = sLine + "<V>";
                sLine = sLine + C.ToString() + "<V>";
                if (I != null) sLine = sLine + I.ToString() + "<V>"; else sLine = sLine + "<V>";
                if (H != -1) sLine = sLine + H.ToString() + "<V>"; else sLine = sLine + "-1<V>";
                if (N != -1) sLine = sLine + N.ToString() + "<V>"; else sLine = sLine + "-1<V>";
                if (R != -1) sLine = sLine + R.ToString() + "<V>"; else sLine = sLine + "-1<V>";
                if (S != -1) sLine = sLine + S.ToString("0.00") + "<V>"; else sLine = sLine + "-1<V>";
                if (L != -1) sLine = sLine + L.ToString() + "<V>"; else sLine = sLine + "-1<V>";
                if (TL != -1) sLine = sLine + TL.ToString() + ""; else sLine = sLine + "-1";

                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name + "3");
                return sLine;
            }

        }

        
        private void DDAppReadText(ref Dictionary<string, structSites> dcObject, string sFilePath)
        {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                int nLine = 0;
                string sLine = "";
                FileInfo theSourceFile;
                StreamReader aReader = null;

                try
                {
                    theSourceFile = new System.IO.FileInfo(sFilePath);
                    if (!theSourceFile.Exists) return;

                    aReader = new StreamReader(sFilePath);
                    while (!aReader.EndOfStream)
                    {
                        sLine = aReader.ReadLine().Trim();
                        nLine++;
                        if (nLine == 1)
                        {
                        }
                        else
                        {
                            if (sLine == "") continue;
                            string[] sTokens = sLine.Split(new string[] { "<V>" }, StringSplitOptions.None);
                            structSites ssSite1 = new structSites();
                            ssSite1.SetFieldsFromArray(ref sTokens);
                            // For a well-formed name, the site's own LS_<name>_S.txt in its Pages
                            // folder is read next and overrides the values from the list line,
                            // because updateSiteListElement writes the newest values there.
                            if (checkBaseNameFormat(sTokens[0].Trim().ToLower()))
                                DDAppReadSiteFromFolder(ref ssSite1, Utils.getFolderForFile(sTokens[0].Trim().ToLower(), "Pages") + "LS_" + sTokens[0].Trim().ToLower() + "_S.txt");
                            // Add throws on a repeated name, so a duplicate line stops the load
                            // with the file and line reported.
                            dcObject.Add(sTokens[0].Trim().ToLower(), ssSite1);
                        }
                    }
                    aReader.Close();
                }
                catch (Exception ex)
                {
                    if (aReader != null) aReader.Close();
                    // The rethrown message carries the path, line number and line text; the load
                    // handler shows this text and exits.
                    throw new Exception("[ In File " + sFilePath + " Line " + nLine + " not ok: " + sLine + " ] " + ex.Message + " " + ex.StackTrace);
                }
            }
            finally
            {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
        /// <summary>
        /// Reads one site's own file into the given object. Every data line overwrites the fields
        /// it contains, so the last line wins, and a missing file leaves the object unchanged.
        /// </summary>
        private void DDAppReadSiteFromFolder(ref structSites dcObject, string sFilePath)
        {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                int nElt = 0;
                int nLine = 0;
                string sLine = "";
                FileInfo theSourceFile;
                StreamReader aReader = null;
                try
                {
                    theSourceFile = new System.IO.FileInfo(sFilePath);
                    if (!theSourceFile.Exists) return;

                    aReader = new StreamReader(sFilePath);
                    while (!aReader.EndOfStream)
                    {
                        sLine = aReader.ReadLine().Trim();
                        nLine++;
                        if (nLine == 1)
                        {
                        }
                        else
                        {
                            if (sLine == "") continue;
                            string[] sTokens = sLine.Split(new string[] { "<V>" }, StringSplitOptions.None);
                            nElt = sTokens.Length;
                            dcObject.SetFieldsFromArray(ref sTokens);
                        }
                    }
                    aReader.Close();
                }
                catch (Exception ex)
                {
                    if (aReader != null) aReader.Close();
                    throw new Exception("[ In File " + sFilePath + " Line " + nLine + " not ok: " + sLine + " ] " + ex.Message + " " + ex.StackTrace);
                }
            }

            finally
            {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
        /// <summary>
        /// Overwrites the file with the header and one getFieldsAsString line per entry, in the
        /// dictionary's enumeration order. For the sorted list, that order is the browse order.
        /// </summary>
        public void DDAppWriteText(Dictionary<string, structSites> dcObject, string sFilePath)
        {
            StreamWriter OutputFile = null;
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                OutputFile = new System.IO.StreamWriter(sFilePath);

                string sLine = sSiteHeader;
                OutputFile.WriteLine(sLine);
                structSites aSite;
                foreach (string item in dcObject.Keys)
                {
                    aSite = dcObject[item];
                    sLine = aSite.getFieldsAsString(item.ToString());
                    OutputFile.WriteLine(sLine);
                }
                OutputFile.Close();
            }

            finally
            {
                // Also runs after the normal Close. Closing an already closed writer has no
                // further effect, and this call still releases the file if a write failed.
                if (OutputFile != null) OutputFile.Close();
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
        /// <summary>
        /// Rewrites a single site's file with the header and its one line; this is the file
        /// DDAppReadText later uses to override the list values.
        /// </summary>
        public void DDAppWriteSiteFromFolder(structSites dcObject, string sSiteName, string sFilePath)
        {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                StreamWriter OutputFile = new System.IO.StreamWriter(sFilePath);

                string sLine = sSiteHeader;
                OutputFile.WriteLine(sLine);

                sLine = dcObject.getFieldsAsString(sSiteName.ToString());
                OutputFile.WriteLine(sLine);


                OutputFile.Close();

            }

            finally
            {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);

            }
        }
        /// <summary>
        /// Writes "ip&lt;V&gt;count" lines, used by sortMethodBiggestFirst to record how many sites
        /// each IP has.
        /// </summary>
        public void DDAppWriteText(Dictionary<string, int> dcObject, string sFilePath)
        {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                StreamWriter OutputFile = new System.IO.StreamWriter(sFilePath);

                string sLine = "I-IP Address <V> C-Count ";
                OutputFile.WriteLine(sLine);
                foreach (string item in dcObject.Keys)
                {
                    sLine = item.ToString() + "<V>" + dcObject[item].ToString();
                    OutputFile.WriteLine(sLine);
                }
                OutputFile.Close();
            }

            finally
            {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);

            }
        }
        
        /// <summary>
        /// Returns a new dictionary holding the entries whose C equals the given code. The values
        /// are the same objects, so callers that change C on a result change the source entry too.
        /// </summary>
        public Dictionary<string, structSites> DDAppFilterStructSites(ref Dictionary<string, structSites> dcSourceSites, int nCycleNo)
        {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                structSites aSite;
                Dictionary<string, structSites> dcOut = new Dictionary<string, structSites>();
                foreach (string item in dcSourceSites.Keys)
                {
                    aSite = dcSourceSites[item];
                    if (aSite.C == nCycleNo) dcOut.Add(item, aSite);
                }
                return dcOut;
            }

            finally
            {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }

        }

        /// <summary>
        /// Returns the last `length` characters, or the whole string when it is shorter. Example:
        /// ("abc.ro", 3) gives ".ro"; an empty input gives "".
        /// </summary>
        public string RightString(string sSourceString, int length)
        {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                string sOkString = "";
                if (sSourceString.Length > 0)
                {
                    if (sSourceString.Length >= length)
                        sOkString = sSourceString.Substring(sSourceString.Length - length, length);
                    else
                        sOkString = sSourceString.Substring(0, sSourceString.Length);
                }
                return sOkString;
            }
            finally
            {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
        /// <summary>
        /// A site is blocked when any list key is a suffix of its lowercase name. The key "bad.ro"
        /// matches "bad.ro" and "x.bad.ro", and also "notbad.ro", because no dot boundary is
        /// required.
        /// </summary>
        public bool checkSiteInNotToBrowseList(string siteBaseName)
        {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                foreach (string item in dcSitesNotToBrowse.Keys)
                {
                    if (RightString(siteBaseName.ToLower(), item.Length) == item.ToLower()) return true;
                }
                return false;
            }
            finally
            {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }

        }
        /// <summary>
        /// Runs the end-of-cycle steps in a fixed order: save, archive, advance the cycle, record
        /// speed and config, then move sites back into dcSites. After that it writes again,
        /// optionally sorts, rotates the log and decides whether to stop. Any exception shows the
        /// error and exits the application.
        /// </summary>
        public bool restartSiteListFromBrowsed( int nFormNumber)
        {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                int nSites;
                Dictionary<string, structSites> dcObj = null;
                structSites dcSite;
                System.Threading.Thread.Sleep(500);
                // Saves the current lists before the archive copies below and updates
                // nLastTotalSites, which the speed calculation uses as the cycle's browsed count.
                writeSitesXML();
                if (bArchiveOnRestartSites)
                {
                    updateTextUrlBrowsed(nFormNumber.ToString() + " / Start backup files");
                    FileInfo theSourceFile = new System.IO.FileInfo(Utils.getFolderForFile("", "Sites") + "T_Sites.txt");
                    FileInfo theSourceFile1 = new System.IO.FileInfo(Utils.getFolderForFile("", "Sites") + "T_Sites_Browsed.txt");
                    FileInfo theSourceFile2 = new System.IO.FileInfo(Utils.getFolderForFile("", "Sites") + "T_Sites_BrowsedAll.txt");
                    FileInfo theSourceFile3 = new System.IO.FileInfo(Utils.getFolderForFile("", "Sites") + "T_Sites_Errors.txt");
                    if (theSourceFile.Exists)
                        theSourceFile.CopyTo(Utils.getFolderForFile("", "Archive") + "T_Sites_" + System.DateTime.Now.ToString("yyyyMMddHHmmss") + "_.txt");
                    if (theSourceFile1.Exists)
                        theSourceFile1.CopyTo(Utils.getFolderForFile("", "Archive") + "T_Sites_Browsed_" + System.DateTime.Now.ToString("yyyyMMddHHmmss") + "_.txt");
                    if (theSourceFile2.Exists)
                        theSourceFile2.CopyTo(Utils.getFolderForFile("", "Archive") + "T_Sites_BrowsedAll_" + System.DateTime.Now.ToString("yyyyMMddHHmmss") + "_.txt");
                    if (theSourceFile3.Exists)
                        theSourceFile3.CopyTo(Utils.getFolderForFile("", "Archive") + "T_Sites_Errors_" + System.DateTime.Now.ToString("yyyyMMddHHmmss") + "_.txt");


                }
                // Persists IP reservations and last access times so that the next run can read
                // them back.
                IPTable.WriteXml(Utils.getFolderForFile("", "IP") + "XML_IPLastAccess.xml");
                updateTextUrlBrowsed(nFormNumber.ToString() + " / Increment or restart cycle no");
                // Example with nMaxCycleNo 3: cycle 1 becomes 2, and cycle 3 becomes 0, which also
                // sets the stop flag.
                if (nCycleNo == nMaxCycleNo) nCycleNo = 0; else nCycleNo = nCycleNo + 1;
                if (nCycleNo == 0)
                {
                    _bStopAll = true;
                }

                String sNow = sCycleRestartTimeStamp;
                nAverageSpeedBetweenCycles = 0;
                CultureInfo provider = CultureInfo.InvariantCulture;
                // With no stored timestamp, the start is the current time; the elapsed time is
                // then about zero and the speed stays 0.
                if (sNow == "") sNow = System.DateTime.Now.ToString("yyyyMMdd HH:mm:ss");
                tStart = System.DateTime.ParseExact(sNow, "yyyyMMdd HH:mm:ss", provider);
                tStop = System.DateTime.Now;
                tsDeltaTime = tStop - tStart;
                if ((int)tsDeltaTime.TotalSeconds > 0)
                {
                    // Sites per hour: for example, 1200 sites over 7200 seconds gives
                    // 1200*3600/7200 = 600. Integer division drops any fraction.
                    nAverageSpeedBetweenCycles = Convert.ToInt32((nLastTotalSites * 3600) / ((int)tsDeltaTime.TotalSeconds));
                }
                sNow = System.DateTime.Now.ToString("yyyyMMdd HH:mm:ss");
                sCycleRestartTimeStamp = sNow;
                DataRow aDataTableRow = configDataTable.Rows[0];
                aDataTableRow.BeginEdit();
                aDataTableRow["CycleNo"] = nCycleNo.ToString();
                aDataTableRow["CycleRestartTimeStamp"] = sNow;
                // AcceptChanges commits the edit, and WriteXml then saves the new cycle number and
                // timestamp.
                aDataTableRow.AcceptChanges();
                configDataTable.WriteXml(Utils.getFolderForFile("", "Config") + "XML_Config.xml");

                updateTextUrlBrowsed(nFormNumber.ToString() + " / Move browsed sites to sites to be browsed"); 
                // Browsed sites go back into the queue for the next cycle. A site already in
                // dcSites keeps its existing object there, and the browsed list is emptied either
                // way.
                foreach (string sKey in dcSitesBrowsed.Keys)
                {
                    if (dcSites.ContainsKey(sKey) == false)
                    {
                        dcSites.Add(sKey, dcSitesBrowsed[sKey]);
                    }
                }
                dcSitesBrowsed.Clear();

                // Only when the cycle wraps to 0 does the long-term browsed list go back into the
                // queue, so every site is browsed again in the new round.
                if (nCycleNo == 0)
                {
                    updateTextUrlBrowsed(nFormNumber.ToString() + " / Move browsed sites all to sites to be browsed"); 
                    foreach (string sKey in dcSitesBrowsedAll.Keys)
                    {
                        if (dcSites.ContainsKey(sKey) == false)
                        {
                            dcSites.Add(sKey, dcSitesBrowsedAll[sKey]);
                        }
                    }
                    dcSitesBrowsedAll.Clear();
                }

                // Error entries marked -800 are retried only at a wrap to 0 and only when the
                // retry option is on. Their C is reset to 0, and they leave the error list.
                if (bRetryNoResponse == true && nCycleNo == 0)
                {
                    updateTextUrlBrowsed(nFormNumber.ToString() + " / Take error sites that did not respond (-800)"); 
                    dcObj = null;
                    dcObj = DDAppFilterStructSites(ref dcSitesErrors, -800);
                    foreach (string sKey in dcObj.Keys)
                    {
                        if (dcSites.ContainsKey(sKey) == false)
                        {
                            dcSite = dcObj[sKey];
                            // This object is also the one still stored in dcSitesErrors, but it is
                            // removed from that list on the next lines.
                            dcSite.C = 0;
                            dcSites.Add(sKey, dcSite);
                            dcSitesErrors.Remove(sKey);
                        }
                    }
                }

                // Error entries marked -2 are requeued whenever the option is on, whatever the
                // cycle.
                if (bNotSpecificDomainAgain == true)
                {
                    updateTextUrlBrowsed(nFormNumber.ToString() + " / Take error sites that are not .ro (-2)"); 
                    dcObj = null;
                    dcObj = DDAppFilterStructSites(ref dcSitesErrors, -2);
                    foreach (string sKey in dcObj.Keys)
                    {
                        if (dcSites.ContainsKey(sKey) == false)
                        {
                            dcSite = dcObj[sKey];
                            dcSite.C = 0;
                            dcSites.Add(sKey, dcSite);
                            dcSitesErrors.Remove(sKey);
                        }
                    }
                }

                // Error entries marked -300 are requeued at every restart while the option is on,
                // which is its default.
                if (bSubdomainsAgain == true)
                {
                    updateTextUrlBrowsed(nFormNumber.ToString() + " / Take error sites that are subdomains (-300)"); 
                    dcObj = null;
                    dcObj = DDAppFilterStructSites(ref dcSitesErrors, -300);
                    foreach (string sKey in dcObj.Keys)
                    {
                        if (dcSites.ContainsKey(sKey) == false)
                        {
                            dcSite = dcObj[sKey];
                            dcSite.C = 0;
                            dcSites.Add(sKey, dcSite);
                            dcSitesErrors.Remove(sKey);
                        }
                    }
                }

                // At a wrap to 0, every queued site starts the new round with cycle 0.
                if (nCycleNo == 0)
                {
                    updateTextUrlBrowsed(nFormNumber.ToString() + " / Update cycle no for all if is 0"); 
                    foreach (string sKey in dcSites.Keys)
                    {
                        dcSites[sKey].C = 0;
                    }
                }
                updateTextUrlBrowsed(nFormNumber.ToString() + " / Write all data"); 
  
                writeSitesXML();
                nSites = dcSites.Count;
                // Sorting replaces dcSites with a new dictionary in browse order and writes it
                // again, so the count is read once more afterwards.
                if (bSortSitesOnRestart)
                {
                    updateTextUrlBrowsed(nFormNumber.ToString() + " / Sort sites"); 
                    sortMethodBiggestFirst();
                    nSites = dcSites.Count;
                    updateTextUrlBrowsed(nFormNumber.ToString() + " / Start write sites sorted restarted " + nSites.ToString()); 
                    writeSitesXML();
                }
                Utils.logMsg(nFormNumber.ToString() + " / Restart sites " + nSites.ToString());
                // The log writer is closed under the log lock before its file is copied and
                // deleted, so no write can hit the file while it moves.
                lock (Utils.sLogSinchro)
                {
                    if (Utils.swLog != null)
                    {
                        Utils.swLog.Close();
                        Utils.swLog = null;
                    }
                    FileInfo theSourceFile = new System.IO.FileInfo(Utils.getFolderForFile("", "Log") + "browseLog.txt");
                    if (theSourceFile.Exists)
                    {
                        theSourceFile.CopyTo(Utils.getFolderForFile("", "Archive") + "browseLog_" + System.DateTime.Now.ToString("yyyyMMddHHmmss") + "_.txt");
                        theSourceFile.Delete();
                        theSourceFile = null;
                        Utils.swLog = null;
                    }
                }
                Utils.logMsg(nFormNumber.ToString() + " / ---------------------------- New log -------------------------------------------");
                Utils.logMsg(nFormNumber.ToString() + " / Restart sites " + nSites.ToString() + " / Cycle " + nCycleNo.ToString());
                // Same rule as in the load handler: a new DNS check on every nCheckDNSAtEach-th
                // cycle. The check box is updated on the UI thread.
                if (nCycleNo % nCheckDNSAtEach == 0)
                    bUseIPFromFile = false;
                else
                    bUseIPFromFile = true;
                updateCheckBoxUseIPFormFile(bUseIPFromFile);

                GC.Collect();
                // Browsing stops at a wrap to 0 and when the queue is empty.
                if (nCycleNo == 0) _bStopAll = true;
                if (dcSites.Count == 0) _bStopAll = true;
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + " / StackTrace: " + ex.StackTrace.ToString());
                Application.Exit();
                return false;
            }
            finally
            {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }

        }
        /// <summary>
        /// The source must be "Sites" and the destination must be "SitesBrowsed", "SitesBrowsedAll"
        /// or "SitesErrors"; any other name leaves a variable null and the ContainsKey call throws.
        /// It returns false when the site is not queued.
        /// </summary>
        public bool moveSiteFromMainToBrowsedList(string sKey, string sourceDictionaryName, string destDictionaryName)
        {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                Dictionary<string, structSites> sourceDc = null;
                Dictionary<string, structSites> destDc = null;
                sKey = sKey.Trim().ToLower();

                if (sourceDictionaryName == "Sites") sourceDc = dcSites;

                if (destDictionaryName == "SitesBrowsed") destDc = dcSitesBrowsed;
                if (destDictionaryName == "SitesBrowsedAll") destDc = dcSitesBrowsedAll;
                if (destDictionaryName == "SitesErrors") destDc = dcSitesErrors;

                if (sourceDc.ContainsKey(sKey) == false)
                {
                    return false;
                }

                // An existing destination entry is replaced by the queued object, so the
                // destination always ends up with the latest values.
                if (destDc.ContainsKey(sKey) == false)
                {
                    destDc.Add(sKey, sourceDc[sKey]);
                }
                else
                {
                    destDc.Remove(sKey);
                    destDc.Add(sKey, sourceDc[sKey]);
                }

                sourceDc.Remove(sKey);
                sourceDc = null;
                destDc = null;
                return true;
            }
            finally
            {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
        /// <summary>
        /// Changes a queued site in place. A -1 argument (or an empty IP) keeps the old value,
        /// while the visit time D is always set to now. It returns whether the site is queued; with
        /// bOnlySearch set, it only reports this.
        /// </summary>
        public bool updateSiteListElement(string siteBaseName, bool bOnlySearch, int nCycle, string sIPAddress, int nLastHTTPCode, int nTotalPages, int nOutSpecificDomainLinks, double nSiteSpeed, int nLastPageBrowsed, int nTotalOutLinksDetected)
        {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                structSites aSite;
                bool bExists = false;
                bExists = false;
                siteBaseName = siteBaseName.Trim().ToLower();
                bExists = dcSites.ContainsKey(siteBaseName);
                if (bExists == true && bOnlySearch == false)
                {
                    aSite = dcSites[siteBaseName];
                    if (nCycle != -1) aSite.C = nCycle;
                    aSite.D = System.DateTime.Now.ToString("yyyyMMdd HH:mm:ss");
                    if (sIPAddress != null && sIPAddress != "")
                    {
                        aSite.I = sIPAddress;
                    }
                    if (nLastHTTPCode != -1) aSite.H = nLastHTTPCode;
                    if (nTotalPages != -1) aSite.N = nTotalPages;
                    if (nSiteSpeed != -1) aSite.S = nSiteSpeed;
                    if (nLastPageBrowsed != -1) aSite.L = nLastPageBrowsed;
                    if (nOutSpecificDomainLinks != -1) aSite.R = nOutSpecificDomainLinks;
                    if (nTotalOutLinksDetected != -1) aSite.TL = nTotalOutLinksDetected;
                    // Cycle codes -100 and -4 change memory only. Every other update also rewrites
                    // the site's own file, which DDAppReadText reads back at the next load.
                    if (nCycle != -100 && nCycle != -4)
                        DDAppWriteSiteFromFolder(aSite, siteBaseName, Utils.getFolderForFile(siteBaseName, "Pages") + "LS_" + siteBaseName + "_S.txt");
                    aSite = null;
                    return true;
                }
                if (bExists == true && bOnlySearch == true)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            finally
            {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
        /// <summary>
        /// Queues each linked site that is not blocked, not already in any site list, and
        /// well-formed, as a new entry with cycle 0. browsedSite only stops the call when it is
        /// empty.
        /// </summary>
        public void updateSitesList(string browsedSite, Dictionary<int, MainForm.structLinks> dcLinks)
        {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                if (browsedSite == "") return;
                browsedSite = (browsedSite.ToLower());

                structSites aSite;
                string sSite = "";
                MainForm.structLinks aLink;
                foreach (int item in dcLinks.Keys)
                {
                    aLink = dcLinks[item];
                    sSite = "";
                    sSite = aLink.O.ToString().Trim().ToLower().Replace("www.", "");
                    if (!checkSiteInNotToBrowseList(sSite))
                    {
                        // The site must be new to all five lists; dcSitesNotToBrowse is handled by
                        // the suffix test above.
                        if (!dcSites.ContainsKey(sSite) &&
                            !dcSitesBrowsed.ContainsKey(sSite) &&
                            !dcSitesBrowsedAll.ContainsKey(sSite) &&
                            !dcSitesErrors.ContainsKey(sSite) &&
                            !dcSitesNotSpecifiedDomain.ContainsKey(sSite))
                        {
                            // Malformed names are dropped here, so checkBaseNameFormat is the gate
                            // for everything that enters dcSites.
                            if (checkBaseNameFormat(sSite))
                            {
                                aSite = new structSites();
                                aSite.C = 0;
                                aSite.D = "";
                                aSite.I = "";
                                dcSites.Add(sSite, aSite);

                                aSite = null;
                            }
                        }
                    }
                }

            }


            finally
            {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }


        }

        public void writeXML(DataTable dTable, string sFilePathAndName)
        {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                dTable.WriteXml(sFilePathAndName);
            }
            finally
            {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Saves the four site lists and the domain cache, then returns how many sites
        /// dcSitesBrowsed gained since the previous call. Example: 100 last time and 130 now
        /// returns 30, and 130 becomes the new base.
        /// </summary>
        public int writeSitesXML()
        {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);

                int nDelta = 0;
                
                nTotalSites = dcSitesBrowsed.Count;
                nDelta = nTotalSites - nLastTotalSites;
                
                DDAppWriteText(dcSites, Utils.getFolderForFile("", "Sites") + "T_Sites.txt");
                DDAppWriteText(dcSitesBrowsed, Utils.getFolderForFile("", "Sites") + "T_Sites_Browsed.txt");
                DDAppWriteText(dcSitesBrowsedAll, Utils.getFolderForFile("", "Sites") + "T_Sites_BrowsedAll.txt");
                DDAppWriteText(dcSitesErrors, Utils.getFolderForFile("", "Sites") + "T_Sites_Errors.txt");
                
                // The resolved-domain cache is saved together with the site lists, so the next
                // load and later lookups can reuse known addresses.
                writeXML(multiSubDomainsTable, Utils.getFolderForFile("", "Domain") + "XML_MultiSubDomains.xml");

                nLastTotalSites = dcSitesBrowsed.Count;
                updateTextUrlBrowsed("Sites: Browsed " + nTotalSites.ToString() + "/ Sites " + dcSites.Count.ToString());


                return nDelta;
            }
            finally
            {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
        /// <summary>
        /// Ends a check-out. It frees the IP's row, stamps the access time and lowers nIPCheckOut.
        /// An IP with no row gets a new, already-free row, so this is also where IPs first enter
        /// the table. A blank IP returns without changing the counter.
        /// </summary>
        public void checkInIPToTable(string sIPAddress, string sBaseName, int nFormNumber)
        {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                if (sIPAddress == null || sIPAddress == "") return;
                DataRow aDataTableRow = IPTable.Rows.Find(sIPAddress);
                DateTime aDate = DateTime.Now;
                if (aDataTableRow != null)
                {
                    // A release by a form other than the holder is only logged; the row is freed
                    // anyway.
                    if (aDataTableRow["FormNumber"].ToString() != nFormNumber.ToString())
                    {
                        Utils.logMsg("IP Check In other than check in form: " + nFormNumber.ToString() + " / file last form " + aDataTableRow["FormNumber"].ToString() + " / " + sIPAddress + " / date " + aDate.ToString("yyyyMMdd HH:mm:ss") + " / site " + sBaseName);
                    }
                    aDataTableRow.BeginEdit();
                    aDataTableRow["FormNumber"] = "";
                    aDataTableRow["DateLastAccess"] = aDate.ToString("yyyyMMdd HH:mm:ss");
                    aDataTableRow.AcceptChanges();
                    aDataTableRow = null;
                    // Balances the increment in checkOutIPFromTable. That method raises the
                    // counter on both of its success paths, and this one lowers it on both of its
                    // paths.
                    nIPCheckOut--;
                    updateTextUrlBrowsed("Cycle " + nCycleNo.ToString() + " Sites Browsed " + dcSitesBrowsed.Count.ToString() + " remained " + dcSites.Count.ToString() + " errors " + dcSitesErrors.Count.ToString() + "\r\nAverage speed " + nAverageSpeedBetweenCycles.ToString() + " pages/hour");

                }
                else
                {
                    aDataTableRow = IPTable.NewRow();
                    aDataTableRow["Url"] = sBaseName;
                    if (sIPAddress != null) aDataTableRow["IP"] = sIPAddress; else aDataTableRow["IP"] = "";
                    aDataTableRow["DateLastAccess"] = aDate.ToString("yyyyMMdd HH:mm:ss");
                    aDataTableRow["FormNumber"] = "";
                    IPTable.Rows.Add(aDataTableRow);
                    aDataTableRow = null;
                    nIPCheckOut--;
                }
            }
            finally
            {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Reserves an IP for a form and returns its last access time. If another form holds the IP
        /// and bWithOverride is false, it sets bIsIPBusssy, returns the time and reserves nothing.
        /// An unknown IP returns 1900-01-01 and adds no row.
        /// </summary>
        public DateTime checkOutIPFromTable(string sIPAddress, string sBaseName, int nFormNumber, ref bool bIsIPBusssy, bool bWithOverride)
        {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                bIsIPBusssy = false;
                DataRow aDataTableRow;
                DateTime dtLastAccess;
                string sCheckOutFormNumber = "";
                if (sIPAddress == null) sIPAddress = "";
                // The 1900-01-01 value stands for "never accessed", returned for IPs not yet in
                // the table.
                DateTime aDate = System.DateTime.ParseExact("19000101 00:00:00", "yyyyMMdd HH:mm:ss", CultureInfo.InvariantCulture);
                aDataTableRow = IPTable.Rows.Find(sIPAddress);
                if (aDataTableRow != null)
                {
                    sCheckOutFormNumber = aDataTableRow["FormNumber"].ToString().Trim().ToLower();
                    dtLastAccess = System.DateTime.ParseExact(aDataTableRow["DateLastAccess"].ToString(), "yyyyMMdd HH:mm:ss", CultureInfo.InvariantCulture);
                    // A free row (empty form number) or one already held by this form can be
                    // taken; the busy path leaves nIPCheckOut unchanged.
                    if (sCheckOutFormNumber != "" && sCheckOutFormNumber != nFormNumber.ToString() && bWithOverride == false)
                    {
                        bIsIPBusssy = true;
                        aDataTableRow = null;
                        return dtLastAccess;
                    }
                    aDataTableRow.BeginEdit();
                    aDataTableRow["FormNumber"] = nFormNumber.ToString();
                    aDataTableRow.AcceptChanges();
                    aDataTableRow = null;
                    nIPCheckOut++;
                    return dtLastAccess;
                }
                else
                {
                    // The counter is raised even without a row; the matching checkInIPToTable
                    // creates the row and lowers the counter.
                    nIPCheckOut++;
                    return aDate;
                }
            }
            finally
            {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Marks every IP as free and saves the table, so reservations held when the previous run
        /// ended do not block this one.
        /// </summary>
        private void resetIPTableFormNumber()
        {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                DataRow aDataTableRow;
                for (int i = 0; i < IPTable.Rows.Count; i++)
                {
                    aDataTableRow = IPTable.Rows[i];
                    aDataTableRow.BeginEdit();
                    aDataTableRow["FormNumber"] = "";
                    aDataTableRow.AcceptChanges();
                }
                IPTable.WriteXml(Utils.getFolderForFile("", "IP") + "XML_IPLastAccess.xml");
            }
            finally
            {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
        /// <summary>
        /// Queue entries left with cycle -100 return to 0 at load.
        /// </summary>
        private void resetSitesTableReservedCounter()
        {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                foreach (string item in dcSites.Keys)
                {
                    if (dcSites[item].C == -100) dcSites[item].C = 0;
                }
            }
            finally
            {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
        /// <summary>
        /// Returns the cached address for the domain, or resolves sBaseName and caches the result
        /// under sDomainName. A failed lookup stores "-1", so later calls for that domain return
        /// "-1" without asking DNS again.
        /// </summary>
        public string getIPAddressForDomain(string sDomainName, string sBaseName, int nFormNumber)
        {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                DataRow aDataTableRow;
                string sIPa = "-1";
                aDataTableRow = multiSubDomainsTable.Rows.Find(sDomainName);
                if (aDataTableRow != null)
                {
                    return aDataTableRow["IP"].ToString();
                }
                // Without the alternate-only option, the system DNS server is tried first with the
                // alternate as fallback. With it, only the alternate is queried.
                if (bOnlyAlternateDNSServer == false) sIPa = getIPAddress(sBaseName, nFormNumber); else sIPa = getIPAddressBySocketAll(sBaseName, nFormNumber, sDNSAlternateServerIP, 0);
                aDataTableRow = multiSubDomainsTable.NewRow();
                aDataTableRow["Domain"] = sDomainName;
                aDataTableRow["Subdomain"] = sBaseName;
                aDataTableRow["IP"] = sIPa;
                multiSubDomainsTable.Rows.Add(aDataTableRow);
                return aDataTableRow["IP"].ToString();
            }
            finally
            {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
        private delegate void StringParameterDelegate(string value);
        /// <summary>
        /// Sets the status label from any thread. Off the UI thread, it queues itself with
        /// BeginInvoke and returns without waiting. The debug log line is written only on the UI
        /// thread, so each message is logged once.
        /// </summary>
        private void updateTextUrlBrowsed(string value)
        {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                if (!this.InvokeRequired && Utils.bDebug) Utils.logMsg(value);
                if (this.InvokeRequired)
                {
                    BeginInvoke(new StringParameterDelegate(updateTextUrlBrowsed), new object[] { value });
                    return;
                }
                labelUrlBrowsed.Text = value;
            }
            finally
            {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
        private delegate void BoolParameterDelegate(bool value);
        /// <summary>
        /// Sets the check box on the UI thread; off that thread, the call is queued with
        /// BeginInvoke.
        /// </summary>
        private void updateCheckBoxUseIPFormFile(bool value)
        {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                if (this.InvokeRequired)
                {
                    BeginInvoke(new BoolParameterDelegate(updateCheckBoxUseIPFormFile), new object[] { value });
                    return;
                }
                checkBoxUseIPFromFile.Checked = value;
            }
            finally
            {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
        /// <summary>
        /// Asks the system DNS server first. Any failure, including an exception thrown inside the
        /// lookup, is logged and counted, and the alternate server is then asked unless the
        /// alternate-only option is on. "-1" means no address.
        /// </summary>
        public string getIPAddress(string strBaseName, int nFormNumber)
        {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                string sIPAddress = "-1";
                try
                {
                    sIPAddress = getIPAddressBySocketAll(strBaseName, nFormNumber, sDNSServerIP, 0);
                    // A good primary answer resets the failure count. A "-1" is turned into an
                    // exception so that the fallback path in the catch handles it.
                    if (sIPAddress != "-1") { nDNSErrorsCount = 0; return sIPAddress; }
                    throw new Exception("No answer from DNS server " + sDNSServerIP);
                }
                catch (Exception ex2)
                {
                    Utils.logMsg("DNS error for www." + strBaseName + " Error: "+ex2.Message+ " Stack trace: "+ex2.StackTrace.ToString());
                    nDNSErrorsCount++;
                    if (bOnlyAlternateDNSServer == false) sIPAddress = getIPAddressBySocketAll(strBaseName, nFormNumber, sDNSAlternateServerIP, 0);
                    if (sIPAddress != "-1" && sIPAddress.Length > 0)
                    {
                        return sIPAddress;
                    }
                    else
                    {
                        return "-1";
                    }
                }
                return "-1";
            }
            finally
            {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
        //	По определенному запросу A RDATA это IPv4 address
        // По определенному запросу AAAA RDATA это IPv6 address
        public string getIPAddressBySocketAll(string strBaseName, int nFormNumber, string DNSServerIP, int nRecursionNumber)
        {
            // Sends one DNS query for an A record over UDP to the given server and reads the first
            // answer record. It follows CNAME records in the same reply, and on an SOA it resolves
            // the name server and asks that server, at most four levels deep. It returns a dotted
            // IPv4 string, or "-1" on failure.
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                string sBaseName;
                string sIPAddressAnswer = "";
                sBaseName = strBaseName;
                // A blank server or one that is not dotted IPv4 (such as an IPv6 address from
                // getFirstDNSAddress) fails before any socket is opened.
                if (DNSServerIP == null || DNSServerIP == "") return ("-1");
                if (checkIPAddressFormat(DNSServerIP) == false) return ("-1");

                // RemoveEmptyEntries drops empty parts, so leading, trailing or doubled dots add
                // no zero-length labels to the query.
                string[] stLabels = sBaseName.Split(new Char[] { '.' },StringSplitOptions.RemoveEmptyEntries);

                int nn = 0;
                String sDNS = DNSServerIP;
                int nHeaderNumber = 0;
                int nRCode = 0;
                int nRecursionAvailable = 0;
                string sResponseCode = "";
                int nAnswerCount = 0;
                String sType = "";
                byte[] encodedBytes = new byte[512];


                long lTimer1, lTimer2;
                String sSpeed1;
                string request = DNSTransactionID + "\u0001\0\0\u0001\0\0\0\0\0\0";

                // Ends the question: a zero byte for the root label, then QTYPE 1 (A) and QCLASS 1
                // (IN), each as two bytes.
                string request2 = "\0\0\u0001\0\u0001";
                string sIP = "";

                int nResourceDataLength;
                string sResponse;
                int nResourceDataType = 0;

                Socket aClient = null;

                int nQueueLength = dcSites.Count;
                string sName = "";
                int nLabelLength = 0;
                byte[] recvData = new byte[512];
                try
                {
                    Utils.logMsg("getIPAddressBySocketAll Try to resolve:" + strBaseName);
                    aClient = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);

                    // Receive waits at most 5000 ms; a timeout raises a SocketException, handled
                    // below as a failure.
                    aClient.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.ReceiveTimeout, 5000);

                    IPEndPoint adr = new IPEndPoint(IPAddress.Parse(sDNS), 53);
                    lTimer1 = System.DateTime.Now.Ticks;
                    // The 12-byte header: the two ID characters, flags 0x01 0x00 (recursion
                    // desired), QDCOUNT 1, and zero answer, authority and additional counts.
                    request = DNSTransactionID + "\u0001\0\0\u0001\0\0\0\0\0\0";
                    for (int i = 0; i < stLabels.Length; i++)
                    {
                        // Each label is written as its length as one character, then its text.
                        // Example: "abc.ro" becomes \3abc\2ro.
                        request = request + Convert.ToChar(stLabels[i].Length) + stLabels[i];
                    }
                    request = request + request2;
                    encodedBytes = Encoding.ASCII.GetBytes(request);
                    aClient.SendTo(encodedBytes, encodedBytes.Length, SocketFlags.None, adr);
                    int nReceived = aClient.Receive(recvData);
                    // Anything shorter than a DNS header cannot be parsed.
                    if (nReceived < 12)
                    {
                        if (bOnlyAlternateDNSServer == true)
                        {
                            nDNSErrorsCount++;
                        }
                        Utils.logMsg("Sites: " + nQueueLength.ToString() + " / getIPAddressBySocketAll  " + DNSServerIP + " short response for:" + strBaseName);
                        return ("-1");
                    }

                    // Byte 7 is the low byte of the answer count; it is only logged.
                    nAnswerCount = recvData[7];
                    // The low four bits of byte 3 hold RCODE, and its text is used only in log
                    // lines.
                    nRCode = recvData[3] & 15;
                    sResponseCode = "";
                    switch (nRCode)
                    {
                        case 0: sResponseCode = "DNS OK"; break;
                        case 1: sResponseCode = "Format error - The name server was unable to interpret the query"; break;
                        case 2: sResponseCode = "Server failure - The name server was unable to process this query due to a problem with the name server"; break;
                        case 3: sResponseCode = "Name Error - if response is AA, domain name referenced in the query does not exist"; break;
                        case 4: sResponseCode = "Not Implemented - The name server does not support the requested kind of query"; break;
                        case 5: sResponseCode = "Refused - The name server refuses to perform the specified operation for policy reasons"; break;
                        default: sResponseCode = "N/A"; break;
                    }

                    // Bit 0x80 of byte 3 is the "recursion available" flag, used only in the CNAME
                    // log line.
                    nRecursionAvailable = recvData[3] & 0x80;
                    // The first two bytes must match the ID just sent; a reply to another query is
                    // rejected.
                    if ((recvData[0] == encodedBytes[0]) && (recvData[1] == encodedBytes[1]))
                    {
                        // Bit 0x80 of byte 2 is the QR flag, which marks the packet as a response.
                        if ((recvData[2] & 0x80) == 0x80)
                        {
                            lTimer2 = System.DateTime.Now.Ticks;
                            sSpeed1 = Convert.ToString((lTimer2 - lTimer1) / 10000000.0);
                            nHeaderNumber = recvData[1]; // ID
                            // The buffer is also kept as an ASCII string so that labels can be cut
                            // out of it by offset.
                            sResponse = Encoding.ASCII.GetString(recvData);
                            // The question starts right after the header at offset 12. Walking the
                            // same number of labels as were sent moves nn past the echoed name,
                            // and any overrun marks the reply as malformed.
                            nn = 12;
                            sName = "";
                            nLabelLength = 0;
                            nResourceDataLength = 0;
                            bool bMalformed = false;
                            for (int i = 0; i < stLabels.Length; i++)
                            {
                                if (nn >= nReceived) { bMalformed = true; break; }
                                nLabelLength = recvData[nn];
                                nn++;
                                if (nn + nLabelLength > nReceived) { bMalformed = true; break; }
                                sName = sResponse.Substring(nn, nLabelLength);
                                nn = nn + nLabelLength;
                            }
                            // Skips the root zero byte (1), QTYPE (2) and QCLASS (2), then a
                            // 2-byte compressed answer name and the high type byte (1). The total
                            // is 8, leaving nn on the low byte of the first answer's type.
                            nn = nn + 8;

                            while (true)
                            {
                                if (bMalformed || nn >= nReceived)
                                {
                                    sIP = "-1";
                                    if (bOnlyAlternateDNSServer == true)
                                    {
                                        nDNSErrorsCount++;
                                    }
                                    break;
                                }
                                // The low type byte chooses the case: 1 is A, 5 is CNAME and 6 is
                                // SOA.
                                nResourceDataType = recvData[nn];

                                switch (nResourceDataType)
                                {
                                    case 6:
                                        {
                                            sType = "SOA";
                                            Utils.logMsg("getIPAddressBySocketAll SOA for:" + sBaseName);
                                            // Skips the low type byte (1), class (2), TTL (4) and
                                            // data length (2), landing on the first label of the
                                            // SOA primary name server.
                                            nn = nn + 9;
                                            sName = "";
                                            int ncCount = 0;
                                            //0xc0 означает, что это либо число 192, либо сумма чисел 128 и 64!
                                            int ix = nn;
                                            while (ix < nReceived)
                                            {
                                                ncCount++;
                                                // Caps the walk at 100 steps, so compression
                                                // pointers that loop cannot hang the lookup.
                                                if (ncCount > 100) break;
                                                if (recvData[ix] == 0) break;
                                                // A byte with both top bits set is a compression
                                                // pointer; the walk jumps to the offset held in the
                                                // next byte.
                                                if ((recvData[ix] & 0xc0) == 0xc0)
                                                {
                                                    if (ix + 1 >= nReceived) break;
                                                    ix = Convert.ToInt16(recvData[(ix + 1)]);
                                                }
                                                else
                                                {
                                                    nLabelLength = recvData[ix];
                                                    ix++;
                                                    if (ix + nLabelLength > nReceived) break;
                                                    if (sName == "") sName = sResponse.Substring(ix, nLabelLength); else sName = sName + "." + sResponse.Substring(ix, nLabelLength);
                                                    ix = ix + nLabelLength;
                                                }
                                            }
                                            // Resolves the SOA name server's name through the same
                                            // server, then asks that address for the original
                                            // name. Both calls share the raised depth, and from
                                            // depth 4 on the result is "-1".
                                            if (nRecursionNumber < 4)
                                            {
                                                nRecursionNumber++;
                                                sIPAddressAnswer = getIPAddressBySocketAll(sName, nFormNumber, DNSServerIP, nRecursionNumber);

                                                if (sIPAddressAnswer != "-1")
                                                    sIP = getIPAddressBySocketAll(strBaseName, nFormNumber, sIPAddressAnswer, nRecursionNumber);
                                            }
                                            else
                                            {
                                                sIP = "-1";
                                                if (bOnlyAlternateDNSServer == true)
                                                {
                                                    nDNSErrorsCount++;
                                                }
                                            }
                                        }
                                        break;
                                    case 1:
                                        {
                                            sType = "A";
                                            // The same 9-byte skip as for SOA lands on the four
                                            // address bytes, which are joined as a dotted IPv4
                                            // string.
                                            nn = nn + 9;
                                            // All four address bytes must lie inside the received
                                            // data.
                                            if (nn + 3 >= nReceived)
                                            {
                                                sIP = "-1";
                                                break;
                                            }
                                            sIP = Convert.ToString(recvData[nn]) + "." + Convert.ToString(recvData[(nn + 1)]) + "." + Convert.ToString(recvData[(nn + 2)]) + "." + Convert.ToString(recvData[(nn + 3)]);
                                        }
                                        break;
                                    case 5:
                                        {
                                            sType = "CNAME";
                                            if (nn + 8 >= nReceived)
                                            {
                                                sIP = "-1";
                                                break;
                                            }
                                            // nn+8 is the low byte of this record's data length,
                                            // which tells how far to skip.
                                            nResourceDataLength = recvData[nn + 8];
                                            Utils.logMsg("getIPAddressBySocketAll CNAME for:" + sBaseName + " Resource Data Length: " + nResourceDataLength.ToString() + " Recursion Available: " + nRecursionAvailable.ToString() + " Response Code: " + sResponseCode);
                                            // Moves past the 9 fixed bytes, the CNAME data, the
                                            // next record's 2-byte compressed name and its high
                                            // type byte. This lands on the next record's low type
                                            // byte, which is read again on the next pass.
                                            nn = nn + 12 + nResourceDataLength;
                                        }
                                        // Only the CNAME case loops; every other case ends at the
                                        // break after the switch.
                                        continue;
                                    default:
                                        sIP = "-1";
                                        if (bOnlyAlternateDNSServer == true)
                                        {
                                            nDNSErrorsCount++;
                                        }
                                        break;
                                }
                                break;
                            }

                            // The failure count is reset here only in alternate-only mode;
                            // otherwise getIPAddress manages it.
                            if (sIP != "-1" && sIP.Length > 0 && nRCode == 0 && bOnlyAlternateDNSServer == true)
                            {
                                nDNSErrorsCount = 0;
                            }
                            Utils.logMsg("Sites: " + nQueueLength.ToString() + " / DNS " + DNSServerIP + " type: " + sType + "(" + nResourceDataType.ToString() + ") / Answer Count: " + nAnswerCount.ToString() + " / " + sBaseName + " = " + sIP + " Response Code: " + sResponseCode);
                            return (sIP);
                        }
                        
                    }
                    else
                    {
                        // A reply carrying another transaction ID yields "-1".
                        sIP = "-1";
                    }
                    

                    if (sIP != "-1" && sIP.Length > 0 && nRCode == 0 && bOnlyAlternateDNSServer == true)
                    {
                        nDNSErrorsCount = 0;
                    }
                    Utils.logMsg("Sites: " + nQueueLength.ToString() + " / DNS " + DNSServerIP + " type: " + sType + "(" + nResourceDataType.ToString() + ") / Answer Count: " + nAnswerCount.ToString() + " / " + sBaseName + " = " + sIP + " Response Code: " + sResponseCode);
                    return sIP;
                    
                }

                catch (SocketException ex)
                {
                    // Socket errors, including the receive timeout, count as a DNS failure in
                    // alternate-only mode and return "-1".
                    if (bOnlyAlternateDNSServer == true)
                    {
                        nDNSErrorsCount = nDNSErrorsCount + 1;
                    }
                    Utils.logMsg("Sites: " + nQueueLength.ToString() + " / getIPAddressBySocketAll  " + DNSServerIP + " Error for:" + strBaseName + " stack " + ex.StackTrace.ToString() + " message " + ex.Message);
                    return ("-1");
                }
                finally
                {
                    // The socket is closed on every path, including the early returns and the
                    // recursive SOA calls.
                    recvData = null;
                    encodedBytes = null;
                    if (aClient != null)
                    {
                        aClient.Close();
                        aClient = null;
                    }
                }
            }
            finally
            {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
        public bool checkIPAddressFormat(string sIPAddress)
        {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                if (sIPAddress == null || sIPAddress == "") return false;
                if (sIPAddress.IndexOf(".") == -1) return false;
                string[] s = sIPAddress.Split(new string[] { "." }, StringSplitOptions.None);
                if (s.Length != 4) return false;
                Int32 nValor = 0;
                try
                {
                    for (int i = 0; i < s.Length; i++)
                    {
                        nValor = Convert.ToInt32(s[i].ToString());
                        if (nValor < 0 || nValor > 255)
                        {
                            s = null;
                            return false;
                        }
                    }
                }
                catch (Exception)
                {
                    s = null;
                    return false;
                }
                s = null;
                return true;
            }
            finally
            {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
        /// <summary>
        /// Returns the first DNS server address of the first active network adapter that has any,
        /// or "" when none is found.
        /// </summary>
        public string getFirstDNSAddress()
        {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                string sDNSAddress = "";
                NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();
                IPAddressCollection aip;
                foreach (NetworkInterface adapter in adapters)
                {
                    if (adapter.OperationalStatus == OperationalStatus.Up)
                    {
                        aip = adapter.GetIPProperties().DnsAddresses;
                        foreach (IPAddress sIP in aip)
                        {
                            sDNSAddress = sIP.ToString(); break;
                        }
                        if (sDNSAddress != "") { break; }
                    }
                }
                return sDNSAddress;
            }
            finally
            {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }


        /// <summary>
        /// Records an IP only once and saves the whole table to XML_NullIPResponse.xml after each
        /// new IP.
        /// </summary>
        public void addIPToNullResponse(string strIP, string strUrl)
        {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                DataRow aDataTableRow;

                aDataTableRow = nullResponseTable.Rows.Find(strIP);
                if (aDataTableRow != null)
                {
                    return;
                }
                aDataTableRow = nullResponseTable.NewRow();
                aDataTableRow["IP"] = strIP;
                aDataTableRow["Url"] = strUrl;
                nullResponseTable.Rows.Add(aDataTableRow);
                nullResponseTable.WriteXml(Utils.getFolderForFile("", "Domain") + "XML_NullIPResponse.xml");
            }
            finally
            {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        public bool checkIPToNullResponse(string strIP)
        {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                DataRow aDataTableRow;

                aDataTableRow = nullResponseTable.Rows.Find(strIP);
                if (aDataTableRow != null)
                {
                    return true;
                }
                return false;
            }
            finally
            {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
        //test if host name is in this format and not system domain
        public bool checkBaseNameFormat(string url)
        {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                if (url == null || url == "") return false;
                if (url.Length == 0) return false;
                if (url.Substring(0, 1) == ".") return false;
                if (url.IndexOf("..") != -1) return false;
                if (url.Length >= 4 && url.Substring(0, 4) == "www.") return false;
                string sLast = url.Substring(url.Length - 1, 1);
                if (sLast == ".") return false;
                // At most three dots means at most four labels, such as "a.b.c.ro".
                if (countOccurrences(url, '.') > 3) return false;
                char[] invalid3 = new char[] { '|', ':', ' ', '?', '=', '#', ';', '\\', '/', '\n', '\r', '\t', '(', ')', '{', '}', '[', '{', '!', '*', '&', '%', '$', '@', '^', '~', '+', '"', '\'', ',', '<', '>' };
                if (url.IndexOfAny(invalid3) == -1) return true; else return false;
            }
            finally
            {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
        //test how many charactersare contained into a string
        public int countOccurrences(string strToBeSearched, char charToBeCounted)
        {
            // Counts how often the character occurs, for example 2 dots in "a.b.ro".
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler( System.Reflection.MethodBase.GetCurrentMethod().Name);
                int nOccurrence = 0;
                char[] aSourceChar = strToBeSearched.ToCharArray();
                for (int i = 0; i < aSourceChar.Count(); i++)
                {
                    if (aSourceChar[i] == charToBeCounted)
                    {
                        nOccurrence++;
                    }
                }
                return nOccurrence;
            }
            finally
            {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
        /// <summary>
        /// Stores the option and saves it at once in the config file under the shared mutex.
        /// </summary>
        private void CheckBoxOnlyAlternateDNSCheckedChanged(object sender, EventArgs e)
        {
            bOnlyAlternateDNSServer = checkBoxOnlyAlternateDNS.Checked;

            lockMutex("SAVE DNS OPTION");
            DataRow aDataTableRow = configDataTable.Rows[0];
            aDataTableRow.BeginEdit();
            aDataTableRow["UseOnlyAlternateDNSServer"] = bOnlyAlternateDNSServer;
            aDataTableRow.AcceptChanges();
            configDataTable.WriteXml(Utils.getFolderForFile("", "Config") + "XML_Config.xml");
            unlockMutex("SAVE DNS OPTION");

        }
        private void CheckBoxRestartBrowseCheckedChanged(object sender, EventArgs e)
        {
            bRestartBrowseAll = checkBoxRestartBrowse.Checked;
        }
        public structSites findFirstRowInDictionaryByValue(string value, Dictionary<string, structSites> dcObject, ref string strKey)
        {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                strKey = "";
                structSites aSite;
                foreach (string item in dcObject.Keys)
                {
                    aSite = dcObject[item];
                    strKey = item;
                    if (aSite.I == value)
                        return aSite;
                }
                return null;
            }
            finally
            {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// One IP's group in sortMethodBiggestFirst; S holds the keys of its sites, taken from the
        /// front one at a time.
        /// </summary>
        public class structGroupedSitesByIP
        {
            public string I;
            public ArrayList S;
            public structGroupedSitesByIP()
            {
                I = "";
                S = new ArrayList();
            }
        }
        /// <summary>
        /// Removes and returns the first site key queued for the IP, or null when the IP is unknown
        /// or its group is empty.
        /// </summary>
        public string findFirstRowInDictionaryByKey(string strKey, ref Dictionary<string, structGroupedSitesByIP> dcObject)
        {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                string sSite;
                if (dcObject.ContainsKey(strKey))
                {
                    structGroupedSitesByIP aGroup = dcObject[strKey];
                    if (aGroup.S.Count > 0)
                    {
                        sSite = aGroup.S[0].ToString();
                        aGroup.S.RemoveAt(0);
                        return sSite;
                    }
                }
                return null;
            }
            finally
            {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        private void ButtonSortByIPClick(object sender, EventArgs e)
        {
            sortMethodBiggestFirst();
        }
        /// <summary>
        /// Reorders dcSites so that the sites of one IP are spread out. IPs are ranked by site
        /// count, nQueueCapacity of them are served in turn one site each, and an exhausted IP is
        /// replaced by the next ranked one. Sites with no IP go last. Example with capacity 2,
        /// A:a1-a3, B:b1-b2, C:c1 and n1 without an IP gives a1,b1,a2,b2,a3,c1,n1.
        /// </summary>
        private void sortMethodBiggestFirst()
        {
            try
            {
                structSites aSite;

                Dictionary<string, structSites> dcSitesSortedByIP;
                Dictionary<string, structSites> dcSitesSortedByIPOut;
                Dictionary<string, int> dcQueue;
                Dictionary<string, int> dcIPSites;

                Dictionary<string, int> dcIPSitesFirstQueue;
                Dictionary<string, structGroupedSitesByIP> dcSitesGroupedByIP = new Dictionary<string, structGroupedSitesByIP>();

                if (Utils.isProfilingOn) Utils.startProfiler( System.Reflection.MethodBase.GetCurrentMethod().Name);

                dcSitesSortedByIP = new Dictionary<string, structSites>();
                dcSitesSortedByIPOut = new Dictionary<string, structSites>();
                dcQueue = new Dictionary<string, int>();
                dcIPSites = new Dictionary<string, int>();

                dcIPSitesFirstQueue = new Dictionary<string, int>();
                bool bIsEmpty = false;
                string[] mytableofkeys = null;
                string sSite = "";

                updateTextUrlBrowsed("Sorted " + dcSitesSortedByIP.Count.ToString() + " remained " + dcSites.Count.ToString()); 
                updateTextUrlBrowsed("Prepare the list of sites IPs"); 
                // First pass: count the sites per IP, skipping sites whose IP is empty.
                foreach (string sKey in dcSites.Keys)
                {
                    string sIPAddress = "";
                    aSite = dcSites[sKey];
                    sIPAddress = aSite.I;
                    if (sIPAddress == "") continue;
                    //calculate the number of site for each IP dcIPSites
                    if (dcIPSites.ContainsKey(sIPAddress) == false)
                    {
                        dcIPSites.Add(sIPAddress, 1);
                    }
                    else
                    {
                        dcIPSites[sIPAddress]++;
                    }
                }
                updateTextUrlBrowsed("Order desc the list of sites IPs"); 
                // Ranks IPs by descending site count; IPs with equal counts have no defined order
                // among themselves.
                var items = from pair in dcIPSites
                            orderby pair.Value descending
                            select pair;

                // The ranked IPs fill the waiting list in order, and each gets an empty group.
                foreach (var item in items)
                {
                    string sKey = item.Key;
                    dcIPSitesFirstQueue.Add(sKey, dcIPSites[sKey]);
                    dcSitesGroupedByIP.Add(sKey, new structGroupedSitesByIP());
                }

                DDAppWriteText(dcIPSitesFirstQueue, Utils.getFolderForFile("", "Sites") + "T_IPSites_Sorted.txt");

                //as long there are items in dcSites we should extract maximum nQueueCapacity per IP Address
                //in order to extract first the largest number of IP Addresses
                string myIP = "";
                int nCount = 0;
                updateTextUrlBrowsed("Group sites by IP"); 
                // Copies every site into the working dictionary and appends each site with an IP
                // to its group, keeping dcSites order within each group.
                foreach (string sKey in dcSites.Keys)
                {
                    aSite = dcSites[sKey];
                    dcSitesSortedByIP.Add(sKey, aSite);
                    if (aSite.I != "")
                    {
                        structGroupedSitesByIP aGroup = dcSitesGroupedByIP[aSite.I];
                        aGroup.S.Add(sKey);
                    }
                }
                mytableofkeys = new string[dcIPSitesFirstQueue.Count];
                dcIPSitesFirstQueue.Keys.CopyTo(mytableofkeys, 0);
                // The highest-ranked IPs, up to nQueueCapacity, move from the waiting list into
                // the active queue.
                for (int i = 0; i < Math.Min(nQueueCapacity, dcIPSitesFirstQueue.Count); i++)
                {
                    myIP = mytableofkeys[i];
                    nCount = dcIPSitesFirstQueue[myIP];
                    dcQueue.Add(myIP, nCount);
                    dcIPSitesFirstQueue.Remove(myIP);
                }

                mytableofkeys = null;
                mytableofkeys = new string[dcQueue.Count];
                dcQueue.Keys.CopyTo(mytableofkeys, 0);
                int i2 = 0;
                int i3 = 0;
                bIsEmpty = false;

                // Each pass takes one site from each active IP in turn, starting at position i3.
                // The pass stops at the first IP whose group is empty, which is then replaced or
                // dropped.
                while (mytableofkeys.Length > 0)
                {
                    myIP = "";
                    nCount = 0;
                    bIsEmpty = false;
                    for (i2=i3; i2 < mytableofkeys.Length; i2++)
                    {
                        i3++;
                        myIP = mytableofkeys[i2];
                        sSite = "";
                        sSite = findFirstRowInDictionaryByKey(myIP, ref dcSitesGroupedByIP);
                        if (sSite != null)
                        {
                            aSite = dcSitesSortedByIP[sSite];
                            dcSitesSortedByIPOut.Add(sSite, aSite);
                            dcSitesSortedByIP.Remove(sSite);
                            updateTextUrlBrowsed("IPs " + dcIPSitesFirstQueue.Count.ToString() + " sorted " + dcSitesSortedByIPOut.Count.ToString() + " remained " + dcSitesSortedByIP.Count.ToString()); 
                        }
                        else
                        {
                            bIsEmpty = true;
                            break;
                        }
                        // After the last active IP, the next pass starts again from the first one.
                        if (i2 == mytableofkeys.Length - 1) i3 = 0;
                    }

                    // The exhausted IP leaves the queue. The first IP still waiting, which is the
                    // highest ranked, takes its place, and the key array is rebuilt from the
                    // queue.
                    if (bIsEmpty)
                    {
                        dcQueue.Remove(myIP);
                        if (dcIPSitesFirstQueue.Count > 0)
                        {
                            int i1 = 0;

                            foreach (string sKey in dcIPSitesFirstQueue.Keys)
                            {
                                i1++;
                                myIP = sKey;
                                nCount = dcIPSitesFirstQueue[sKey];
                                if (i1 == 1)
                                {
                                    break;
                                }
                            }
                            dcQueue.Add(myIP, nCount);
                            dcIPSitesFirstQueue.Remove(myIP);
                            mytableofkeys = null;
                            mytableofkeys = new string[dcQueue.Count];
                            dcQueue.Keys.CopyTo(mytableofkeys, 0);
                        }
                        else
                        {
                            mytableofkeys = null;
                            mytableofkeys = new string[dcQueue.Count];
                            dcQueue.Keys.CopyTo(mytableofkeys, 0);
                        }
                        if (mytableofkeys.Length > 0)
                        {
                            // A position past the end of the rebuilt array wraps back to 0.
                            if (i3 > mytableofkeys.Length - 1) i3 = 0;
                        }
                        if (mytableofkeys.Length == 0)
                        {
                            break;
                        }
                    }
                }
                // Whatever was not taken by IP, meaning sites without an IP, is appended after the
                // interleaved ones.
                foreach(string sKey in dcSitesSortedByIP.Keys)
                {
                    dcSitesSortedByIPOut.Add(sKey, dcSitesSortedByIP[sKey]);
                }
                // The sorted order is saved both as a separate copy and as the main site list.
                DDAppWriteText(dcSitesSortedByIPOut, Utils.getFolderForFile("", "Sites") + "T_Sites_Sorted.txt");
                DDAppWriteText(dcSitesSortedByIPOut, Utils.getFolderForFile("", "Sites") + "T_Sites.txt");
                dcSites.Clear();
                dcSites = null;
                // dcSites now refers to the new dictionary, so later writes and browsing follow
                // the sorted order.
                dcSites = dcSitesSortedByIPOut;
                updateTextUrlBrowsed("Sorted sites " + dcSitesSortedByIPOut.Count.ToString()); 
                dcSitesSortedByIP = null;
                dcSitesSortedByIPOut = null;
                dcQueue = null;
                dcIPSites = null;
                dcIPSitesFirstQueue = null;
            }

            finally
            {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }

        }
        private void CheckBoxUseIPFromFileCheckedChanged(object sender, EventArgs e)
        {
            bUseIPFromFile = checkBoxUseIPFromFile.Checked;
        }
        /// <summary>
        /// These handlers copy each box into its field; restartSiteListFromBrowsed reads the retry,
        /// sort, -2, subdomain and archive fields at the next cycle restart.
        /// </summary>
        private void CheckBoxRetryNoResponseCheckedChanged(object sender, EventArgs e)
        {
            bRetryNoResponse = checkBoxRetryNoResponse.Checked;
        }
        private void CheckBoxSortOnRestartCheckedChanged(object sender, EventArgs e)
        {
            bSortSitesOnRestart = checkBoxSortOnRestart.Checked;
        }
        private void CheckBoxNotSpecificDomainCheckedChanged(object sender, EventArgs e)
        {
            bNotSpecificDomainAgain = checkBoxNotSpecificDomain.Checked;
        }
        private void CheckBoxSubdomainsAgainCheckedChanged(object sender, EventArgs e)
        {
            bSubdomainsAgain = checkBoxSubdomainsAgain.Checked;
        }
        /// <summary>
        /// The sitemap dialog opens modally, and only when no browse window is counted as running.
        /// </summary>
        private void ButtonInboundClick(object sender, EventArgs e)
        {
            if (this.nTotalFormsRunning > 0)
            {
                Info.Dsp("Please close the browse forms", "Control", this, true);
            }
            else
            {
                CalculateInbound aCI = new CalculateInbound(this);
                aCI.ShowDialog(this);
            }

        }
        private void CheckBoxArchiveCheckedChanged(object sender, EventArgs e)
        {
            bArchiveOnRestartSites = checkBoxArchive.Checked;
        }
        /// <summary>
        /// Sets the shared stop flag and disables both buttons; nothing in this form enables them
        /// again.
        /// </summary>
        private void ButtonStopAllClick(object sender, EventArgs e)
        {
            _bStopAll = true;
            buttonStopAll.Enabled = false;
            buttonNewBrowse.Enabled = false;

        }
        /// <summary>
        /// Runs on every edit and saves the trimmed text, up to 100 characters, to config under the
        /// mutex. Blank text clears the field but leaves the saved value in the config file
        /// unchanged.
        /// </summary>
        private void TextBoxDNSAlternateTextChanged(object sender, EventArgs e)
        {
            sDNSAlternateServerIP = textBoxDNSAlternate.Text;
            sDNSAlternateServerIP = sDNSAlternateServerIP.Trim();
            if (sDNSAlternateServerIP.Length > 0)
                sDNSAlternateServerIP = sDNSAlternateServerIP.Substring(0, Math.Min(sDNSAlternateServerIP.Length, 100));
            else
                return;
            lockMutex("SAVE DNS IP");
            DataRow aDataTableRow = configDataTable.Rows[0];
            aDataTableRow.BeginEdit();
            aDataTableRow["AlternateDNSServer"] = sDNSAlternateServerIP;
            aDataTableRow.AcceptChanges();
            configDataTable.WriteXml(Utils.getFolderForFile("", "Config") + "XML_Config.xml");
            unlockMutex("SAVE DNS IP");

        }

        /// <summary>
        /// Opens the link text with the default handler. If that raises Win32Exception, it retries
        /// through xdg-open.
        /// </summary>
        private void LinkLabelSupportLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(linkLabelSupport.Text.ToString());
            }
            catch (System.ComponentModel.Win32Exception)
            {
                // Mono on Linux (6.6 and later) no longer hands an address to the desktop's opener itself
                System.Diagnostics.Process.Start("xdg-open", linkLabelSupport.Text.ToString());
            }
        }

    }
}
