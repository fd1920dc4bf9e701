/*
 * Runs one crawler window. A worker thread repeatedly reserves a site from the shared ControlForm
 * list, resolves and reserves its IP, waits, fetches one pending page of that site over a raw
 * socket, extracts its links and records the results. Each site's state lives in numbered
 * <V>-separated text files: BP pages files, IX files of salted hashes used as a duplicate index,
 * and EL outbound-link files. These are read to find the next unbrowsed page and are rewritten or
 * appended after each fetch. In-site links become new page rows, and links to other hosts become
 * link rows handed to ControlForm. Work on state shared with other windows is wrapped in
 * lockMutex/unlockMutex, UI updates are posted back with BeginInvoke, and MainForm_Load must run
 * first because it builds the dictionaries and the hashing salt.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Crawler
{
    public partial class MainForm : Form
    {
        public const string sPagesFileHeader = "I-Index <V> L-Level <V> R-RowNum <V> B-IsBrowsed <V> U-PageURL <V> P-ParentPage <V> F-Folder <V> A-Page <V> D-DateFound <V> M-DateLastVisit <V> H - Last HTTP Response Code <V> T - HTML Page Title <V> C - Location redirect <V> W - browse with WWW <V> N - No of redirects <V> RT - False if not allowed by robots.txt";
        /// <summary>
        /// First line of each outbound-links file, also skipped by readers. The order matches
        /// structLinks.getFieldsAsString: running number, then U, L, O, D, N.
        /// </summary>
        public const string sLinksFileHeader = "I-Index <V> U-PageURL <V> L-Outbound Link <V> O-OutBaseName <V> D-Date Last Found <V> N-Level";

        /// <summary>
        /// Static, so every window sees the ControlForm passed to the most recent constructor. It
        /// supplies file sizing (nPagesPerFile, nIndexEntriesPerFile, nLinksPerFile), the salt, the
        /// site dictionary and the shared site and IP operations.
        /// </summary>
        private static ControlForm frmCtrl;
        /// <summary>
        /// frmCtrl.sSalt as ASCII bytes in reversed order, set in MainForm_Load. getSaltedHash puts
        /// it in front of every key before hashing, so index files only match hashes made with the
        /// same salt.
        /// </summary>
        private byte[] aReversedSaltBytes;
        /// <summary>
        /// Created once in MainForm_Load and reused by getSaltedHash for every page key of this
        /// window.
        /// </summary>
        private System.Security.Cryptography.SHA1 aSha1;
        /// <summary>
        /// Pages keyed by row number R. browseInLiveMT clears it at the start of each pass, so it
        /// holds only the two seed rows of a new site or the rows discovered during the current
        /// fetch, never the whole site.
        /// </summary>
        public Dictionary<int, structPages> dcPages;
        /// <summary>
        /// Outbound links found on the current page, keyed 1, 2, 3... in discovery order because
        /// readPageOrLinkFromLink adds each one under dcLinks.Count + 1.
        /// </summary>
        public Dictionary<int, structLinks> dcLinks;
        public Dictionary<int, structBrowseErrors> dcErrors;
        public Dictionary<string, byte> dcIndex;
        /// <summary>
        /// True only while browseThread is running browseInLiveMT. The pick step in
        /// autoBrowseThread runs only when it is false.
        /// </summary>
        volatile bool isBrowseRunning = false;
        public string strUrl;
        public string baseUrl;
        /// <summary>
        /// Set from getDomainNameFromBaseName. It differs from the site name when the site has
        /// subdomains.
        /// </summary>
        public string domainName;
        /// <summary>
        /// Depth limit read from the Max Site Levels box. A pending page whose L is not below it is
        /// not fetched, and the site then counts as fully browsed.
        /// </summary>
        public int max_level;
        /// <summary>
        /// Page chosen for this pass. The instance DDReadText loads it, browseInLiveMT sets its
        /// flags, and DDUpdateInText writes it back to its row.
        /// </summary>
        private structPages structBrowsedPage;
        /// <summary>
        /// Site name picked by autoBrowseThread. An empty value means no site was picked in this
        /// pass.
        /// </summary>
        private string siteToBeBrowsed;
        /// <summary>
        /// Size of the receive buffer in retr and the cap on bytes kept from one response.
        /// </summary>
        private int nMaxSize = 0;
        /// <summary>
        /// ReceiveTimeout in milliseconds for sockets made by ConnectSocket.
        /// </summary>
        private int nHTTPTimeOut = 0;
        /// <summary>
        /// Last access time of the reserved IP, as returned by checkOutIPFromTable.
        /// waitRandomWaitTimeForBrowse counts the time already elapsed since then.
        /// </summary>
        private DateTime dtLastIPDateAccess;
        /// <summary>
        /// Limit for redirects of a page to itself that only switch between the host with and
        /// without www (see readPageOrLinkFromLink).
        /// </summary>
        private int nMaxRedirects;
        /// <summary>
        /// Base and spread of the random wait before reusing an IP. The spread is also the sleep
        /// between retries while an IP or every site is busy.
        /// </summary>
        private int timeBaseWait;
        private int timeWaitSpread;
        /// <summary>
        /// Sleep in milliseconds after each site pass.
        /// </summary>
        private int nWaitBetweenSites;
        /// <summary>
        /// Regular expression that every picked site name must match (Singleline). A site that
        /// fails it gets code -3.
        /// </summary>
        private string siteNameFormat;
        /// <summary>
        /// IP used for the current site. It is checked back into the IP table after the site pass.
        /// </summary>
        private string lastIPAddress;
        /// <summary>
        /// IP resolved for the site being prepared. retr connects to this address directly, while
        /// the host name goes in the Host header.
        /// </summary>
        private string nextIPAddress;
        /// <summary>
        /// Records whether this window holds Utils._mSincron, so lockMutex and unlockMutex can
        /// reject nested or unmatched calls.
        /// </summary>
        private volatile bool isMutexOn = false;
        /// <summary>
        /// Result of the asynchronous connect, written by TCPCallBackAction and read by
        /// ConnectSocketWithTimeout. Being static, it is shared by every MainForm.
        /// </summary>
        private static Exception exceptionSocket = null;
        private static bool bConnected = false;
        /// <summary>
        /// Site record of the current pass. Its N, L and TL seed the page and link counters in
        /// browseInLiveMT.
        /// </summary>
        private ControlForm.structSites stSite;
        /// <summary>
        /// Start of the auto-browse run. extractLinksFromPage measures elapsed time and the
        /// activity shares from it.
        /// </summary>
        public DateTime dtStartTime;
        public DateTime dtBrowseTime;
        public TimeSpan tsDuration;
        /// <summary>
        /// Scratch timer shared by most methods. Each method sets tStart, then adds tStop - tStart
        /// to one of the dTotalTime* totals. Because the timer is shared and not per call, a nested
        /// timed call resets tStart for its caller too.
        /// </summary>
        public DateTime tStart;
        public DateTime tStop;
        public TimeSpan tsDeltaTime;
        /// <summary>
        /// Reset before a connect and set by TCPCallBackAction when the connect ends. It is static,
        /// so one event serves all windows.
        /// </summary>
        private static ManualResetEvent socketTimeoutObject = new ManualResetEvent(false);
        #region definitions

        /// <summary>
        /// One row of a site's pages file. The constructor sets sentinel defaults: L, R and H are
        /// -1, B and W are false, N is 0, RT is true and strings are empty. H stays negative until
        /// a fetch stores a code, and the static DDReadText relies on that to skip rows that have
        /// no fetch result.
        /// </summary>
        public class structPages
        {
            public int L;
            public int R;
            public bool B;
            public string U;
            public string P;
            public string F;
            public string A;
            public string D;
            public string M;
            public int H;
            public string T;
            public string C;
            public bool W;
            public int N;
            public bool RT;

            /// <summary>
            /// GetCurrentMethod().Name returns ".ctor" for both constructors, and both classes have
            /// a getFieldsAsString and a SetFieldsFromArray. The "1" and "2" suffixes keep the
            /// profiler keys of the two classes apart.
            /// </summary>
            public structPages()
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name+"1");
                L = -1;
                R = -1;
                B = false;
                U = "";
                P = "";
                F = "";
                A = "";
                D = "";
                M = "";
                H = -1;
                T = "";
                C = "";
                W = false;
                N = 0;
                RT = true;
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name+"1");
            }

            /// <summary>
            /// Serialises the row as one pages-file line joined with &lt;V&gt;. R fills both the
            /// first (index) slot and the R slot, and SetFieldsFromArray ignores token 0. Booleans
            /// print as True/False, which Convert.ToBoolean reads back. Values are not escaped, so
            /// a &lt;V&gt; inside a field would shift every later token; getHTMLTitleForPage
            /// removes &lt;V&gt; from titles.
            /// </summary>
            public string getFieldsAsString()
            {
                try
                {
                    if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name+"1");
                    StringBuilder sb = new StringBuilder(500);
                    sb.Append(this.R.ToString());
                    sb.Append("<V>");
                    sb.Append(this.L.ToString());
                    sb.Append("<V>");
                    sb.Append(this.R.ToString());
                    sb.Append("<V>");
                    sb.Append(this.B.ToString());
                    sb.Append("<V>");
                    sb.Append(this.U.ToString());
                    sb.Append("<V>");
                    sb.Append(this.P.ToString());
                    sb.Append("<V>");
                    sb.Append(this.F.ToString());
                    sb.Append("<V>");
                    sb.Append(this.A.ToString());
                    sb.Append("<V>");
                    sb.Append(this.D.ToString());
                    sb.Append("<V>");
                    sb.Append(this.M.ToString());
                    sb.Append("<V>");
                    sb.Append(this.H.ToString());
                    sb.Append("<V>");
                    sb.Append(this.T.ToString());
                    sb.Append("<V>");
                    sb.Append(this.C.ToString());
                    sb.Append("<V>");
                    sb.Append(this.W.ToString());
                    sb.Append("<V>");
                    sb.Append(this.N.ToString());
                    sb.Append("<V>");
                    sb.Append(this.RT.ToString());
                    return sb.ToString();
                }
                catch (Exception e)
                {
                    // Rethrown with the folder and page name in front of the message, so the log
                    // shows which row failed.
                    throw new Exception(this.F+this.A +" "+e.Message);
                }finally {
                     if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name+"1");
                }
            }

            /// <param name="sTokens">
            /// Array of tokens
            /// Look for fields header
            /// </param>
            /// <return>none</return>

            public void SetFieldsFromArray(ref string[] sTokens)
            {
                // Fills fields by position from a line split on <V>. Token 0, the index, is
                // ignored, and tokens 1 to 15 map to L through RT. Missing trailing tokens keep
                // their constructor defaults: a line with five tokens sets L, R, B and U and
                // leaves the rest unchanged.
                try
                {
                    if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name+"1");
                    int nTokens = 0;

                    // A null array leaves every default in place.
                    if (sTokens == null) return;

                    nTokens = sTokens.Length;
                    // Example: "7<V>2<V>7<V>False<V>/x" gives L = 2, R = 7, B = false and U =
                    // "/x". int.Parse and Convert throw FormatException on bad text, and the catch
                    // below rewraps it.
                    if (nTokens >= 2) this.L = int.Parse(sTokens[1].Trim());
                    if (nTokens >= 3) this.R = int.Parse(sTokens[2].Trim());
                    if (nTokens >= 4) this.B = System.Convert.ToBoolean((sTokens[3].Trim()));
                    if (nTokens >= 5) this.U = (sTokens[4].Trim());
                    if (nTokens >= 6) this.P = (sTokens[5].Trim());
                    if (nTokens >= 7) this.F = (sTokens[6].Trim());
                    if (nTokens >= 8) this.A = (sTokens[7].Trim());
                    if (nTokens >= 9) this.D = (sTokens[8].Trim());
                    if (nTokens >= 10) this.M = (sTokens[9].Trim());
                    if (nTokens >= 11) this.H = System.Convert.ToInt32(sTokens[10].Trim());
                    if (nTokens >= 12) this.T = (sTokens[11].Trim());
                    if (nTokens >= 13) this.C = (sTokens[12].Trim());
                    if (nTokens >= 14) this.W = System.Convert.ToBoolean((sTokens[13].Trim()));
                    if (nTokens >= 15) this.N = int.Parse(sTokens[14].Trim());
                    if (nTokens >= 16) this.RT = System.Convert.ToBoolean((sTokens[15].Trim()));
                }catch (Exception e) {
                    // Split removed the separators and Join puts them back, so the message
                    // contains the failing line as it was read.
                    if (sTokens != null)  throw new Exception("Error SetFieldsFromArray: "+string.Join("<V>",sTokens)+" / "+e.Message);
                    else  throw e;
                }finally {
                     if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name+"1");
                }
            }
            
            /// <param name="sLine">
            /// Parameter None or String with the line from the file
            /// </param>
            /// <return>none</return>

            public void SetFieldsFromString(string sLine)
            {
                // Parses a pages line by scanning for <V> instead of splitting. nHdrToken is 2 for
                // the first segment, so the index segment is skipped, segment 2 sets L, and so on
                // up to RT, which ends the loop. After each separator the next search starts 3
                // characters later, the length of <V>.
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name+"1");
                int nHdrToken = 0;
                int startPos = 0;
                int nCurPos = 1;
                bool bContinueGetHeader = true;

                // A null line leaves every default in place.
                if (sLine == null) return;

                nHdrToken = 1;
                while (bContinueGetHeader)
                {
                    if (nHdrToken > 1) startPos = nCurPos + 3;
                    nCurPos = sLine.IndexOf(("<V>"), startPos);
                    if (nCurPos == -1)
                    {
                        // With no further separator, the last segment runs to the end of the line
                        // and the loop ends after it is handled.
                        nCurPos = sLine.Length;
                        bContinueGetHeader = false;
                    }
                    nHdrToken = nHdrToken + 1;
                    if (nHdrToken == 3)
                    {
                        this.L = System.Convert.ToInt32(sLine.Substring(startPos, nCurPos - startPos));
                    }
                    else if (nHdrToken == 4)
                    {
                        this.R = System.Convert.ToInt32(sLine.Substring(startPos, nCurPos - startPos));
                    }
                    else if (nHdrToken == 5)
                    {
                        this.B = System.Convert.ToBoolean((sLine.Substring(startPos, nCurPos - startPos)));
                    }
                    else if (nHdrToken == 6)
                    {
                        this.U = (sLine.Substring(startPos, nCurPos - startPos));
                    }
                    else if (nHdrToken == 7)
                    {
                        this.P = (sLine.Substring(startPos, nCurPos - startPos));
                    }
                    else if (nHdrToken == 8)
                    {
                        this.F = (sLine.Substring(startPos, nCurPos - startPos));
                    }
                    else if (nHdrToken == 9)
                    {
                        this.A = (sLine.Substring(startPos, nCurPos - startPos));
                    }
                    else if (nHdrToken == 10)
                    {
                        this.D = (sLine.Substring(startPos, nCurPos - startPos));
                    }
                    else if (nHdrToken == 11)
                    {
                        this.M = (sLine.Substring(startPos, nCurPos - startPos));
                    }
                    else if (nHdrToken == 12)
                    {
                        this.H = System.Convert.ToInt32(sLine.Substring(startPos, nCurPos - startPos));
                    }
                    else if (nHdrToken == 13)
                    {
                        this.T = (sLine.Substring(startPos, nCurPos - startPos));
                    }
                    else if (nHdrToken == 14)
                    {
                        this.C = (sLine.Substring(startPos, nCurPos - startPos));
                    }
                    else if (nHdrToken == 15)
                    {
                        this.W = System.Convert.ToBoolean((sLine.Substring(startPos, nCurPos - startPos)));
                    }
                    else if (nHdrToken == 16)
                    {
                        this.N = System.Convert.ToInt32(sLine.Substring(startPos, nCurPos - startPos));
                    }
                    else if (nHdrToken == 17)
                    {
                        this.RT = System.Convert.ToBoolean((sLine.Substring(startPos, nCurPos - startPos)));
                        break;
                    }
                }
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name+"1");
            }
        }

        /// <summary>
        /// One outbound link row. N defaults to -1 and strings to empty. readPageOrLinkFromLink
        /// fills U with the referring URL, L with the raw link, O with its base host, D with the
        /// yyyyMMdd date and N with the parent's level + 1.
        /// </summary>
        public class structLinks
        {
            public string U;
            public string L;
            public string O;
            public string D;
            public int N;

            public structLinks()
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name+"2");
                U = "";
                L = "";
                O = "";
                D = "";
                N = -1;
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name+"2");
            }

            /// <summary>
            /// Builds a links-file line with the caller's running number as token 0. Null strings
            /// become empty, so every line has six tokens.
            /// </summary>
            public string getFieldsAsString(int nCurrentLinkNoToBeWrited)
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name+"2");
                StringBuilder sb = new StringBuilder(500);
                sb.Append(nCurrentLinkNoToBeWrited.ToString() + "<V>" + ((U == null) ? "" : U) + "<V>" + ((L == null) ? "" : L) + "<V>" + ((O == null) ? "" : O) + "<V>" + ((D == null) ? "" : D) + "<V>" + this.N.ToString());
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name+"2");
                return sb.ToString();
            }

            /// <param name="sTokens">
            /// Array of tokens
            /// Look for fields header
            /// </param>
            /// <return>none</return>

            public void SetFieldsFromArray(ref string[] sTokens)
            {
                // Tokens 1 to 5 set U, L, O, D and N. Token 0, the running number, is used by the
                // caller as the dictionary key. Missing tokens keep their defaults, and a
                // non-numeric N throws FormatException.
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name+"2");
                int nTokens = 0;

                if (sTokens == null) return;

                nTokens = sTokens.Length;
                if (nTokens >= 2) U = (sTokens[1].Trim());
                if (nTokens >= 3) L = (sTokens[2].Trim());
                if (nTokens >= 4) O = (sTokens[3].Trim());
                if (nTokens >= 5) D = (sTokens[4].Trim());
                if (nTokens >= 6) N = int.Parse(sTokens[5].Trim());
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name+"2");
            }
        }

        /// <summary>
        /// Error row written by the errors overload of DDWriteText as key, U, P and E.
        /// </summary>
        public class structBrowseErrors
        {
            public string U;
            public string P;
            public string E;
            public structBrowseErrors() { }
        }

        /// <summary>
        /// Signatures of updateTextUrlBrowsed and updateStopButton, so those methods can post
        /// themselves to the UI thread.
        /// </summary>
        private delegate void StringParameterDelegate(bool bDebug, string value);
        private delegate void ButtonParameterDelegate(bool value);

        #endregion


        #region constructors

        /// <summary>
        /// Constructor without arguments: nFormNumber stays 0, cmdLine stays empty and frmCtrl is
        /// not assigned.
        /// </summary>
        public MainForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Numbers the window, appends the number to the title and stores the shared ControlForm
        /// and the command line. With "-A", MainForm_Load starts browsing immediately.
        /// </summary>
        public MainForm(int nFormNumber, ControlForm ctrlForm, string cmdLine)
        {
            InitializeComponent();
            this.nFormNumber = nFormNumber;
            this.Text = this.Text + " / " + nFormNumber.ToString();
            frmCtrl = ctrlForm;
            this.cmdLine = cmdLine;
        }

        #endregion

        #region methods

        /// <summary>
        /// Allocates fresh page, link and index dictionaries and adds the time taken to
        /// dTotalTimeXML_T. autoBrowseThread calls it after deleteDictionaries before each site,
        /// and browseInLiveMT does the same after seeding a new site.
        /// </summary>
        private void createDictionaries()
        {
         try {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            tStart = System.DateTime.Now;
            dcPages = new Dictionary<int, structPages>();
            dcLinks = new Dictionary<int, structLinks>();
            dcIndex = new Dictionary<string, byte>(5000);

            tStop = System.DateTime.Now;
            tsDeltaTime = tStop - tStart;
            dTotalTimeXML_T += tsDeltaTime.TotalMilliseconds;
         } finally {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Builds a DataSet named TR holding one table AR with four string columns, R1 to R4.
        /// </summary>
        private void createDataTable()
        {
         try {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            this.aDs = new DataSet();
            this.aDs.DataSetName = "TR";

            this.aD = new DataTable("AR");
            DataColumn c1 = new DataColumn("R1");
            c1.DataType = typeof(string);
            DataColumn c2 = new DataColumn("R2");
            c2.DataType = typeof(string);
            DataColumn c3 = new DataColumn("R3");
            c3.DataType = typeof(string);
            DataColumn c4 = new DataColumn("R4");
            c4.DataType = typeof(string);
            aD.Columns.AddRange(new DataColumn[] { c1, c2, c3, c4 });

            this.aDs.Tables.Add(aD);
         } finally {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Returns at once if the set is already null. Otherwise it removes tables, drops the
        /// DataSet and forces a garbage collection. autoBrowseThread calls it after each browsed
        /// site, so aDs is null from then on.
        /// </summary>
        private void deleteDataTable()
        {
         try {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            if (this.aDs == null) return;

            for (int i = 0; i < this.aDs.Tables.Count; i++)
            {
                this.aDs.Tables.RemoveAt(i);
            }

            this.aDs = null;
            GC.Collect();
         } finally {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Clears and nulls the page, link, index and error dictionaries and empties the in-memory
        /// index. It returns early, before touching sPagesIndex and sIndexAll, when the page, link
        /// and error dictionaries are all null, so a second call does nothing. createDictionaries
        /// must run before the dictionaries are used again.
        /// </summary>
        private void deleteDictionaries()
        {
         try {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            tStart = System.DateTime.Now;
            if (dcPages == null && dcLinks == null && dcErrors == null) return;
            if (dcPages != null)
            {
                this.dcPages.Clear();
                this.dcPages = null;
            }
            sPagesIndex.Clear();
            sIndexAll = null;

            if (dcIndex != null)
            {
                this.dcIndex.Clear();
                this.dcIndex = null;
            }
            if (dcLinks != null)
            {
                this.dcLinks.Clear();
                this.dcLinks = null;
            }
            if (dcErrors != null)
            {
                this.dcErrors.Clear();
                this.dcErrors = null;
            }
            tStop = System.DateTime.Now;
            tsDeltaTime = tStop - tStart;
            dTotalTimeXML_T += tsDeltaTime.TotalMilliseconds;
         } finally {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Scans a &lt;V&gt; file for the first data row whose column nColumn ends in the last
        /// three characters given by sValue, optionally ignoring case. Only the last three
        /// characters of the column are compared, so a longer sValue never matches. It returns that
        /// row's 1-based line number counting the header, or -1 when the file is missing or nothing
        /// matches. Example: nColumn 2 and "com" match a row whose third token ends in "com".
        /// </summary>
        public int DDFindRowInText(string sFilePathForLinks, int nColumn, string sValue, bool bCaseInsensitive)
        {
         try {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            System.IO.FileInfo oFile = new System.IO.FileInfo(sFilePathForLinks);
            if (!oFile.Exists)
            {
                oFile = null;
                return -1;
            }
            string response = "";
            string[] sTokens;
            string[] sHeaderTokens = new string[] { "<V>" };

            int nCiclys = 0;
            int nLineNo = 0;
            int nFoundItemLineNo = -1;

            using (System.IO.StreamReader oReader = oFile.OpenText())
            {
                while (!oReader.EndOfStream)
                {
                    response = oReader.ReadLine().Trim();
                    nLineNo = nLineNo + 1;
                    if (nLineNo == 1) continue;
                    if (response == "") continue;

                    sTokens = response.Split(sHeaderTokens, StringSplitOptions.None);
                    response = null;
                    nCiclys = sTokens.Length;
                    // One short row ends the whole search with -1, not just that row.
                    if (nColumn + 1 > nCiclys) return -1;

                    if (((!bCaseInsensitive) && (this.RightString(sTokens[nColumn].Trim(), 3) != sValue)) || ((bCaseInsensitive) && (this.RightString(sTokens[nColumn].Trim().ToLower(), 3) != sValue.ToLower())))
                        continue;

                    nFoundItemLineNo = nLineNo;
                    break;
                }
                oReader.Close();
            }
            oFile = null;
            return nFoundItemLineNo;
         } finally {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <return>number of valid pages</return>
        public static int DDReadText(ref Dictionary<int, structPages> dcObject, string sSiteName, ControlForm frmCtrl)
        {
            // Loads the fetched pages of a site from every T_*_BP_*_.txt file in its Pages folder
            // into dcObject, keyed by R. Rows with a negative H are skipped. A row whose F + A
            // repeats an earlier row is logged and skipped, using a local dictionary as the set of
            // keys seen. It returns the number of rows added, or -1 when the folder or a listed
            // file is missing.
            System.IO.FileInfo oFile = null;
            string response = "";
            string[] sTokens;
            structPages stPages;
            int nCicles = 0;
            int nLine = 0;
            string[] sFieldsHeaderArray = new string[] { "<V>" };
            int nValidPagesInFile = -1;
            string sFolder = "";
            System.IO.DirectoryInfo dirInfo = null;
            System.IO.FileInfo oFileI = null;
            System.IO.StreamReader oReader = null;
            string sCurrentFile = "";
            Dictionary<string, byte> dcIndex = new Dictionary<string, byte>(10000);

            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name+"1");
                sFolder = Utils.getFolderForFile(sSiteName, "Pages");
                dirInfo = new DirectoryInfo(sFolder);
                if (!dirInfo.Exists) return -1;
                nValidPagesInFile = 0;
                // GetFiles does not guarantee an order, so files, and the rows added to dcObject,
                // may come in any order.
                FileInfo[] rgFiles = dirInfo.GetFiles("T_*_BP_*_.txt");
        
                foreach (FileInfo fi in rgFiles)
                {
                    oFileI = fi;
                    if (!oFileI.Exists)
                    {
                        return -1;
                    }
                    oFile = oFileI;
                    using (oReader = oFileI.OpenText())
                    {
                        if (oFileI.Name != sCurrentFile)
                        {
                            nLine = 0;
                            sCurrentFile = oFileI.Name;
                        }
                        while (!oReader.EndOfStream)
                        {
                            response = oReader.ReadLine().Trim();
                            nLine = nLine + 1;
                            if (nLine == 1) continue;
                            if (response == "") continue;
                            if(response == null) continue;
                            sTokens = response.Split(sFieldsHeaderArray, StringSplitOptions.None);
                            response = null;
                            nCicles = sTokens.Length;
                            stPages = new structPages();
                            stPages.SetFieldsFromArray(ref sTokens);
                            // H is negative for rows never fetched, rows filtered before fetching
                            // and rows that failed, so only rows with a stored non-negative status
                            // are loaded.
                            if (stPages.H < 0)
                            {
                                continue;
                            }
                            try
                            {
                                // Dictionary.Add throws on a repeated key, and the catch turns
                                // that into a log line and a skip.
                                dcIndex.Add(stPages.F+stPages.A,0);
                            }
                            catch
                            {
                                Utils.logMsg("Non unique page: "+stPages.getFieldsAsString()+" in file "+oFileI.Name);
                                sTokens = null;
                                stPages = null;
                                continue;
                            }

                            // A repeated R throws here, and the outer catch rethrows it with the
                            // file name.
                            dcObject.Add(stPages.R, stPages);
                            nValidPagesInFile = nValidPagesInFile + 1;
                            sTokens = null;
                            stPages = null;
                        }
                        oReader.Close();
                    }
                }
                return nValidPagesInFile;
            }
            catch (Exception e)
            {
                // Rethrown with the name of the file being read and the original stack text.
                if (oFile != null)
                throw new Exception(oFile.Name+ " / "+e.Message+ " / Stack:"+e.StackTrace.ToString());
                else throw e;
            }finally {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name+"1");
            }
        }

        /// <return>Row number of the first page not yet browsed, or -1</return>
        public int DDReadText(String sFilePath, ref structPages structBrowsedPage, ControlForm.structSites stSite)
        {
         // Finds the next page to fetch: the first row at or after row stSite.L whose B flag is
         // false. It reads only the page files from the one holding the next row onward. On
         // success it stores the row in structBrowsedPage and returns its R. It returns -1 when
         // the site has no rows, no row is pending, or a file in the range is missing.
         try {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name+"2");
            
            int nTotalPages = stSite.N;
            int nLastPageNo = stSite.L;
            updateTextUrlBrowsed(true, "Start Read Pages files for: " + siteToBeBrowsed);

            string response = "";
            string[] sTokens;
            structPages stPages;
            int nCicles = 0;
            string[] sFieldsHeader = new string[] { "<V>" };
            int nSelectedPageNo = -1;
            decimal nTotalFiles, nLastFile;
            string sFilePathP = "";
            System.IO.FileInfo oFile = null;
            System.IO.StreamReader oReader = null;
            int nLine = 0;

            try
            {
                // A page count of 0 or a last-row value of 0 ends the search with -1.
                if (nTotalPages == 0) return -1;
                if (nLastPageNo == 0) return -1;

                // Files hold nPagesPerFile rows each and are numbered from 1. Example with 1000
                // rows per file, N = 2500 and L = 1000: nTotalFiles = 3 and nLastFile = 1.
                nTotalFiles = Math.Ceiling((decimal)nTotalPages / (decimal)frmCtrl.nPagesPerFile);
                nLastFile = Math.Ceiling((decimal)nLastPageNo / (decimal)frmCtrl.nPagesPerFile);
                if (nTotalFiles == 0) nTotalFiles = 1;
                if (nLastFile == 0) nLastFile = 1;
                // When L is exactly the last row of its file, reading starts at the next file. In
                // the example, L = 1000 = 1 × 1000, so files 2 and 3 are read.
                if (nLastPageNo == (nLastFile * (decimal)frmCtrl.nPagesPerFile)) nLastFile = nLastFile + 1;

                for (decimal xPage = nLastFile; xPage <= nTotalFiles; xPage++)
                {
                    if (nSelectedPageNo != -1) break;
                    sFilePathP = "_" + xPage.ToString() + "_.txt";
                    // nLine starts at the global row number just before the file's first row. The
                    // header and blank lines are not counted, so nLine equals the R of each data
                    // line.
                    nLine = (int)(xPage - 1) * frmCtrl.nPagesPerFile;
                    oFile = new FileInfo(sFilePath + sFilePathP);
                    if (!oFile.Exists)
                    {
                        oFile = null;
                        return -1;
                    }
                    updateTextUrlBrowsed(true, "Read Pages file : " + sFilePath + sFilePathP);
                    using (oReader = oFile.OpenText())
                    {
                        nCicles = 0;
                        while (!oReader.EndOfStream && nSelectedPageNo == -1)
                        {
                            response = oReader.ReadLine().Trim();
                            nCicles = nCicles + 1;
                            nLine = nLine + 1;
                            if (nCicles == 1) { nLine = nLine - 1; continue; }
                            if (response == "") { nLine = nLine - 1; continue; }
                            // Rows before L are already settled and are not parsed.
                            if (nLine < nLastPageNo) continue;

                            sTokens = response.ToString().Split(sFieldsHeader, StringSplitOptions.None);
                            response = null;
                            stPages = new structPages();
                            stPages.SetFieldsFromArray(ref sTokens);
                            // The first unbrowsed row wins. The break leaves the read loop, and
                            // the nSelectedPageNo check stops the file loop.
                            if ((!stPages.B) && nSelectedPageNo == -1)
                            {
                                structBrowsedPage = stPages;
                                nSelectedPageNo = stPages.R;
                                stPages = null;
                                break;
                            }
                        }
                        oReader.Close();
                        oReader = null;
                    }
                }             
                oFile = null;
                return nSelectedPageNo;
            }
            catch (Exception e)
            {
                // Rethrown with the file path and the row found so far, keeping the original as
                // the inner exception.
                string[] sMessageParts = new string[] { e.Message, " File: ", sFilePath, sFilePathP, "\r\n nSelectedPageNo:  ", nSelectedPageNo.ToString()};
                Exception e2 = new Exception(string.Concat(sMessageParts), e);
                throw e2;
            }
         }finally {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name+"2");
            }
        }

        /// <summary>
        /// Concatenates every line of index files _1_.txt to _n_.txt, where n = ceil(nTotalPages /
        /// nIndexEntriesPerFile), into sPagesIndex with CRLF endings and returns the text;
        /// checkPageInIndex searches it. Index files have no header, so every line is a hash.
        /// Example: 2500 pages at 1000 entries per file reads _1_ to _3_. Zero pages or a missing
        /// file give an empty string.
        /// </summary>
        public string DDReadIndex(string sFilePath, int nTotalPages)
        {
         try {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            updateTextUrlBrowsed(true, "Start Read Index files for: " + siteToBeBrowsed);

            string response = "";
            decimal nTotalFiles = 0;
            string sFilePathP = "";
            System.IO.FileInfo oFile = null;
            System.IO.StreamReader oReader = null;
            StringBuilder sbr = new StringBuilder(1024 * 1024);
            // Cleared first so the returned text holds only this site's hashes.
            sPagesIndex.Clear();

            try
            {
                nTotalFiles = Math.Ceiling((decimal)nTotalPages / (decimal)frmCtrl.nIndexEntriesPerFile);
                if (nTotalPages == 0) return "";
                
                if (nTotalFiles == 0) nTotalFiles = 1;
                for (decimal xPage = 1; xPage <= (nTotalFiles ); xPage++)
                {
                    sFilePathP = "_" + xPage.ToString() + "_.txt";
                    oFile = new System.IO.FileInfo(sFilePath + sFilePathP);
                    if (!oFile.Exists)
                    {
                        oFile = null;
                        return "";
                    }
                    using (oReader = oFile.OpenText())
                    {
                        updateTextUrlBrowsed(Utils.bDebug,"Read Index file: " + sFilePath + sFilePathP);
                        while (!oReader.EndOfStream)
                        {
                            response = oReader.ReadLine().Trim();
                            // A failed append is logged, and reading goes on with the next line.
                            try { sPagesIndex.Append(response);sPagesIndex.Append("\r\n");  }
                            catch (Exception e) { logMsg("Read Index: "+response+ " Error: "+e.Message); }
                        }
                        oReader.Close();
                        oReader = null;
                    }
                }
                oFile = null;
                return sPagesIndex.ToString();
            }
            catch (Exception e)
            {
                Exception e2 = new Exception(e.Message + " File: " + sFilePath + sFilePathP + "\r\n Index Read ", e);
                throw e2;
            }
         }finally {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Loads an outbound-links file into dcObject, keyed by token 0 of each line. A missing
        /// file leaves the dictionary unchanged, and a null dictionary throws. The header and blank
        /// lines are skipped, and a line whose Add fails, such as a duplicate or non-numeric key,
        /// is skipped while reading continues.
        /// </summary>
        public static void DDReadText(ref Dictionary<int, structLinks> dcObject, string sFilePath)
        {
            try
            {

                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name+"3");
                if (dcObject == null) throw new Exception("Null collection of links when read the EL files ("+sFilePath+")");
                System.IO.FileInfo oFile = new System.IO.FileInfo(sFilePath);
                if (!oFile.Exists) return;
                System.IO.StreamReader oReader = new System.IO.StreamReader(sFilePath);
                string response = "";
                string[] sTokens;
                structLinks stLinks;
                int nLineNo = 0;
                string[] sHeaderTokens = new string[] { "<V>" };

                try
                {
                    while (!oReader.EndOfStream)
                    {
                        response = oReader.ReadLine().Trim();
                        nLineNo = nLineNo + 1;
                        if (nLineNo == 1) continue;
                        if (response == "") continue;
                        sTokens = response.Split(sHeaderTokens, StringSplitOptions.None);
                        if (sTokens == null) throw new Exception("Outbound link not well formated in " +sFilePath+" on line "+nLineNo);
                        stLinks = new structLinks();
                        stLinks.SetFieldsFromArray(ref sTokens);
                        try { dcObject.Add((int.Parse(sTokens[0].Trim())), stLinks);
                        sTokens = null; stLinks = null; }
                        catch(Exception e) {
                        if (e.Message.ToString().Trim() == "An item with the same key has already been added."){continue;}
                        }
                    }
                }
                catch (Exception e) { throw e; }
                finally
                {
                    // The reader is closed on every path, including a rethrown error.
                    oReader.Close();
                    oFile = null;
                    oReader = null;
                }
            }finally {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name+"3");
            }
        }

        /// <summary>
        /// Replaces one row of a pages file with the current fields of dcObject. The file is chosen
        /// from dcObject.R: with 1000 rows per file, R = 1500 is in _2_.txt, nReadAll starts at
        /// 1000, and the 500th data line is replaced. The file is copied to a _new.txt sibling with
        /// the header taken from sPagesFileHeader, then swapped in. If no line matches R it throws,
        /// and the original file stays in place.
        /// </summary>
        public void DDUpdateInText(ref MainForm.structPages dcObject, Dictionary<int, MainForm.structPages> dcPages, String sFilePath, int nPrevLastPageNoInFile, int nLastPageNoInFile)
        {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                decimal nStartPageGoToMap = 0;
                decimal nTotalPagesGoToMap = 0;
                int nPageToBeUpdate = 0;
                int nPagesPerFile = frmCtrl.nPagesPerFile;
                string sFilePathPages = "";
                string sFields = "";
                int nReadLine = 0;
                int nReadAll = 0;
                System.IO.StreamWriter oWriteFile = null;
                System.IO.StreamReader oReadFile = null;
                System.IO.FileInfo oFileNew = null;
                System.IO.FileInfo oFileOld = null;
                System.IO.FileInfo oFileTmp = null;
                bool bUpdatedPage = false;


                nPageToBeUpdate = dcObject.R;
                nStartPageGoToMap = Math.Ceiling((decimal)nPageToBeUpdate / (decimal)frmCtrl.nPagesPerFile);
                nTotalPagesGoToMap = Math.Ceiling((decimal)nLastPageNoInFile / (decimal)frmCtrl.nPagesPerFile);
                if (nStartPageGoToMap == 0) nStartPageGoToMap = 1;
                if (nTotalPagesGoToMap == 0) nTotalPagesGoToMap = 1;

                sFilePathPages = "_" + nStartPageGoToMap.ToString() + "_.txt";
                oFileNew = new System.IO.FileInfo(sFilePath + sFilePathPages + "_new.txt");
                oFileOld = new System.IO.FileInfo(sFilePath + sFilePathPages);
                oFileTmp = new System.IO.FileInfo(sFilePath + sFilePathPages + "_old_txt");

                updateTextUrlBrowsed(Utils.bDebug, "Update pages file: " + sFilePath + sFilePathPages);

                // A leftover _new.txt is removed before the copy is written.
                if (oFileNew.Exists)
                {
                    oFileNew.Delete();
                    oFileNew.Refresh();
                }

                string response = "";
                oReadFile = new System.IO.StreamReader(sFilePath + sFilePathPages);
                using (oWriteFile = oFileNew.CreateText())
                {
                    nReadLine = 0;
                    nReadAll = (((int)(nStartPageGoToMap - 1) * frmCtrl.nPagesPerFile));
                    while (!oReadFile.EndOfStream)
                    {
                        response = oReadFile.ReadLine();
                        nReadLine = nReadLine + 1;
                        nReadAll = nReadAll + 1;
                        if (nReadLine == 1) { oWriteFile.WriteLine(sPagesFileHeader); nReadAll = nReadAll - 1; continue; }
                        // nReadAll also counts blank lines, so row numbers only line up when no
                        // blank line comes before the target.
                        if (dcObject.R == nReadAll)
                        {
                            sFields = dcObject.getFieldsAsString();
                            oWriteFile.WriteLine(sFields);
                            bUpdatedPage = true;
                            continue;
                        }
                        if (nReadLine > 1) oWriteFile.WriteLine(response);
                    }
                    oWriteFile.Flush();
                    oWriteFile.Close();
                    oReadFile.Close();
                }
                if (!bUpdatedPage) throw new Exception("Page to be updated not found in "+sFilePath + sFilePathPages+" for page no "+dcObject.R.ToString());
                oFileNew.Refresh();
                oFileOld.Refresh();

                // Swap: the old file is renamed to _old_txt, the new file takes its name, then the
                // backup is deleted. FileInfo.MoveTo points oFileOld at the _old_txt path, so
                // Delete removes the backup and not the new file.
                if (oFileNew.Exists)
                {
                    if (oFileOld.Exists)
                    {
                        if (oFileTmp.Exists) oFileTmp.Delete();
                        oFileOld.MoveTo(sFilePath + sFilePathPages + "_old_txt");
                        oFileOld.Refresh();
                    }

                    oFileNew.MoveTo(sFilePath + sFilePathPages);
                    oFileNew.Refresh();
                    if (oFileOld.Exists)
                    {
                        oFileOld.Delete();
                    }
                }

                oFileNew = null;
                oFileOld = null;
            }finally {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Overwrites sFilePath with the links header and one line per entry, using each dictionary
        /// key as that line's index.
        /// </summary>
        public static void DDWriteText(Dictionary<int, structLinks> dcObject, string sFilePath)
        {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                System.IO.StreamWriter oWriteFile = new System.IO.StreamWriter(sFilePath);
                string sFields = "";
                oWriteFile.WriteLine(sLinksFileHeader);
                structLinks stLinks;
                foreach (int x in dcObject.Keys)
                {
                    stLinks = dcObject[x];
                    sFields = stLinks.getFieldsAsString(x);
                    oWriteFile.WriteLine(sFields);
                    stLinks = null;
                }
                oWriteFile.Close();
                oWriteFile = null;
            }finally {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Counts non-blank lines minus the header. A missing or empty file gives 0. Example: a
        /// header, three links and one blank line give 3.
        /// </summary>
        public int DDCountLinksFromFile(string sFilePath)
        {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                int nLineCounter = 0;
                System.IO.FileInfo ELFile = new System.IO.FileInfo(sFilePath);
                if (ELFile.Exists)
                {
                    using (System.IO.StreamReader oReader = ELFile.OpenText())
                    {
                        while (!oReader.EndOfStream)
                        {
                            if (oReader.ReadLine().Trim() != "") nLineCounter = nLineCounter + 1;
                        }
                        oReader.Close();
                    }
                    nLineCounter = nLineCounter - 1;
                    if (nLineCounter == -1) nLineCounter = 0;
                }
                ELFile = null;
                return nLineCounter;
            }finally {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Writes rows nStartWithPageNo to nTotalPages of dcObject into numbered files of
        /// sFilePath. With bWriteIndex false it writes full rows under a header; with true it
        /// writes one salted hash of F + A per line, without a header, using nIndexEntriesPerFile.
        /// File k holds rows (k-1)×perFile+1 to k×perFile. Every key in the range must be in
        /// dcObject, or the lookup throws KeyNotFoundException.
        /// </summary>
        public void DDAppendText(Dictionary<int, structPages> dcObject, string sFilePath, int nStartWithPageNo, int nTotalPages, bool bWriteIndex)
        {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                bool bDebugOn = Utils.bDebug;

                updateTextUrlBrowsed(bDebugOn, "Start append in file (0): " + sFilePath + " / items count: " + dcObject.Count.ToString() + " / write index: "+bWriteIndex.ToString());

                decimal nPagePointer = 1;
                decimal nReadedPage = 0;
                int nPage = 1;
                string sFilePathPages = "";
                StringBuilder sbPages = new StringBuilder(1024);
                System.IO.FileInfo oFilePages = null;
                System.IO.StreamWriter oWriteFile = null;
                int nPagesPerFile = 0;

                // Nothing is written when nTotalPages is not positive, the dictionary is empty, or
                // the start is past the end.
                if (nTotalPages <= 0) return;
                if (dcObject.Count == 0) return;
                if (nStartWithPageNo > nTotalPages) return;

                if (!bWriteIndex) nPagesPerFile = frmCtrl.nPagesPerFile; else nPagesPerFile = frmCtrl.nIndexEntriesPerFile;
                // nPagePointer is the file of the first row. Rows in that file are appended to it,
                // or create it if it is missing; rows in later files start new files.
                nPagePointer = Math.Ceiling((decimal)nStartWithPageNo / (decimal)nPagesPerFile);
                sbPages.Clear();

                for (int i = nStartWithPageNo; i <= nTotalPages; i++)
                {
                    structPages stPages = dcObject[i];
                    nPage = i;
                    nReadedPage = Math.Ceiling((decimal)nPage / (decimal)nPagesPerFile);
                    // Crossing into a later file closes the open writer and creates the next file
                    // with CreateText, which replaces any existing file of that number. Example
                    // with 1000 per file and rows 998 to 1003: rows 998 to 1000 are appended to
                    // _1_.txt, and row 1001 starts a new _2_.txt.
                    if (nReadedPage > nPagePointer)
                    {
                        // check if there is an opened file and close it
                        if (oFilePages != null)
                        {
                            if (oWriteFile != null)
                            {
                                oWriteFile.Flush();
                                oWriteFile.Close();
                                oWriteFile = null;
                            }
                            oFilePages = null;
                            sbPages.Clear();
                        }
                        sFilePathPages = "_" + nReadedPage.ToString() + "_.txt";
                        updateTextUrlBrowsed(bDebugOn, "Append in file (1): " + sFilePath + sFilePathPages + " write index: "+bWriteIndex.ToString());
                        oFilePages = new System.IO.FileInfo(sFilePath + sFilePathPages);
                        oWriteFile = oFilePages.CreateText();
                        if (!bWriteIndex) {
                        sbPages.Append(sPagesFileHeader);
                        oWriteFile.WriteLine(sbPages);
                        sbPages.Clear();
                        oWriteFile.Flush();
                        }
                        nPagePointer = nReadedPage;
                    }
                    
                    // First row in the starting file: the file is appended to if it exists,
                    // otherwise it is created, with a header for pages files only.
                    if (nReadedPage == nPagePointer)
                    {
                        if (oFilePages == null)
                        {
                            sFilePathPages = "_" + nReadedPage.ToString() + "_.txt";
                            oFilePages = new System.IO.FileInfo(sFilePath + sFilePathPages);
                            updateTextUrlBrowsed(bDebugOn, "Append in file (2): " + sFilePath + sFilePathPages + " write index: "+bWriteIndex.ToString());
                            if (!oFilePages.Exists)
                            {
                                oWriteFile = oFilePages.CreateText();
                                if (!bWriteIndex) {
                                sbPages.Append(sPagesFileHeader);
                                oWriteFile.WriteLine(sbPages);
                                sbPages.Clear();
                                oWriteFile.Flush();
                                }
                            }
                            else
                            { oWriteFile = oFilePages.AppendText(); }
                        }
                    }
                  
                    // Index lines use the same salted hash that checkPageInIndex looks for.
                    if (!bWriteIndex) sbPages.Append(stPages.getFieldsAsString()); else sbPages.Append(getSaltedHash(stPages.F+stPages.A));
                    oWriteFile.WriteLine(sbPages);
                    sbPages.Clear();
                    stPages = null;
                }

                if (oWriteFile != null)
                {
                    oWriteFile.Flush();
                    oWriteFile.Close();
                }
                oFilePages = null;
                sbPages.Clear();
                sbPages = null;
            }finally {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>Append the outbound links in the EL files</summary>
        /// <param name="dcObject">Dictionary with the links</param>
        public void DDAppendText(Dictionary<int, structLinks> dcObject, string sFilePath, int nTotalCurrentLinks)
        {
            // Appends the links in dcObject to the numbered links files, continuing the global
            // numbering after nTotalCurrentLinks. Key k becomes link number nTotalCurrentLinks + k
            // and goes into file ceil(number / nLinksPerFile). Existing files are appended to, and
            // missing ones are created with the links header. Keys run 1 to Count as
            // readPageOrLinkFromLink creates them.
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                int nLinksPerFile = frmCtrl.nLinksPerFile;
                decimal nPagePointer = 1;
                decimal nReadedPage = 0;
                int nPage = 1;
                string sFilePathPages = "";
                StringBuilder sbPages = new StringBuilder(1024);
                System.IO.FileInfo oFilePages = null;
                System.IO.StreamWriter oWriteFile = null;

                // Writes nothing unless the field nTotalOutLinksDetected is positive;
                // browseInLiveMT sets it to dcLinks.Count just before calling.
                if (nTotalOutLinksDetected <= 0) return;

                if (nTotalCurrentLinks == 0)
                {
                    nPagePointer = 1;
                }
                else
                {
                    // Example with 100 links per file: 150 existing links give file 2, which still
                    // has room. 200 existing links fill file 2 exactly, so the pointer moves to
                    // file 3.
                    nPagePointer = Math.Ceiling((decimal)nTotalCurrentLinks / (decimal)nLinksPerFile);
                    if (nPagePointer * nLinksPerFile == nTotalCurrentLinks)
                    {
                        nPagePointer = nPagePointer + 1;
                    }
                }
                sbPages.Clear();

                foreach (int i in dcObject.Keys)
                {
                    nPage = i + nTotalCurrentLinks;
                    nReadedPage = Math.Ceiling((decimal)nPage / (decimal)nLinksPerFile);
                    // Unlike the pages overload, a later file that already exists is appended to,
                    // not replaced.
                    if (nReadedPage > nPagePointer)
                    {
                        // check if there is an opened file and close it
                        if (oFilePages != null)
                        {
                            if (oWriteFile != null)
                            {
                                oWriteFile.Flush();
                                oWriteFile.Close();
                                oWriteFile = null;
                            }
                            oFilePages = null;
                            sbPages.Clear();
                        }
                        sFilePathPages = "_" + nReadedPage.ToString() + "_.txt";
                        oFilePages = new System.IO.FileInfo(sFilePath + sFilePathPages);
                        if (!oFilePages.Exists)
                        {
                            updateTextUrlBrowsed(Utils.bDebug, "Append in links (1): " + sFilePath + sFilePathPages);
                            oWriteFile = oFilePages.CreateText();
                            sbPages.Append(sLinksFileHeader);
                            oWriteFile.WriteLine(sbPages);
                            sbPages.Clear();
                            oWriteFile.Flush();
                        }
                        else
                        { oWriteFile = oFilePages.AppendText(); sbPages.Clear(); }
                        nPagePointer = nReadedPage;
                    }
                    if (nReadedPage == nPagePointer)
                    {
                        if (oFilePages == null)
                        {
                            sFilePathPages = "_" + nReadedPage.ToString() + "_.txt";
                            oFilePages = new System.IO.FileInfo(sFilePath + sFilePathPages);
                            if (!oFilePages.Exists)
                            {
                                updateTextUrlBrowsed(Utils.bDebug, "Append in links (2): " + sFilePath + sFilePathPages);
                                oWriteFile = oFilePages.CreateText();
                                sbPages.Append(sLinksFileHeader);
                                oWriteFile.WriteLine(sbPages);
                                sbPages.Clear();
                                oWriteFile.Flush();
                            }
                            else
                            { oWriteFile = oFilePages.AppendText(); sbPages.Clear(); }
                        }
                    }
                    structLinks stLinks = dcObject[i];
                    // The line's index is the global link number, not the dictionary key.
                    sbPages.Append(stLinks.getFieldsAsString(nPage));
                    oWriteFile.WriteLine(sbPages);
                    sbPages.Clear();
                    stLinks = null;

                }
                oWriteFile.Flush();
                oWriteFile.Close();

                oFilePages = null;
                sbPages.Clear();
                sbPages = null;
            }finally {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Overwrites sFilePath with the header &lt;I&gt;&lt;U&gt;&lt;P&gt;&lt;E&gt; and one line
        /// per error: key, U, P and E joined by &lt;V&gt;. Null fields are written empty, so each
        /// line keeps four tokens.
        /// </summary>
        public static void DDWriteText(Dictionary<int, structBrowseErrors> dcObject, string sFilePath)
        {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                System.IO.StreamWriter oWriteFile = new System.IO.StreamWriter(sFilePath);
                string sFields = "<I><U><P><E>";
                oWriteFile.WriteLine(sFields);
                structBrowseErrors stLinks;
                foreach (int x in dcObject.Keys)
                {
                    stLinks = dcObject[x];
                    sFields = x.ToString() + "<V>";
                    if (stLinks.U != null) sFields = sFields + stLinks.U.ToString() + "<V>"; else sFields = sFields + "<V>";
                    if (stLinks.P != null) sFields = sFields + stLinks.P.ToString() + "<V>"; else sFields = sFields + "<V>";
                    if (stLinks.E != null) sFields = sFields + stLinks.E.ToString(); else sFields = sFields + "";
                    oWriteFile.WriteLine(sFields);
                }
                oWriteFile.Close();
            }finally {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Prepares the window: disables Stop, allows closing, allocates the dictionaries and data
        /// table, and reads the settings boxes (int.Parse throws on non-numeric text). It counts
        /// this window in frmCtrl.nTotalFormsRunning, which MainFormFormClosing decrements. The
        /// reversed salt and SHA1 instance built here must exist before any getSaltedHash call.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
         try {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            buttonStop.Enabled = false;
            isSafeToCloseForm = true;
            this.createDictionaries();
            this.createDataTable();
            this.readFormSettings();

            frmCtrl.nTotalFormsRunning++;
            sbHash = new StringBuilder();
            // The salt is reversed as bytes; the same reversed bytes are turned back into text on
            // each hash.
            aReversedSaltBytes = System.Text.Encoding.ASCII.GetBytes(frmCtrl.sSalt);
            System.Array.Reverse(aReversedSaltBytes);
            aSha1 = System.Security.Cryptography.SHA1.Create();
            sReversedSalt = System.Text.Encoding.ASCII.GetString(aReversedSaltBytes).Trim() ;
            
            // With the "-A" command line the Start handler runs directly with null EventArgs,
            // which it does not read.
            if (cmdLine == "-A") {
                ButtonAutoBrowseClick(this,null);
            }
         } finally {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }            
        }

        /// <summary>
        /// Set by Stop, and by autoBrowseThread when it runs out of sites. The worker checks it
        /// only at the top of each pass, so the current site finishes first. It is volatile because
        /// the UI and worker threads share it.
        /// </summary>
        public volatile bool _shouldStopBrowse = false;

        /// <summary>
        /// Sleeps so that at least base + random × spread milliseconds pass after
        /// dtLastDtTimeAccess. Example: base 2000, spread 2000 and NextDouble 0.5 give 3000 ms. If
        /// the IP was last used 1200 ms ago the thread sleeps 1800 ms; if 3000 ms or more have
        /// passed it returns at once.
        /// </summary>
        private void waitRandomWaitTimeForBrowse(int baseMsec, int spreadMsec, DateTime dtLastDtTimeAccess)
        {
            try {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                          tStart = System.DateTime.Now;
                double r = 0;
                Random rnd = new Random();
                int nTimeToWait = baseMsec;
                int numtoweight = spreadMsec;
                TimeSpan ts;
                DateTime dtCurrentDtTimeAccess = System.DateTime.Now;

                r = rnd.NextDouble();
                nTimeToWait = nTimeToWait + (int)(r * numtoweight);
                ts = dtCurrentDtTimeAccess - dtLastDtTimeAccess;
                if (ts.TotalMilliseconds >= nTimeToWait)
                {
                    return;
                }

                updateTextUrlBrowsed(true, "Wait before browsing same IP: " + nextIPAddress.ToString()+" msec: "+ (nTimeToWait - (int)ts.TotalMilliseconds).ToString());
                logMsg(baseUrl+" Wait before browsing same IP: " + nextIPAddress.ToString() + " msec: " + (nTimeToWait - (int)ts.TotalMilliseconds).ToString());
                System.Threading.Thread.Sleep((nTimeToWait - (int)ts.TotalMilliseconds));
                tStop = System.DateTime.Now;
                tsDeltaTime = tStop - tStart;
                dTotalTimeWait += tsDeltaTime.TotalMilliseconds;
            }
            finally {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// True when Int32.Parse accepts the text. Null, empty, non-numeric or out-of-range text
        /// gives false.
        /// </summary>
        private bool isIntegerValue(string strValue)
        {
            try {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            string sExceptionMessage = "";
            try
            {
                Int32 istrValue = System.Int32.Parse(strValue);
                return true;
            }
            catch (Exception e)
            {
                sExceptionMessage = e.Message;
                return false;
            }
            }finally {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        public int found = 0;
        /// <summary>
        /// Set to 1 by checkLinksForDomain when a link on the last fetched page points into
        /// sSpecificDomain, else 0. It decides whether a site outside that domain is kept.
        /// </summary>
        public int nOutSpecificDomainLinks = 0;
        /// <summary>
        /// Count of links found in the current pass. It is reset before each fetch and set from
        /// dcLinks.Count before the links are appended.
        /// </summary>
        public int nTotalOutLinksDetected = 0;
        public string linkURL = "";
        /// <summary>
        /// Buffer that DDReadIndex fills with every index line of the site.
        /// </summary>
        private StringBuilder sPagesIndex = new StringBuilder(10000);
        /// <summary>
        /// Index hashes of the site, one per CRLF line. checkPageInIndex searches it, and
        /// readPageOrLinkFromLink appends each new page's hash, so a second link to the same page
        /// in one fetch is recognised.
        /// </summary>
        private string sIndexAll = "";
        private int browsedLevel = 0;
        private int nTotalSitesBrowsed = 0;
        /// <summary>
        /// Highest row number of the site. New pages take the next value, so it starts at the
        /// stored count stSite.N.
        /// </summary>
        private int nLastPageNoInFile = 0;
        /// <summary>
        /// Row count before the fetch. Rows above it are the new ones appended afterwards.
        /// </summary>
        private int nPreviousLastPageNoInFile = 0;
        /// <summary>
        /// Last settled row. Each path that closes the current page copies nNextPageRowNum into it,
        /// and the value is sent back to the site list.
        /// </summary>
        private int nLastPageRowNum = -1;
        /// <summary>
        /// R of the page being fetched. It also numbers the content dump files written by retr.
        /// </summary>
        private int nNextPageRowNum = -1;
        public UTF8Encoding utf8 = new UTF8Encoding();
        private bool bSkipSubdomains = true;
        private bool bWithContent = false;
        private bool bAggregate = false;
        private bool bHTMLTitle = false;
        private bool bDiscoverNew = true;
        private bool bOnlySpecificDomain = true;
        public string sSpecificDomain = "";
        private bool bWithWWW = false;
        /// <summary>
        /// Characters of response text summed over the run, shown in MB.
        /// </summary>
        private double nBytesDownloaded = 0;
        private int nMaxDNSErrors = 0;
        private int DNSWait = 0;
        /// <summary>
        /// Number of sites between periodic saves of the site XML and IP table; browseInLiveMT
        /// takes the site count modulo this value.
        /// </summary>
        private int nCommitSites = 0;
        /// <summary>
        /// Set when the site has no pending page or the pending page is at or beyond max_level. It
        /// sends the site to SitesBrowsedAll.
        /// </summary>
        private bool bBrowsedAll = false;
        /// <summary>
        /// False from Start until autoBrowseThread finishes; MainFormFormClosing refuses to close
        /// in the meantime.
        /// </summary>
        public volatile bool isSafeToCloseForm = true;
        private int nFormNumber = 0;
        /// <summary>
        /// Speed of the last response in KB per second, computed in retr.
        /// </summary>
        public double nSiteSpeed = 0;
        /// <summary>
        /// Millisecond totals per activity. extractLinksFromPage shows each one as a share of
        /// dTotalTime, the run's elapsed time.
        /// </summary>
        public double dTotalTimeWait = 0;
        public double dTotalTimeXML_T = 0;
        public double dTotalTimeXML_C = 0;
        public double dTotalTimeUI = 0;
        public double dTotalTimeHTTP = 0;
        public double dTotalTimeLog = 0;
        public double dTotalTimeMutex = 0;
        public double dTotalTimeDNS = 0;
        public double dTotalTime = 0;
        /// <summary>
        /// Debug checkbox value. Many progress messages pass it as bDebug, so with false they are
        /// neither shown nor logged.
        /// </summary>
        public bool bWithDebug = false;
        private DataSet aDs = null;
        private DataTable aD = null;
        private string cmdLine = "";
        public string strMT = "";
        public string queryURL = "";
        public int itemsCount = 0;
        public string textLabel = "";
        public string selectedLanguage = "";
        public string selectedDomain = "";

        /// <summary>
        /// Reused by getSaltedHash to build the hex string.
        /// </summary>
        private StringBuilder sbHash = new StringBuilder();
        private string sReversedSalt = "";

        /// <summary>
        /// Result of the last retr call. 200 and 301 to 303 are stored as is. HTTP errors are
        /// stored negated (-404 etc.), and local failures use -801 (no connection), -802 (empty),
        /// -803 (no status line), -888 (other status) and -889 (exception).
        /// </summary>
        private int nLastHTTPResponseCode = 0;

        /// <summary>
        /// Shows a progress line in labelUrlBrowsed and logs it, but only when bDebug is true; with
        /// false the call does nothing. From a worker thread it posts itself to the UI thread with
        /// BeginInvoke and returns without waiting. The log write happens in that UI-thread call,
        /// so each message is logged once.
        /// </summary>
        private void updateTextUrlBrowsed(bool bDebug, String value)
        {
            try
            {
            if (bDebug && !this.InvokeRequired) logMsg(value);
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                if (!bDebug) return;
                tStart = System.DateTime.Now;

              if (this.InvokeRequired)
              {
                this.BeginInvoke(new StringParameterDelegate(updateTextUrlBrowsed), new object[] { bDebug, value });
                return;
              }
              labelUrlBrowsed.Text = value;
              tStop = System.DateTime.Now;
              tsDeltaTime = tStop - tStart;
              dTotalTimeUI += tsDeltaTime.TotalMilliseconds;

            } finally {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Enables or disables Stop, posting to the UI thread the same way as updateTextUrlBrowsed.
        /// </summary>
        private void updateStopButton(bool value)
        {
            try {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            tStart = System.DateTime.Now;

            if (this.InvokeRequired)
            {
                this.BeginInvoke(new ButtonParameterDelegate(updateStopButton), new object[] { value });
                return;
            }
            buttonStop.Enabled = value;
            tStop = System.DateTime.Now;
            tsDeltaTime = tStop - tStart;
            dTotalTimeUI += tsDeltaTime.TotalMilliseconds;
            } finally {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }

        }

        /// <summary>
        /// Runs one browseInLiveMT pass for stSite with isBrowseRunning true for the duration of
        /// the call, and returns its result.
        /// </summary>
        public bool browseThread(ControlForm.structSites stSite)
        {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                bool bResponse = false;
                isBrowseRunning = true;
                bResponse = this.browseInLiveMT(1, max_level, stSite);
                isBrowseRunning = false;
                return bResponse;
            } finally {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Returns the text between the first &lt;title&gt; and the next &lt;/title&gt;, matched
        /// without regard to case. It is trimmed and stripped of CRLF and &lt;V&gt;, so it fits one
        /// pages-file field. Example: "&lt;TITLE&gt; Home &lt;/TITLE&gt;" gives "Home". A missing
        /// closing tag gives an empty title.
        /// </summary>
        private string getHTMLTitleForPage(ref string sPageContent)
        {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                
                int n1, n2; 
                string sTitle = "";
                n1 = sPageContent.IndexOf("<title>",StringComparison.InvariantCultureIgnoreCase);
                if (n1 > 0)
                {
                    n2 = sPageContent.IndexOf("</title>",n1,StringComparison.InvariantCultureIgnoreCase);
                    if (n2 > 0) sTitle = (sPageContent.Substring(n1+7,n2-n1 -7)).Trim().Replace("\r\n","").Replace("<V>","");
                }
                return sTitle;
            }
            finally {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        private bool extractLinksFromPage(int pageNo, ref structPages sP, ref string sNewLocation)
        {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                string sLinkText;
                GroupCollection oGrp;
                int nStart = 0;
                MatchCollection matches = null;
                int nSubStr1;
                int nSubStr2;
                string sCharEnc;
                string url = sP.F.ToString() + sP.A.ToString();
                string sReferer = "";
                // bWithWWW stays true for the rest of the site pass once set; autoBrowseThread
                // clears it before each DNS lookup.
                if (sP.W || bWithWWW)
                {
                    bWithWWW = true;
                    sReferer = "www." + baseUrl;
                }
                else
                {
                    bWithWWW = false;
                    sReferer = baseUrl;
                }
                string referer = "http://" + sReferer + sP.F.ToString() + sP.A.ToString();
                string sLog = "";
                dtBrowseTime = DateTime.Now;
                tsDuration = dtBrowseTime.Subtract(dtStartTime);

                // Statistics are built only after at least one whole second, avoiding division by
                // zero. nStart briefly holds sites per hour: 12 sites in 600 s give 12 × 3600 /
                // 600 = 72.
                if ((int)tsDuration.TotalSeconds > 0)
                {
                    nStart = (nTotalSitesBrowsed * 3600) / (int)tsDuration.TotalSeconds;
                    sLog = "Timings WAIT: " + (dTotalTimeWait / dTotalTime).ToString("0.00") +
                    " HTTP:" + (dTotalTimeHTTP / dTotalTime).ToString("0.00") +
                    " PAGES: " + (dTotalTimeXML_T / dTotalTime).ToString("0.00") +
                    " SITES: " + (dTotalTimeXML_C / dTotalTime).ToString("0.00") +
                    " DNS: " + (dTotalTimeDNS / dTotalTime).ToString("0.00") +
                    " LOCKS: " + (dTotalTimeMutex / dTotalTime).ToString("0.00");
                }
                // dTotalTime is updated after the shares are built, so they use the elapsed time
                // as of the previous page.
                dTotalTime = tsDuration.TotalMilliseconds;

                updateTextUrlBrowsed(true, "Browsing: " + baseUrl + "  \n\r" + 
                                            referer + " \n\r" + 
                                            ((Utils.bDebug)?(sLog+" \n\r"):"") +
                                            "Level: " + this.browsedLevel + 
                                            " \n\rFolder: " + sP.F.ToString() + 
                                            " \n\rPage: " + pageNo + " -> "+sP.A.ToString() + 
                                            " \n\rIP Address: " + lastIPAddress + 
                                            " \n\rTotal MB downloaded: " + (nBytesDownloaded / (1024.0 * 1024.0)).ToString("0.00"));

                queryURL = referer;
                    if (referer == null || referer == "" || referer.Length == 0) MessageBox.Show("Empty url for "+baseUrl);
                strMT = null;
                sNewLocation = "";
                // retr returns the raw response including headers and fills sNewLocation for 301,
                // 302 and 303.
                strMT = this.retr(nextIPAddress, sReferer, "", url, sP.P.ToString(), bWithWWW, ref sNewLocation);
                logMsg("Downloaded " + ((strMT.Length) / 1024).ToString("0.00") + " kbytes for " + url + " HTTP response: " + nLastHTTPResponseCode.ToString());
                updateTextUrlBrowsed(true, sReferer + " / HTTP Code: " + nLastHTTPResponseCode.ToString()+"\r\nProcess: "+url);
                // A redirect target is handled like a link on this page, with isLocationLink true,
                // so the page's own flags and redirect count change.
                if (sNewLocation != "")
                {
                    readPageOrLinkFromLink(referer, sNewLocation, ref sP, true);
                    return true;
                }
                // Parses out the comments of a page
                int nPosComentS = strMT.IndexOf("<!--");
                int nPosComentE;
                string sComment;
                // Each comment found, up to and including -->, is removed wherever that exact text
                // occurs, and an unclosed comment removes everything to the end. The search
                // restarts from the beginning after each removal. Links inside comments are not
                // followed.
                while (nPosComentS > 0)
                {
                    nPosComentE = strMT.IndexOf("-->",nPosComentS);
                    if (nPosComentE > 0) sComment = (strMT.Substring(nPosComentS, nPosComentE - nPosComentS)) + "-->"; else  sComment = strMT.Substring(nPosComentS);
                    if (sComment != "") strMT = strMT.Replace(sComment,"");
                    nPosComentS = strMT.IndexOf("<!--");
                }
                

                if (bHTMLTitle) sP.T = getHTMLTitleForPage(ref strMT);

                string sFilePath = "";
                // With Content checked, the comment-free text of the page overwrites one per-site
                // file in the Content folder.
                if (bWithContent)
                {
                   sFilePath = Utils.getFolderForFile(baseUrl, "Content");
                   System.IO.FileInfo os = new System.IO.FileInfo(sFilePath + "Content_" + baseUrl + "_lastPageBrowsed_woComments.txt");
                   System.IO.StreamWriter swt = os.CreateText();
                   swt.WriteLine(referer);
                   swt.WriteLine("----------------------------------------------------------------------------------");
                   swt.Write(strMT);
                   swt.Flush();
                   swt.Close();
                   swt = null;
                   os = null;
                }

                // Matches an <a ...> tag that has an href and captures from "href" to the tag's
                // closing >. Example: <a class="x" href="/a/b.html"> gives group 1 as
                // href="/a/b.html">.
                matches = System.Text.RegularExpressions.Regex.Matches(strMT, "<\\s*a[^>]+(href\\s*=[^>]*>)", ((System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Multiline)));
                nSubStr1 = 0;
                nSubStr2 = 0;
                sCharEnc = "";
                foreach (Match oMatch in matches)
                {
                    oGrp = oMatch.Groups;
                    linkURL = oGrp[1].ToString();
                    // The quote style comes from the first double quote anywhere in the capture,
                    // else the first single quote. With neither, the value is treated as unquoted.
                    nSubStr1 = linkURL.IndexOf("\"");
                    if (nSubStr1 != -1)
                    {
                        sCharEnc = "\"";
                    }
                    else
                    {
                        nSubStr1 = linkURL.IndexOf("'");
                        if (nSubStr1 != -1)
                        {
                            sCharEnc = "'";
                        }
                        else
                        { sCharEnc = " "; nSubStr1 = 0; }
                    }
                    nStart = 0;
                    nStart = linkURL.IndexOf("href", System.StringComparison.OrdinalIgnoreCase);
                    if (nStart == -1)
                    {
                        linkURL = "";
                    }
                    else
                    {
                        nSubStr2 = 0;
                        nSubStr2 = linkURL.IndexOf("=", nStart, System.StringComparison.OrdinalIgnoreCase);
                        if (nSubStr2 == -1)
                        {
                            linkURL = "";
                        }
                        else
                        {
                            linkURL = linkURL.Substring(nSubStr2 + 1);
                            if (linkURL.ToLower().IndexOf("mailto") != -1 || linkURL.ToLower().IndexOf("ymsgr:sendim") != -1 || linkURL.ToLower().IndexOf("https://") != -1)
                            {
                                continue;
                            }
                            // Quoted values expect the quote directly after =; the value runs to
                            // the next matching quote. Example: "/a/b.html"> has the closing quote
                            // at 10, giving /a/b.html.
                            if (sCharEnc == "\"" || sCharEnc == "'")
                            {
                                nSubStr2 = linkURL.IndexOf(sCharEnc, 1);
                                if (nSubStr2 != -1) linkURL = linkURL.Substring(1, nSubStr2 - 1);
                            }
                            else
                            {
                                // Unquoted values end at the first space, tab, CRLF, CR or LF.
                                // With none of these the link becomes empty and checkUrlFormat
                                // rejects it, so href=/x> yields nothing.
                                sCharEnc = " ";
                                nSubStr2 = linkURL.IndexOf(sCharEnc, 0);
                                if (nSubStr2 == -1)
                                {
                                    sCharEnc = "\t";
                                    nSubStr2 = linkURL.IndexOf(sCharEnc, 0);
                                }
                                if (nSubStr2 == -1)
                                {
                                    sCharEnc = "\r\n";
                                    nSubStr2 = linkURL.IndexOf(sCharEnc, 0);
                                }
                                if (nSubStr2 == -1)
                                {
                                    sCharEnc = "\r";
                                    nSubStr2 = linkURL.IndexOf(sCharEnc, 0);
                                }
                                if (nSubStr2 == -1)
                                {
                                    sCharEnc = "\n";
                                    nSubStr2 = linkURL.IndexOf(sCharEnc, 0);
                                }
                                if (nSubStr2 != -1) linkURL = linkURL.Substring(0, nSubStr2); else linkURL = "";
                            }
                            // All whitespace inside the value is removed, not only at the ends.
                            linkURL = linkURL.Trim().Replace("\r\n","").Replace("\t","").Replace(" ","").Replace("\r","").Replace("\n","");
                            sLinkText = oMatch.ToString().Trim();

                            readPageOrLinkFromLink(referer, linkURL, ref sP, false);
                        }
                    }
                }
                matches = null;

                // Same extraction for <frame src=...>, so framed pages are followed like links.
                matches = System.Text.RegularExpressions.Regex.Matches(strMT, "<\\s*frame[^>]+(src\\s*=[^>]*>)", ((System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Multiline)));
                nSubStr1 = 0;
                nSubStr2 = 0;
                sCharEnc = "";
                foreach (Match oMatch in matches)
                {
                    oGrp = oMatch.Groups;
                    linkURL = oGrp[1].ToString();
                    nSubStr1 = linkURL.IndexOf("\"");
                    if (nSubStr1 != -1)
                    {
                        sCharEnc = "\"";
                    }
                    else
                    {
                        nSubStr1 = linkURL.IndexOf("'");
                        if (nSubStr1 != -1)
                        {
                            sCharEnc = "'";
                        }
                        else
                        { sCharEnc = " "; nSubStr1 = 0; }
                    }
                    nStart = 0;
                    nStart = linkURL.IndexOf("src", System.StringComparison.OrdinalIgnoreCase);
                    if (nStart == -1)
                    {
                        linkURL = "";
                    }
                    else
                    {
                        nSubStr2 = 0;
                        nSubStr2 = linkURL.IndexOf("=", nStart, System.StringComparison.OrdinalIgnoreCase);
                        if (nSubStr2 == -1)
                        {
                            linkURL = "";
                        }
                        else
                        {
                            linkURL = linkURL.Substring(nSubStr2 + 1);
                            if (linkURL.ToLower().IndexOf("mailto") != -1 || linkURL.ToLower().IndexOf("ymsgr:sendim") != -1 || linkURL.ToLower().IndexOf("https://") != -1)
                            {
                                continue;
                            }
                            if (sCharEnc == "\"" || sCharEnc == "'")
                            {
                                nSubStr2 = linkURL.IndexOf(sCharEnc, 1);
                                if (nSubStr2 != -1) linkURL = linkURL.Substring(1, nSubStr2 - 1);
                            }
                            else
                            {
                                sCharEnc = " ";
                                nSubStr2 = linkURL.IndexOf(sCharEnc, 0);
                                if (nSubStr2 == -1)
                                {
                                    sCharEnc = "\t";
                                    nSubStr2 = linkURL.IndexOf(sCharEnc, 0);
                                }
                                if (nSubStr2 == -1)
                                {
                                    sCharEnc = "\r\n";
                                    nSubStr2 = linkURL.IndexOf(sCharEnc, 0);
                                }
                                if (nSubStr2 == -1)
                                {
                                    sCharEnc = "\r";
                                    nSubStr2 = linkURL.IndexOf(sCharEnc, 0);
                                }
                                if (nSubStr2 == -1)
                                {
                                    sCharEnc = "\n";
                                    nSubStr2 = linkURL.IndexOf(sCharEnc, 0);
                                }
                                if (nSubStr2 != -1) linkURL = linkURL.Substring(0, nSubStr2); else linkURL = "";
                            }
                            linkURL = linkURL.Trim().Replace("\r\n","").Replace("\t","").Replace(" ","").Replace("\r","").Replace("\n","");
                            sLinkText = oMatch.ToString().Trim();

                            readPageOrLinkFromLink(referer, linkURL, ref sP, false);
                        }
                    }

                }
                matches = null;

                // Same extraction for <iframe src=...>.
                matches = System.Text.RegularExpressions.Regex.Matches(strMT, "<\\s*iframe[^>]+(src\\s*=[^>]*>)", ((System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Multiline)));
                nSubStr1 = 0;
                nSubStr2 = 0;
                sCharEnc = "";
                foreach (Match oMatch in matches)
                {
                    oGrp = oMatch.Groups;
                    linkURL = oGrp[1].ToString();
                    nSubStr1 = linkURL.IndexOf("\"");
                    if (nSubStr1 != -1)
                    {
                        sCharEnc = "\"";
                    }
                    else
                    {
                        nSubStr1 = linkURL.IndexOf("'");
                        if (nSubStr1 != -1)
                        {
                            sCharEnc = "'";
                        }
                        else
                        { sCharEnc = " "; nSubStr1 = 0; }
                    }
                    nStart = 0;
                    nStart = linkURL.IndexOf("src", System.StringComparison.OrdinalIgnoreCase);
                    if (nStart == -1)
                    {
                        linkURL = "";
                    }
                    else
                    {
                        nSubStr2 = 0;
                        nSubStr2 = linkURL.IndexOf("=", nStart, System.StringComparison.OrdinalIgnoreCase);
                        if (nSubStr2 == -1)
                        {
                            linkURL = "";
                        }
                        else
                        {
                           linkURL = linkURL.Substring(nSubStr2 + 1);
                            if (linkURL.ToLower().IndexOf("mailto") != -1 || linkURL.ToLower().IndexOf("ymsgr:sendim") != -1 || linkURL.ToLower().IndexOf("https://") != -1)
                            {
                                continue;
                            }
                            if (sCharEnc == "\"" || sCharEnc == "'")
                            {
                                nSubStr2 = linkURL.IndexOf(sCharEnc, 1);
                                if (nSubStr2 != -1) linkURL = linkURL.Substring(1, nSubStr2 - 1);
                            }
                            else
                            {
                                sCharEnc = " ";
                                nSubStr2 = linkURL.IndexOf(sCharEnc, 0);
                                if (nSubStr2 == -1)
                                {
                                    sCharEnc = "\t";
                                    nSubStr2 = linkURL.IndexOf(sCharEnc, 0);
                                }
                                if (nSubStr2 == -1)
                                {
                                    sCharEnc = "\r\n";
                                    nSubStr2 = linkURL.IndexOf(sCharEnc, 0);
                                }
                                if (nSubStr2 == -1)
                                {
                                    sCharEnc = "\r";
                                    nSubStr2 = linkURL.IndexOf(sCharEnc, 0);
                                }
                                if (nSubStr2 == -1)
                                {
                                    sCharEnc = "\n";
                                    nSubStr2 = linkURL.IndexOf(sCharEnc, 0);
                                }
                                if (nSubStr2 != -1) linkURL = linkURL.Substring(0, nSubStr2); else linkURL = "";
                            }
                            linkURL = linkURL.Trim().Replace("\r\n","").Replace("\t","").Replace(" ","").Replace("\r","").Replace("\n","");
                            sLinkText = oMatch.ToString().Trim();

                            readPageOrLinkFromLink(referer, linkURL, ref sP, false);
                        }
                    }

                }
                matches = null;
                strMT = null;
                return true;
            }
            finally {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
        /// <summary>
        /// Classifies one link of the current page sP. Relative links and links on baseUrl become
        /// new page rows unless the salted hash of their F + A is already indexed. Links to other
        /// hosts become outbound link rows when ControlForm accepts their base name. With
        /// isLocationLink true the link is a redirect target of sP, and sP's B, C, H, N and W are
        /// updated so the page is retried or closed.
        /// </summary>
        private void readPageOrLinkFromLink(string url, string sLink, ref structPages sP, bool isLocationLink)
        {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                
                string sLinkBaseName = "";
                string strPage = "";
                string strFolder = "";
                bool isLinkWwwCheck;
                bool aPageIsInCollection;
                structLinks stLinks = null;
                structPages stPages = null;
                tStart = System.DateTime.Now;
                if (!checkUrlFormat(sLink)) return;
                string sLowerURL;

                if (isInLink(sLink))
                {
                    sLowerURL = this.RightString(sLink.ToLower(),4);
                    // Non-HTML files, links containing # and javascript: links are not queued. The
                    // current page sP gets B = true and the method returns.
                    if (sLowerURL == ".jpg" ||
                        sLowerURL == ".png" ||
                        sLowerURL == ".xls" ||
                        sLowerURL == ".doc" ||
                        sLowerURL == ".ppt" ||
                        sLowerURL == ".zip" ||
                        sLowerURL == ".rar" ||
                        sLowerURL == ".exe" ||
                        sLowerURL == ".flv" ||
                        sLowerURL == ".swf" ||
                        sLowerURL == ".mp3" ||
                        sLowerURL == ".mp4" ||
                        sLowerURL == ".avi" ||
                        sLowerURL == ".wmv" ||
                        sLowerURL == ".mpg" ||
                        sLowerURL == ".gif" ||
                        (sLink != string.Empty && sLink.IndexOf("#") != -1) ||
                        sLink.ToLower().IndexOf("javascript:") != -1
                        )
                    {
                        sP.B = true;
                        return;
                    }

                    // Resolves the link against sP's folder. The resulting folder and page make up
                    // the duplicate key.
                    getPageAndFolderFromUrl(sLink, sP.F.ToString().Trim(), ref strPage, ref strFolder);
                    if (strPage != "" && strPage.IndexOf("#") != -1) return;
                    isLinkWwwCheck = this.isLinkWithWWW(sLink);
                    aPageIsInCollection = false;
                    aPageIsInCollection = this.checkPageInIndex(strPage, strFolder);
                    // New page: it gets the next row number, a level one deeper than sP, sP's URL
                    // as parent, today's date, H -1 and B false, so DDReadText will pick it later.
                    // W comes from the link for redirects and from sP otherwise.
                    if (!aPageIsInCollection)
                    {
                        nLastPageNoInFile = nLastPageNoInFile + 1;
                        stPages = new structPages();
                        stPages.L = sP.L + 1;
                        stPages.R = this.nLastPageNoInFile;
                        stPages.U = sLink;
                        stPages.P = sP.U.ToString().Trim();
                        stPages.B = false;
                        stPages.A = strPage;
                        stPages.F = strFolder;
                        stPages.M = "";
                        stPages.D = System.DateTime.Now.ToString("yyyyMMdd");
                        stPages.H = -1;
                        stPages.T = "";
                        stPages.C = "";

                        if (isLocationLink) stPages.W = isLinkWwwCheck; else stPages.W = sP.W;
                        dcPages.Add(nLastPageNoInFile, stPages);
                        // Appending the hash at once means a second link to the same page during
                        // this fetch counts as known.
                        this.sIndexAll = this.sIndexAll + this.getSaltedHash(stPages.F+stPages.A) + "\r\n";

                        stPages = null;
                        // A redirect to a new page closes sP: it is marked browsed and its row
                        // becomes the last settled one.
                        if (isLocationLink)
                        {
                            sP.B = true;
                            this.nLastPageRowNum = this.nNextPageRowNum;
                        }
                    }
                    else
                    {
                        // Redirect of a page to itself that only changes www: W flips and the page
                        // is retried while N stays below nMaxRedirects. Example with nMaxRedirects
                        // 4: after the first, second and third such redirect B stays false, and
                        // the fourth sets B true.
                        if (strFolder == sP.F && strPage == sP.A && isLocationLink)
                        {
                            if (sP.W != isLinkWwwCheck)
                            {
                                sP.C = sLink;
                                sP.H = nLastHTTPResponseCode;
                                sP.W = isLinkWwwCheck;
                                sP.N = sP.N + 1;
                                if (sP.N < nMaxRedirects)
                                {
                                    sP.B = false;
                                }
                                else
                                {
                                    sP.B = true;
                                    this.nLastPageRowNum = this.nNextPageRowNum;
                                }
                            }
                            else
                            {
                                // Redirect of a page to itself with the same www form: recorded,
                                // and the page is closed.
                                sP.C = sLink;
                                sP.H = nLastHTTPResponseCode;
                                sP.N = sP.N + 1;
                                sP.B = true;
                                this.nLastPageRowNum = this.nNextPageRowNum;
                            }
                        }
                        else
                        {
                            // Redirect to another known page: only sP is updated and closed, and
                            // no new row is made.
                            if (isLocationLink)
                            {
                                sP.C = sLink;
                                sP.H = nLastHTTPResponseCode;
                                sP.N = sP.N + 1;
                                sP.B = true;
                                this.nLastPageRowNum = this.nNextPageRowNum;
                            }
                        }
                    }
                }
                else
                {
                    sLinkBaseName = "";
                    sLinkBaseName = this.getBaseNameFromUrl(sLink);
                    if (frmCtrl.checkBaseNameFormat(sLinkBaseName))
                    {
                        stLinks = null;
                        stLinks = new structLinks();
                        stLinks.U = url;
                        stLinks.L = sLink;
                        stLinks.O = sLinkBaseName;
                        stLinks.D = System.DateTime.Now.ToString("yyyyMMdd");
                        stLinks.N = sP.L + 1;

                        // Keys follow dcLinks.Count + 1, giving 1, 2, 3..., which the links
                        // overload of DDAppendText turns into global numbers.
                        dcLinks.Add(dcLinks.Count + 1, stLinks);
                        stLinks = null;
                    }
                    // A redirect to another host closes sP as browsed.
                    if (isLocationLink)
                    {
                        sP.B = true;
                        this.nLastPageRowNum = this.nNextPageRowNum;
                    }
                }
                stLinks = null;
                stPages = null;
                tStop = System.DateTime.Now;
                tsDeltaTime = tStop - tStart;
                dTotalTimeXML_T += tsDeltaTime.TotalMilliseconds;
            }
            finally {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
        private bool checkUrlFormat(string sUrl)
        {
            try {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            if (sUrl == null || sUrl == "" || sUrl.Length == 0) return false;
            int x = sUrl.Trim().IndexOf("http://");
            if (x != -1 && x != 0) return false;
            return true;
            }finally {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Asks InternetGetConnectedState in wininet whether the machine is connected. A false
        /// result is shown and logged with the flags it returned.
        /// </summary>
        private bool checkInternetConnection()
        {
         try {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            updateTextUrlBrowsed(bWithDebug, "Check Internet connection");
            InternetConnectionState_e flags = InternetConnectionState_e.INTERNET_CONNECTION_CONFIGURED;
            bool bResponse;

            bResponse = InternetGetConnectedState(ref flags, 0);
            if (!bResponse)
            {
                updateTextUrlBrowsed(bWithDebug, "Internet connection not ok " + flags.ToString());
                logMsg("Internet connection not ok " + flags.ToString());
            }
            return bResponse;
            } finally {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// P/Invoke into wininet.dll. lpdwFlags receives the connection description bits, and
        /// dwReserved must be 0.
        /// </summary>
        [DllImport("wininet.dll", CharSet = CharSet.Auto)]
        private static extern bool InternetGetConnectedState(ref InternetConnectionState_e lpdwFlags, int dwReserved);

        /// <summary>
        /// Flag bits reported by InternetGetConnectedState, with the values of the wininet
        /// constants.
        /// </summary>
        private enum InternetConnectionState_e : int
        {
            INTERNET_CONNECTION_MODEM = 0x1,
            INTERNET_CONNECTION_MODEM_BUSY = 0x8,
            INTERNET_CONNECTION_LAN = 0x2,
            INTERNET_CONNECTION_PROXY = 0x4,
            INTERNET_RAS_INSTALLED = 0x10,
            INTERNET_CONNECTION_OFFLINE = 0x20,
            INTERNET_CONNECTION_CONFIGURED = 0x40,
        }

        private string getBaseNameFromUrl(string url)
        {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                url = url.Trim().Replace("http://", "").Replace("www.", "");
                int nSlashPos = url.IndexOf("/");
                if (nSlashPos == -1) return url;
                url = url.Substring(0, nSlashPos);
                return url;
            }finally {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Last length characters of the string, or the whole string when it is shorter. An empty
        /// string gives empty. Example: RightString("index.html", 4) is "html".
        /// </summary>
        public string RightString(string sSourceString, int length)
        {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                string sResult = "";
                if (sSourceString.Length > 0)
                {
                    if (sSourceString.Length >= length) sResult = sSourceString.Substring(sSourceString.Length - length, length);
                    else sResult = sSourceString.Substring(0, sSourceString.Length);
                }
                return sResult;
            }finally {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Reduces a host to its last two labels. "a.b.example.com" gives extension ".com", rest
        /// "a.b.example", last label "example" and result "example.com". It returns "-1" for an
        /// empty name or when nothing precedes the last dot, as in ".com". The name must contain a
        /// dot; autoBrowseThread rejects sites without one before calling.
        /// </summary>
        private string getDomainNameFromBaseName(string sBaseName)
        {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                int nDotPos = -1;
                string sExtension = "";
                string sDomain = "";
                if (sBaseName.Length == 0) return "-1";
                nDotPos = sBaseName.LastIndexOfAny(new char[] { '.' });
                sExtension = sBaseName.Substring(nDotPos);
                if (sExtension == "") return "-1";
                if (sBaseName.Length >= sExtension.Length) sDomain = sBaseName.Substring(0, sBaseName.Length - sExtension.Length); else return "-1";
                nDotPos = sDomain.LastIndexOfAny(new char[] { '.' });
                if (nDotPos != -1) sDomain = sDomain.Substring(nDotPos + 1);
                if (sDomain.Length > 0)
                {
                    sDomain += sExtension;
                }
                else sDomain = "-1";
                return sDomain;
            }finally {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        private bool isInLink(string strUrl)
        {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                if (strUrl.IndexOf("http://") == -1) return true;
                strUrl = strUrl.Replace("http://", "").Replace("www.", "").Trim();
                int nSlashPos = strUrl.IndexOf("/");
                if (nSlashPos != -1) strUrl = strUrl.Substring(0, nSlashPos);
                if (strUrl != baseUrl) return false;
                return true;
            }finally {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        private bool isLinkWithWWW(string strUrl)
        {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                strUrl = strUrl.Replace("http://", "").Trim().ToLower();
                if (strUrl.Length > 4 && strUrl.Substring(0, 4) == "www.") return true;
                return false;
            }finally {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        private void getPageAndFolderFromUrl(string strFoundLink, string parentDrFolder, ref string page, ref string folder)
        {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                strFoundLink = strFoundLink.Replace("http://", "").Replace("www.", "").Replace(baseUrl, "");
                string sPage, sFolder;
                int nSlashPos = strFoundLink.LastIndexOf("/");
                if (nSlashPos != -1)
                {
                    sPage = strFoundLink.Substring(nSlashPos + 1).Trim();
                    if (sPage != "") sFolder = strFoundLink.Substring(0, nSlashPos + 1); else sFolder = strFoundLink;
                    if (sFolder.Substring(0, 1) != "/") sFolder = parentDrFolder + sFolder;
                    sFolder = calculateFolder(sFolder);
                }
                else
                {
                    sPage = strFoundLink;
                    sFolder = parentDrFolder;
                }
                page = sPage.Trim();
                folder = sFolder.Trim();
            }finally {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Normalises a folder path by resolving . and .. with a stack. Empty segments are kept, so
        /// leading and trailing slashes survive, and .. pops the previous segment when there is
        /// one. Trace for "/docs/../img/": the segments "", docs, .., img and "" push "", push
        /// docs, pop it, push img and push "", and the rebuild gives "/img/". Paths over 1024
        /// characters return empty.
        /// </summary>
        private string calculateFolder(string sFolder)
        {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                if (sFolder.Length > 1024) return "";
                string sResult;
                Stack<string> stFolders = new Stack<string>();
                if (sFolder.Trim().ToString() == "/") return "/";
                string[] sParts = sFolder.Split(new char[] { '/' });
                int n = 0;
                for (; n < sParts.Length; n++)
                {
                    if (sParts[n] != "." && sParts[n] != "..")
                    {
                        stFolders.Push(sParts[n].ToString());
                    }
                    if (sParts[n] == "..")
                    {
                        if (stFolders.Count > 0) stFolders.Pop();
                    }
                }
                sResult = "";
                string[] sFolders = new string[stFolders.Count];
                // Stack.CopyTo writes the top of the stack first, so the loop walks the array
                // backwards to rebuild the path in order.
                stFolders.CopyTo(sFolders, 0);
                for (n = sFolders.Length - 1; n >= 0; n--)
                {
                    if (n == sFolders.Length - 1)
                    {
                        sResult = sFolders[n] + "/";
                    }
                    else
                    {
                        if (n == 0)
                        {
                            sResult += sFolders[n];
                            break;
                        }
                        if (n < sFolders.Length - 1)
                        {
                            sResult = sResult + sFolders[n] + "/";
                        }
                    }
                }
                return sResult;
            }finally {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Lower-case hex SHA1 (40 characters) of the reversed salt followed by the trimmed key,
        /// hashed as UTF-8. The index files store exactly this value. Empty keys, keys over 2000
        /// characters and any exception give an empty string. It needs the salt and SHA1 instance
        /// from MainForm_Load and reuses sbHash and aSha1 on every call.
        /// </summary>
        public string getSaltedHash(string i)
        {
            try
            {
                i = i.Trim();
                if (i.Length == 0) return "";
                if (i.Length > 2000) return "";
                string sSalted = System.Text.Encoding.ASCII.GetString(aReversedSaltBytes).Trim() + i;
                byte[] hash = aSha1.ComputeHash(System.Text.Encoding.UTF8.GetBytes(sSalted));
                sbHash.Clear();
                for (int n = 0; n < hash.Length; n++)
                {
                    sbHash.Append(hash[n].ToString("x2"));
                }
                return sbHash.ToString();
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// True when the hash of folder + page occurs in sIndexAll, using a plain substring search
        /// over the CRLF-joined hashes. An empty hash, from an empty or over-long key, counts as
        /// found because every string contains the empty string, so such pages are never added.
        /// Each check is logged in the finally block.
        /// </summary>
        private bool checkPageInIndex(string page, string folder)
        {
            string sHash = "";
            bool bFound = true;
            string sPageKey = "";
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                tStart = System.DateTime.Now;
                sPageKey = folder + page;
                sHash = getSaltedHash(sPageKey);
                bFound = sIndexAll.Contains(sHash);
                tStop = System.DateTime.Now;
                tsDeltaTime = tStop - tStart;
                dTotalTimeXML_T += tsDeltaTime.TotalMilliseconds;
                return bFound;
            }
            finally
            {
                logMsg("Check index / result: " + bFound.ToString() + "/" + nLastPageNoInFile.ToString() + " / " + siteToBeBrowsed + " / page: " + folder + page);
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Returns 1 as soon as one link's base name ends with sDomainExtension, else 0; a null or
        /// empty extension gives 0. Example: ".org" matches the base name "shop.example.org".
        /// </summary>
        private int checkLinksForDomain(string sDomainExtension)
        {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            if (sDomainExtension == null || sDomainExtension == "") return 0;
            tStart = System.DateTime.Now;
            int nCounter = 0;
            structLinks stLinks;
            int nSpecificDomainLen = sDomainExtension.Length;
            foreach (int i in dcLinks.Keys)
            {
                stLinks = dcLinks[i];
                if ((this.RightString(stLinks.O, nSpecificDomainLen) == sDomainExtension))
                {
                    nCounter = nCounter + 1;
                    break;
                }
            } //end foreach
            tStop = System.DateTime.Now;
            tsDeltaTime = tStop - tStart;
            dTotalTimeXML_T += tsDeltaTime.TotalMilliseconds;
            if (nCounter == -1) nCounter = 0;
            return nCounter;
            }finally {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Clears B on every page currently in dcPages; rows in the files are not touched.
        /// </summary>
        private void resetBrowsedPagesFlag()
        {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            tStart = System.DateTime.Now;
            foreach (int i in dcPages.Keys)
            {
                dcPages[i].B = false;
            }
            tStop = System.DateTime.Now;
            tsDeltaTime = tStop - tStart;
            dTotalTimeXML_T += tsDeltaTime.TotalMilliseconds;
            }finally {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Decides whether the page's F + A may be fetched, using the R_&lt;site&gt;_robots.txt
        /// file that retr saves when it fetches /robots.txt. A missing file means allowed. Lines
        /// are read in order, and the first Disallow or Allow rule that is a prefix of the path
        /// decides. User-agent lines play no part, and saved request or header lines never match.
        /// Example: with "Disallow: /private", "/private/a.html" returns false.
        /// </summary>
        private bool checkPageInRobotsTxt(ref structPages sPage)
        {

         try {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            System.IO.FileInfo oFile = null;
            System.IO.StreamReader oReader = null;

            string sContentFolder = Utils.getFolderForFile(this.baseUrl, "Content");
            string sFileName = "";
            string sLine = "";
            int nCommmentPos;
            int nPosFound = -1;
            string sURLToCheck = "";
            sFileName = "R_" + this.baseUrl + "_robots.txt";
            sURLToCheck = sPage.F + sPage.A;

            oFile = new System.IO.FileInfo(sContentFolder + sFileName);
            if (!oFile.Exists) return true;
            try
            {
                oReader = oFile.OpenText();
                while (!oReader.EndOfStream)
                {
                    sLine = oReader.ReadLine().Trim();
                    if (sLine.Length == 0) continue;
                    nPosFound = -1;
                    nCommmentPos = sLine.IndexOf("#");
                    // Cuts the comment together with the character just before #. A line starting
                    // with # becomes empty.
                    if (nCommmentPos != -1)
                    {
                        if (nCommmentPos == 0) nCommmentPos = 1;
                        sLine = sLine.Substring(0, nCommmentPos - 1);
                    }
                    // Requires more than 9 characters, so an empty "Disallow:" rule is ignored.
                    if (sLine.Length > 9 && sLine.Substring(0, 9).ToLower() == "Disallow:".ToLower())
                    {
                        sLine = sLine.Substring(9).Trim();
                        nPosFound = -1;
                        // A rule longer than the path cannot be its prefix and is skipped.
                        if (sURLToCheck.Length >= sLine.Length)
                        {
                            nPosFound = sURLToCheck.IndexOf(sLine);
                            if (nPosFound == 0)
                            {
                                oReader.Close();
                                oReader = null;
                                oFile = null;
                                return false;
                            }
                        }
                    }
                    if (sLine.Length > 6 && sLine.Substring(0, 6).ToLower() == "Allow:".ToLower())
                    {
                        sLine = sLine.Substring(6).Trim();
                        nPosFound = -1;
                        if (sURLToCheck.Length >= sLine.Length)
                        {
                            nPosFound = sURLToCheck.IndexOf(sLine);
                            if (nPosFound == 0)
                            {
                                oReader.Close();
                                oReader = null;
                                oFile = null;
                                return true;
                            }
                        }
                    }
                }
                oReader.Close();
                oReader = null;
                oFile = null;
                return true;
            }
            catch (Exception e)
            {
                if (oReader != null)
                {
                    oReader.Close();
                    oReader = null;
                    oFile = null;
                }
                throw e;
            }
         } finally {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// One pass for one site: pick the next pending page, fetch it unless it is filtered out,
        /// queue its links, and write the results back to the site's files and the site list. A new
        /// site (stSite.N is 0) is first seeded with row 1, /robots.txt, and row 2, the root, and
        /// both are written out. It returns false when the site name is empty, the fetch step
        /// returns false or the root page failed; otherwise true.
        /// </summary>
        private bool browseInLiveMT(int total_to_browse, int max_level, ControlForm.structSites stSite)
            {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            int nChars = 0;
            string sURLToBeBrowsed;
            bBrowsedAll = false;
            bool bDNSContinue = false;
            string sNewLocation = "";

            if (this.siteToBeBrowsed.Length > 0) this.baseUrl = this.siteToBeBrowsed.Trim().Replace("www.", ""); else return false;
            nTotalSitesBrowsed = nTotalSitesBrowsed + 1;

            logMsg(this.lastIPAddress + " Site to be browsed: " + this.baseUrl + " nr: "+ nTotalSitesBrowsed.ToString());
            tStart = System.DateTime.Now;
            // Per-site state is reset, and the counters are seeded from the site record: N is the
            // row count and L the last settled row.
            this.dcPages.Clear();
            this.dcLinks.Clear();
            this.sPagesIndex.Clear();
            this.sIndexAll = null;
            this.dcIndex.Clear();
            this.browsedLevel = 0;
            this.nLastPageRowNum = stSite.L;
            this.nNextPageRowNum = -1;
            this.nLastPageNoInFile = stSite.N;
            this.nPreviousLastPageNoInFile = stSite.N;

            // Seeding a new site: row 1 is robots.txt and is the first pending row, so retr saves
            // the robots file before later rows are checked against it.
            if (this.nLastPageNoInFile == 0)
            {
                this.structBrowsedPage = null;
                this.structBrowsedPage = new structPages();
                this.structBrowsedPage.L = browsedLevel;
                this.structBrowsedPage.R = 2;
                if (this.siteToBeBrowsed.Length > 0) this.structBrowsedPage.U = "http://" + this.siteToBeBrowsed.Trim().ToLower(); else return false;
                this.structBrowsedPage.P = this.structBrowsedPage.U;
                this.structBrowsedPage.F = "/";
                this.structBrowsedPage.A = "";
                this.structBrowsedPage.D = System.DateTime.Now.ToString("yyyyMMdd");
                this.structBrowsedPage.H = -1;
                this.structBrowsedPage.W = bWithWWW;
                // Row 2 is the root "/" at level 0; row 1, added next, is /robots.txt at level 1.
                this.dcPages.Add(2, this.structBrowsedPage);
                this.nLastPageNoInFile = 1;

                this.structBrowsedPage = null;
                this.structBrowsedPage = new structPages();
                structBrowsedPage.L = 1;
                structBrowsedPage.R = 1;
                if (this.siteToBeBrowsed.Length > 0) this.structBrowsedPage.U = "http://" + this.siteToBeBrowsed.Trim().ToLower(); else return false;
                this.structBrowsedPage.P = this.structBrowsedPage.U;
                this.structBrowsedPage.F = "/robots.txt";
                this.structBrowsedPage.A = "";
                structBrowsedPage.D = System.DateTime.Now.ToString("yyyyMMdd");
                structBrowsedPage.H = -1;
                structBrowsedPage.W = bWithWWW;
                this.dcPages.Add(1, this.structBrowsedPage);
                nLastPageNoInFile = 2;
                nNextPageRowNum = 1;
                nLastPageRowNum = -1;

                // Both seed rows go into the pages and index files starting at row 1. The site
                // list gets 2 in the position later calls fill with nLastPageNoInFile, and the
                // dictionaries are renewed.
                this.DDAppendText(this.dcPages, Utils.getFolderForFile(this.baseUrl, "Pages") + "T_" + this.baseUrl + "_BP", 1, nLastPageNoInFile, false);
                this.DDAppendText(this.dcPages, Utils.getFolderForFile(this.baseUrl, "Pages") + "T_" + this.baseUrl + "_IX", 1, nLastPageNoInFile, true);
                frmCtrl.updateSiteListElement(this.baseUrl, false, -1, "", -1, 2, -1, -1, -1, -1);
                this.deleteDictionaries();
                this.createDictionaries();
            }

            // The pending page and the index text come from disk, so a site resumes where its last
            // pass stopped.
            this.nNextPageRowNum = this.DDReadText(Utils.getFolderForFile(this.baseUrl, "Pages") + "T_" + this.baseUrl + "_BP", ref this.structBrowsedPage, stSite);
            this.sIndexAll = this.DDReadIndex(Utils.getFolderForFile(this.baseUrl, "Pages") + "T_" + this.baseUrl + "_IX", stSite.N);

            if (this.structBrowsedPage != null)
            if (nNextPageRowNum != -1 && nLastPageNoInFile > 0)
                browsedLevel = this.structBrowsedPage.L;

            // No pending page while rows exist means the whole site is done.
            if (nNextPageRowNum == -1 && nLastPageNoInFile > 0)
            {
                bBrowsedAll = true;
            }
            else
            {
                tStop = System.DateTime.Now;
                tsDeltaTime = tStop - tStart;
                dTotalTimeXML_T += tsDeltaTime.TotalMilliseconds;
                
                // Rows above this number after the fetch are the new ones to append.
                this.nPreviousLastPageNoInFile = this.nLastPageNoInFile;
                if (this.browsedLevel < max_level)
                {
                    sURLToBeBrowsed = "http://" + this.baseUrl + this.structBrowsedPage.F.ToString() + this.structBrowsedPage.A.ToString();
                string sLowerURL;
                sLowerURL = this.RightString(sURLToBeBrowsed.ToLower(),4);
                    // Files that are not HTML, fragments, javascript: pages and https folders are
                    // closed without fetching, with H -1.
                    if (sLowerURL == ".jpg" ||
                    sLowerURL == ".png" ||
                    sLowerURL == ".gif" ||
                    sLowerURL == ".xls" ||
                    sLowerURL == ".doc" ||
                    sLowerURL == ".ppt" ||
                    sLowerURL == ".exe" ||
                    sLowerURL == ".swf" ||
                    sLowerURL == ".flv" ||
                    sLowerURL == ".mp3" ||
                    sLowerURL == ".avi" ||
                    sLowerURL == ".wmv" ||
                    sLowerURL == ".mpg" ||
                    sLowerURL == ".rar" ||
                    sLowerURL == ".zip" ||
                    (structBrowsedPage.A != string.Empty && structBrowsedPage.A.IndexOf("#") != -1) ||
                    structBrowsedPage.A.ToLower().IndexOf("javascript:") != -1 ||
                    structBrowsedPage.F.IndexOf("https://") != -1
                    )
                    {
                        this.nLastPageRowNum = this.nNextPageRowNum;
                        this.structBrowsedPage.B = true;
                        this.structBrowsedPage.M = System.DateTime.Now.ToString("yyyyMMdd");
                        this.structBrowsedPage.H = -1;
                    }
                    else if (structBrowsedPage.R > 1 && !checkPageInRobotsTxt(ref structBrowsedPage))
                    {
                        // Row 1 (robots.txt) skips the robots check. Other disallowed rows are
                        // closed with RT false and are never fetched.
                        this.nLastPageRowNum = this.nNextPageRowNum;
                        this.structBrowsedPage.B = true;
                        this.structBrowsedPage.M = System.DateTime.Now.ToString("yyyyMMdd");
                        this.structBrowsedPage.H = -1;
                        this.structBrowsedPage.RT = false;
                        logMsg("DIsallow by robots.txt");
                    }
                    else
                    {
                        sNewLocation = "";
                        nTotalOutLinksDetected = 0;

                        if (this.extractLinksFromPage(this.structBrowsedPage.R, ref this.structBrowsedPage, ref sNewLocation))
                        {
                            // A failed fetch of the root (level 0) is recorded, and the method
                            // returns false at the end.
                            if (nLastHTTPResponseCode < 0 && browsedLevel == 0)
                            {
                                this.nLastPageRowNum = this.nNextPageRowNum;
                                this.structBrowsedPage.B = true;
                                this.structBrowsedPage.M = System.DateTime.Now.ToString("yyyyMMdd");
                                this.structBrowsedPage.H = nLastHTTPResponseCode;
                            }
                            else
                            {
                                // No redirect: the page is closed with its status code. With a
                                // redirect, readPageOrLinkFromLink has already set B, so only H is
                                // stored.
                                if (sNewLocation == "")
                                {
                                    this.nLastPageRowNum = this.nNextPageRowNum;
                                    this.structBrowsedPage.B = true;
                                    this.structBrowsedPage.M = System.DateTime.Now.ToString("yyyyMMdd");
                                    this.structBrowsedPage.H = nLastHTTPResponseCode;
                                    this.structBrowsedPage.C = sNewLocation;

                                    nOutSpecificDomainLinks = 0;
                                    if (bOnlySpecificDomain) nOutSpecificDomainLinks = this.checkLinksForDomain(sSpecificDomain);
                                }
                                this.structBrowsedPage.H = nLastHTTPResponseCode;
                            }
                        }
                        else
                            return false;
                    }
                }
                else
                    bBrowsedAll = true;
            }

            tStart = System.DateTime.Now;
            // bDNSContinue is true when the site itself ends with sSpecificDomain.
            if (sSpecificDomain.Length > 0 && this.RightString(this.baseUrl,sSpecificDomain.Length) == sSpecificDomain)
                bDNSContinue = true;

            // Writing is skipped only when specific-domain mode is on, the site is outside the
            // domain, no link on this page pointed into it, and the fetch was not a redirect. In
            // every other case, for example with the mode off or with such a link found, the
            // results are written.
            if (!(
                    bOnlySpecificDomain ? 
                    ( 
                        !bDNSContinue ? 
                        ( 
                            bDNSContinue || ((nOutSpecificDomainLinks <= 0) ? 
                                            ( 
                                                bDNSContinue || sNewLocation == ""
                                            ) : false
                                        ) 
                        ) : false
                    ) : false
                )) 
            {
                // When the whole site is already browsed nothing changed, so no file is rewritten.
                if (!bBrowsedAll)
                {
                    updateTextUrlBrowsed(true, "Write pages for " + this.baseUrl);
                    // Writes the fetched page's new flags into its existing row, then appends the
                    // rows found on it to the pages and index files.
                    this.DDUpdateInText(ref this.structBrowsedPage, this.dcPages, Utils.getFolderForFile(this.baseUrl, "Pages") + "T_" + this.baseUrl + "_BP", nPreviousLastPageNoInFile, nLastPageNoInFile);
                    if (this.dcPages.Count > 0)
                    {
                        this.DDAppendText(this.dcPages, Utils.getFolderForFile(this.baseUrl, "Pages") + "T_" + this.baseUrl + "_BP", nPreviousLastPageNoInFile + 1, nLastPageNoInFile, false);
                        this.DDAppendText(this.dcPages, Utils.getFolderForFile(this.baseUrl, "Pages") + "T_" + this.baseUrl + "_IX", nPreviousLastPageNoInFile + 1, nLastPageNoInFile, true);
                    }

                    if (this.dcLinks.Count > 0)
                    {
                        updateTextUrlBrowsed(true, "Write links for " + this.baseUrl);
                        nTotalOutLinksDetected = this.dcLinks.Count;
                        // Links are numbered on from stSite.TL, the site's stored link total.
                        this.DDAppendText(this.dcLinks, Utils.getFolderForFile(this.baseUrl, "Links") + "T_" + this.baseUrl + "_EL", stSite.TL);
                    }

                    // The site record receives the new page total, the link total and the row just
                    // processed.
                    frmCtrl.updateSiteListElement(this.baseUrl, false, -1, this.lastIPAddress, nLastHTTPResponseCode, nLastPageNoInFile, this.nOutSpecificDomainLinks, this.nSiteSpeed, this.structBrowsedPage.R, nTotalOutLinksDetected + stSite.TL);
                }
            }

            tStop = System.DateTime.Now;
            tsDeltaTime = tStop - tStart;
            dTotalTimeXML_T += tsDeltaTime.TotalMilliseconds;
            
            // Every nCommitSites-th site of this run saves the site list and the IP table while
            // holding the shared mutex.
            if (nTotalSitesBrowsed % nCommitSites == 0)
            {
                nChars = 0;
                updateTextUrlBrowsed(bWithDebug, "BrowseLive / Start update sites ");
                this.lockMutex("WRITE ALL SITES IN BROWSE", "");
                tStart = System.DateTime.Now;
                nChars = frmCtrl.writeSitesXML();
                frmCtrl.IPTable.WriteXml(Utils.getFolderForFile("", "IP") + "XML_IPLastAccess.xml");
                tStop = System.DateTime.Now;
                tsDeltaTime = tStop - tStart;
                dTotalTimeXML_C += tsDeltaTime.TotalMilliseconds;
                this.unlockMutex("WRITE ALL SITES IN BROWSE", "");
            }
            
            if (nLastHTTPResponseCode < 0 && browsedLevel == 0 && !bBrowsedAll) return false;
                
            return true;
            }finally {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Only requests a stop; the worker finishes the current site and then leaves its loop.
        /// </summary>
        void ButtonStopClick(object sender, EventArgs e)
        {
         try {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            _shouldStopBrowse = true;
            this.buttonStop.Enabled = false;
         } finally {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Copies every settings box into its field. int.Parse throws FormatException on
        /// non-numeric text, which the Start handler shows in a message box. It runs at load and
        /// again on Start, so edits made before Start take effect.
        /// </summary>
        private void readFormSettings()
        {
         try {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            max_level = int.Parse(this.textBoxLevel.Text.ToString());
            this.nMaxSize = int.Parse(this.textBoxSize.Text.ToString());
            this.nHTTPTimeOut = int.Parse(this.textBoxTimeout.Text.ToString());
            this.nMaxRedirects = int.Parse(this.textBoxRedirects.Text.ToString());
            this.nMaxDNSErrors = int.Parse(this.textBoxDNSErrors.Text.ToString());
            this.DNSWait = int.Parse(this.textBoxDNSWait.Text.ToString());
            this.timeBaseWait = int.Parse(this.textBoxBaseWait.Text.ToString());
            this.timeWaitSpread = int.Parse(this.textBoxWaitSpread.Text.ToString());
            this.nWaitBetweenSites = int.Parse(this.textBoxWaitSites.Text.ToString());
            this.nCommitSites = int.Parse(this.textBoxCommitSites.Text.ToString());
            this.siteNameFormat = this.textBoxSiteNameFormat.Text.ToString();
            this.bSkipSubdomains = this.checkBoxSkipSubdomains.Checked;
            this.bWithContent = this.checkBoxContent.Checked;
            this.bAggregate = this.checkBoxAggregate.Checked;
            this.bHTMLTitle = this.checkBoxHTMLTitle.Checked;
            this.bDiscoverNew = this.checkBoxDiscoverNew.Checked;
            this.bOnlySpecificDomain = this.checkBoxOnlySpecificDomain.Checked;
         } finally {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Locks the timing and size boxes, marks the form unsafe to close, rereads the settings
        /// and starts autoBrowseThread on a new thread.
        /// </summary>
        void ButtonAutoBrowseClick(object sender, EventArgs e)
        {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                try
                {
                    buttonAutoBrowse.Enabled = false;
                    buttonStop.Enabled = true;
                    isSafeToCloseForm = false;
                    this.textBoxBaseWait.Enabled = false;
                    this.textBoxWaitSpread.Enabled = false;
                    this.textBoxWaitSites.Enabled = false;
                    this.textBoxTimeout.Enabled = false;
                    this.textBoxLevel.Enabled = false;
                    this.textBoxRedirects.Enabled = false;
                    this.textBoxSize.Enabled = false;
                    this.readFormSettings();

                    Thread thr1 = null;
                    thr1 = new System.Threading.Thread(this.autoBrowseThread);
                    thr1.Start();
                    _shouldStopBrowse = false;
                }
                catch (Exception x)
                {
                    System.Windows.Forms.MessageBox.Show(x.Message + " Stack trace: " + x.StackTrace.ToString(), "ButtonAutoBrowseClick");
                }
            } finally
            {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Code location holding the mutex, used by lockMutex and unlockMutex to pair calls. An
        /// empty value means the mutex is not held.
        /// </summary>
        volatile private string sLastCodeLocation = "";
        volatile private string sLastAdditionalInfo = "";

        /// <summary>
        /// Worker loop of the window. Until Stop or the ControlForm stop-all flag, it reserves a
        /// site under the shared mutex, validates it, resolves and reserves its IP, runs one browse
        /// pass and files the site by result. Sites that fail a check get a negative code and move
        /// to an error list: -1 no dot, -2 outside the specific domain, -3 name pattern, -4 base
        /// name format, -5 no IP, -7 not-to-browse list, -300 skipped subdomain site, or their own
        /// earlier negative code. On exit it saves the site list, allows closing and disables Stop;
        /// any exception is shown in a message box.
        /// </summary>
        void autoBrowseThread()
        {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                string sSiteIPAddress = "";
                string siteURL = "";
                int httResponseCode = -1;
                string sDomain = "";
                int nRespCodeIndex = 0;
                int nLength = 0;
                nTotalSitesBrowsed = 0;
                this.lastIPAddress = "";
                int nCount, nPos;
                int iTestCondition = 0;
                bool bIPFound = false;
                int nCountMutex;
                int nSites;
                int nSiteRespMsgCode = 0;
                int i = 0;
                int nTryMutex = 0;
                bool bLongTimeWait = false;
                dtStartTime = System.DateTime.Now;
                siteURL = "";
                try
                {
                    // Target of the goto statements that restart the pick after a site-list
                    // restart or while every site is reserved.
                    BrowseAllSites:
                    while (!_shouldStopBrowse && !frmCtrl._bStopAll)
                    {
                        bIPFound = false;
                        updateTextUrlBrowsed(bWithDebug,"Wait to enter in browsing...");
                        // The mutex taken here is released inside each branch below, before any
                        // waiting or network work.
                        this.lockMutex("PICK SITE", "START_BROWSE");
                        // Check browse finished
                        if (!this.isBrowseRunning)
                        {
                            this.siteToBeBrowsed = "";
                            iTestCondition = 0;
                            siteURL = "";
                            nLastHTTPResponseCode = -1;
                            nSiteSpeed = 0;
                            nTotalOutLinksDetected = 0;
                            nSites = frmCtrl.dcSites.Count;
                            // Empty site list: either stop, or ask ControlForm to refill it and
                            // pick again.
                            if (nSites == 0)
                            {
                                i = 0;
                                if (!frmCtrl.bRestartBrowseAll)
                                {
                                    updateTextUrlBrowsed(true,"Autobrowse stoped");
                                    _shouldStopBrowse = true;
                                    this.unlockMutex("PICK SITE", "AUTOBROWSE STOPPED");
                                    break;
                                }
                                else
                                {
                                    updateTextUrlBrowsed(true,"Start to restart sites ...");
                                    frmCtrl.restartSiteListFromBrowsed(nFormNumber);
                                }
                                this.unlockMutex("PICK SITE", "AFTER RESTART");
                                goto BrowseAllSites;                                
                            }

                            nTryMutex = 0;
                            updateTextUrlBrowsed(bWithDebug, this.nFormNumber.ToString()+ " Start pick a site");
                            nCountMutex = 0;
                            stSite = null;

                            // Sites are tried in dictionary order, and the first one not reserved
                            // by another window (C == -100) is taken.
                            foreach (KeyValuePair<string, ControlForm.structSites> kvp in frmCtrl.dcSites)
                            {
                                nCountMutex = nCountMutex + 1;
                                stSite = kvp.Value;
                                if (stSite == null)
                                {
                                    updateTextUrlBrowsed(bWithDebug, this.nFormNumber.ToString() + " / Unable to fetch a site");
                                    logMsg(this.nFormNumber.ToString() + " / Unable to fetch a site");
                                    return;
                                }
                                
                                nSiteRespMsgCode = 0;
                                siteURL = "";
                                sSiteIPAddress = "";
                                httResponseCode = -1;
                                nRespCodeIndex = -1;
                                nLength = 0;
                                nPos = -1;
                                sDomain = "";
                                double nSiteSpeedTmp = -1;
                                
                                // Get the next site
                                nSiteRespMsgCode = stSite.C;
                                siteURL = kvp.Key;
                                sSiteIPAddress = stSite.I;
                                httResponseCode = stSite.H;
                                nRespCodeIndex = stSite.R;
                                nLength = stSite.TL;
                                nPos = stSite.N;
                                nSiteSpeedTmp = stSite.S;
                                if (sSiteIPAddress == null) sSiteIPAddress = "";

                                // Reserved by another window. Once every site is found reserved,
                                // the loop either stops, or releases the mutex, sleeps
                                // timeWaitSpread and starts over.
                                if (nSiteRespMsgCode == -100)
                                {
                                    nTryMutex = nTryMutex + 1;
                                    if (nTryMutex == nSites && nSites > 0)
                                    {
                                        updateTextUrlBrowsed(bWithDebug, this.nFormNumber.ToString() + " / All remained sites are reserved");
                                        if (!frmCtrl.bRestartBrowseAll)
                                        {
                                            _shouldStopBrowse = true;
                                            this.unlockMutex("PICK SITE", "ALL RESERVED");
                                        }
                                        else
                                        {
                                            i += 1;
                                            this.unlockMutex("PICK SITE", "FOR RESTART");
                                            updateTextUrlBrowsed(true, "Wait for sites to be restarted " + i.ToString());
                                            tStart = System.DateTime.Now;
                                            System.Threading.Thread.Sleep(this.timeWaitSpread);
                                            tStop = System.DateTime.Now;
                                            tsDeltaTime = tStop - tStart;
                                            dTotalTimeWait += tsDeltaTime.TotalMilliseconds;
                                            goto BrowseAllSites;
                                        }
                                    }
                                }
                                else
                                {
                                    
                                    i = 0;
                                    updateTextUrlBrowsed(true, this.nFormNumber.ToString() + " Validate site " + siteURL);
                                    if (siteURL == "")
                                    {
                                        iTestCondition = -700;
                                        _shouldStopBrowse = true;
                                    }
                                    else
                                    {
                                        updateTextUrlBrowsed(bWithDebug, this.nFormNumber.ToString() + " / Reserve for browse " + siteURL);
                                        // Sets the site's code to -100 so other windows skip it,
                                        // then releases the mutex; the checks below run without
                                        // it.
                                        frmCtrl.updateSiteListElement(siteURL, false, -100, "", -1, -1, -1, -1, -1, -1);
                                    }
                                    this.unlockMutex("PICK SITE","TO AUTOBROWSE");
                                    // A negative code from an earlier pass carries over as this
                                    // pass's error.
                                    if (nSiteRespMsgCode < 0 && nSiteRespMsgCode != -100)
                                    {
                                        updateTextUrlBrowsed(bWithDebug, this.nFormNumber.ToString() + " / Skip " + siteURL);
                                        iTestCondition = nSiteRespMsgCode;
                                        break;
                                    }
                                    nCount = siteURL.LastIndexOf('.');
                                    if (nCount > 0)
                                        sDomain = siteURL.Substring(nCount);
                                    else
                                    {
                                        iTestCondition = -1;
                                        break;
                                    }

                                    // Outside the specific domain, the site is rejected only when
                                    // its stored N is positive, its R is 0 and its stored code is
                                    // 200.
                                    if (bOnlySpecificDomain)
                                    {
                                        if (sDomain != this.sSpecificDomain)
                                            if (nPos > 0 && nRespCodeIndex == 0 && httResponseCode == 200)
                                            {
                                                iTestCondition = -2;
                                                break;
                                            }
                                    }
                                    
                                    if (!System.Text.RegularExpressions.Regex.IsMatch(siteURL, this.siteNameFormat, System.Text.RegularExpressions.RegexOptions.Singleline))
                                    {
                                        iTestCondition = -3;
                                        break;
                                    }

                                    if (!frmCtrl.checkBaseNameFormat(siteURL))
                                    {
                                        iTestCondition = -4;
                                        break;
                                    }

                                    if (frmCtrl.checkSiteInNotToBrowseList(siteURL))
                                    {
                                        iTestCondition = -7;
                                        break;
                                    }

                                    // No connection ends the whole loop through EndApp.
                                    if (!this.checkInternetConnection())
                                    {
                                        updateTextUrlBrowsed(bWithDebug,"Internet connection down...");
                                        logMsg("Internet connection down...please wait " + this.DNSWait.ToString() + " minutes");
                                        goto EndApp;
                                    }
                                    // A site whose last-two-label domain differs from its own name
                                    // has subdomains. With Skip checked it gets code -300 and is
                                    // excluded.
                                    this.domainName = getDomainNameFromBaseName(siteURL);
                                    if (this.domainName != siteURL)
                                    {
                                        updateTextUrlBrowsed(bWithDebug, this.nFormNumber.ToString()+" / Multidomain site " + siteURL);
                                        if (bSkipSubdomains)
                                        {
                                            updateTextUrlBrowsed(bWithDebug, this.nFormNumber.ToString() + " / Skip multidomain " + siteURL);
                                            this.lockMutex("REMOVAL MULTIDOMAINS ", siteURL);
                                            tStart = System.DateTime.Now;
                                            frmCtrl.updateSiteListElement(siteURL, false, -300, this.nextIPAddress, -1, -1, -1, -1, -1, -1);
                                            tStop = System.DateTime.Now;
                                            tsDeltaTime = tStop - tStart;
                                            dTotalTimeXML_C += tsDeltaTime.TotalMilliseconds;

                                            this.unlockMutex("REMOVAL MULTIDOMAINS ", siteURL);
                                            iTestCondition = -300;
                                            break;
                                        }
                                    }

                                    tStart = System.DateTime.Now;
                                    updateTextUrlBrowsed(bWithDebug,this.nFormNumber.ToString()+" / Get IP for " + siteURL);
                                    bWithWWW = false;
                                    if (frmCtrl.bUseIPFromFile && sSiteIPAddress != "")
                                    {
                                        nextIPAddress = sSiteIPAddress;
                                    }
                                    else
                                    {
                                        if (frmCtrl.bOnlyAlternateDNSServer)
                                        {
                                            nextIPAddress = frmCtrl.getIPAddressBySocketAll(siteURL, this.nFormNumber, frmCtrl.sDNSAlternateServerIP, 0);
                                            if (nextIPAddress == "-1")
                                            {
                                                nextIPAddress = frmCtrl.getIPAddressBySocketAll("www." + siteURL, this.nFormNumber, frmCtrl.sDNSAlternateServerIP, 0);
                                                if (frmCtrl.checkIPAddressFormat(nextIPAddress)) bWithWWW = true;
                                            }

                                        }
                                        else
                                        {
                                            nextIPAddress = frmCtrl.getIPAddress(siteURL, this.nFormNumber);
                                            if (nextIPAddress == "-1") nextIPAddress = frmCtrl.getIPAddress("www." + siteURL, this.nFormNumber);
                                            if (frmCtrl.checkIPAddressFormat(nextIPAddress)) bWithWWW = true;
                                        }
                                    }
                                    tStop = System.DateTime.Now;
                                    tsDeltaTime = tStop - tStart;
                                    dTotalTimeDNS += tsDeltaTime.TotalMilliseconds;
                                    if (nextIPAddress == "-1")
                                    {
                                        iTestCondition = -5;
                                        break;
                                    }

                                    // When the shared DNS error count reaches the limit, the
                                    // thread sleeps DNSWait minutes and resets the count.
                                    if (frmCtrl.nDNSErrorsCount == this.nMaxDNSErrors)
                                    {
                                        updateTextUrlBrowsed(true,"Too many DNS errors...please wait " + this.DNSWait.ToString() + " minutes");
                                        logMsg("Too many DNS errors...please wait " + this.DNSWait.ToString() + " minutes");
                                        System.Threading.Thread.Sleep(this.DNSWait*60000); //wait for DNSWait minutes
                                        frmCtrl.nDNSErrorsCount = 0;
                                    }
                                    
                                    bIPFound = false;
                                    nCount = 0;
                                    updateTextUrlBrowsed(bWithDebug,this.nFormNumber.ToString()+" / Try to reserve IP for "+siteURL);
                                    // Reserves the IP. When checkOutIPFromTable reports it busy
                                    // through bIPFound, the loop sleeps timeWaitSpread and
                                    // retries, and from the 10th try it passes bLongTimeWait true.
                                    do
                                    {
                                        nCount = nCount + 1;
                                        if (nCount == 10) 
                                        {
                                            bLongTimeWait = true;
                                            logMsg("IP " + this.nextIPAddress + " to be override from bussy " + nCount.ToString() + " for : "+siteURL);
                                        }
                                        lockMutex("CHECK OUT IP ", siteURL);
                                        tStart = System.DateTime.Now;
                                        dtLastIPDateAccess = frmCtrl.checkOutIPFromTable(nextIPAddress, siteURL, this.nFormNumber, ref bIPFound,bLongTimeWait);
                                        tStop = System.DateTime.Now;
                                        tsDeltaTime = tStop - tStart;
                                        dTotalTimeXML_C += tsDeltaTime.TotalMilliseconds;
                                        unlockMutex("CHECK OUT IP ", siteURL);
                                        if (bIPFound)
                                        {
                                            logMsg("IP " + this.nextIPAddress + " bussy " + nCount.ToString() + " for : "+siteURL );
                                            updateTextUrlBrowsed(true,"Wait for IP " + this.nextIPAddress + " bussy " + nCount.ToString() +" / "+siteURL);
                                            tStart = System.DateTime.Now;
                                            System.Threading.Thread.Sleep(this.timeWaitSpread);
                                            tStop = System.DateTime.Now;
                                            tsDeltaTime = tStop - tStart;
                                            dTotalTimeWait += tsDeltaTime.TotalMilliseconds;
                                        }

                                    } while (bIPFound);
                                    this.lastIPAddress = nextIPAddress;
                                    this.siteToBeBrowsed = siteURL;
                                    break;
                                }
                            }//end foreach
                        }
                        // Failed check: under the mutex, the code is recorded, the IP is released,
                        // and the site moves to SitesNotSpecifiedDomain for -2 or to SitesErrors
                        // otherwise.
                        if (iTestCondition < 0)
                        {
                            updateTextUrlBrowsed(bWithDebug,this.nFormNumber.ToString()+" / Move in error list "+siteURL);
                            lockMutex("UPDATE ERROR ", siteURL);
                            tStart = System.DateTime.Now;
                            frmCtrl.updateSiteListElement(siteURL, false, iTestCondition, "", -1, -1, -1, -1, -1, -1);
                            frmCtrl.checkInIPToTable(nextIPAddress, siteURL, this.nFormNumber);
                            if (iTestCondition == -2) frmCtrl.moveSiteFromMainToBrowsedList(siteURL, "Sites", "SitesNotSpecifiedDomain");
                            else frmCtrl.moveSiteFromMainToBrowsedList(siteURL, "Sites", "SitesErrors");
                            tStop = System.DateTime.Now;
                            tsDeltaTime = tStop - tStart;
                            dTotalTimeXML_C += tsDeltaTime.TotalMilliseconds;
                            unlockMutex("UPDATE ERROR ", siteURL);
                            logMsg("Site " + siteURL + " excluded from browse Test Condition: " + iTestCondition.ToString());
                        }
                        else
                        {
                            // Wait before reuse: base and spread each get 1000 ms extra, measured
                            // from the IP's last access.
                            waitRandomWaitTimeForBrowse(this.timeBaseWait + 1000, this.timeWaitSpread+1000, this.dtLastIPDateAccess);
                            
                            bool isBrowsed = false;
                            if (siteToBeBrowsed != "" && siteToBeBrowsed != null)
                            {
                                // Fresh dictionaries, so the pass starts with no pages or links
                                // from the previous site.
                                this.deleteDictionaries();
                                this.createDictionaries();
                                updateTextUrlBrowsed(bWithDebug, this.nFormNumber.ToString() + " / Start HTTP browse "+siteURL);
                                nTotalOutLinksDetected = 0;
                                isBrowsed = browseThread(stSite);
                                

                                updateTextUrlBrowsed(bWithDebug, this.nFormNumber.ToString() + " / Update found sites for " + siteURL);
                                lockMutex("UPDATE SITES ", siteURL);
                                tStart = System.DateTime.Now;
                                bool bOutSpecificDomainFound = false;
                                if (isBrowsed)
                                {
                                    if (this.bOnlySpecificDomain)
                                    {
                                        // Specific-domain mode: a site outside the domain whose
                                        // page returned 200 with no link into the domain gets -2
                                        // and is moved aside.
                                        if (sDomain != this.sSpecificDomain && this.nOutSpecificDomainLinks == 0
                                            && nLastHTTPResponseCode == 200)
                                        {
                                            iTestCondition = -2;
                                            frmCtrl.updateSiteListElement(siteURL, false, iTestCondition, lastIPAddress, nLastHTTPResponseCode, nLastPageNoInFile, this.nOutSpecificDomainLinks, nSiteSpeed, nLastPageRowNum, (nTotalOutLinksDetected + nLength));
                                            frmCtrl.moveSiteFromMainToBrowsedList(siteURL, "Sites", "SitesNotSpecifiedDomain");
                                            bOutSpecificDomainFound = true;
                                        }
                                    }

                                    if (!bOutSpecificDomainFound)
                                    {
                                        // Otherwise the links are offered to ControlForm as new
                                        // sites (when Discover New is on). The site's code goes up
                                        // by one, and the site moves to SitesBrowsedAll or
                                        // SitesBrowsed.
                                        if (this.bDiscoverNew) frmCtrl.updateSitesList(this.siteToBeBrowsed, this.dcLinks);
                                        frmCtrl.updateSiteListElement(siteURL, false, nSiteRespMsgCode + 1, lastIPAddress, nLastHTTPResponseCode, nLastPageNoInFile, this.nOutSpecificDomainLinks, nSiteSpeed, nLastPageRowNum, (nTotalOutLinksDetected+nLength));
                                        if (bBrowsedAll)
                                        {
                                            frmCtrl.moveSiteFromMainToBrowsedList(siteURL, "Sites", "SitesBrowsedAll");
                                        }
                                        else frmCtrl.moveSiteFromMainToBrowsedList(siteURL, "Sites", "SitesBrowsed");
                                    bBrowsedAll = false;
                                    }
                                }
                                else
                                {
                                    // Failed pass: code -800, and the site moves to the error
                                    // list.
                                    frmCtrl.updateSiteListElement(siteURL, false, -800, lastIPAddress, nLastHTTPResponseCode, nLastPageNoInFile, this.nOutSpecificDomainLinks, nSiteSpeed, nLastPageRowNum, (nTotalOutLinksDetected + nLength));
                                    frmCtrl.moveSiteFromMainToBrowsedList(siteURL, "Sites", "SitesErrors");
                                }

                                frmCtrl.checkInIPToTable(lastIPAddress, siteURL, this.nFormNumber);
                                tStop = System.DateTime.Now;
                                tsDeltaTime = tStop - tStart;
                                dTotalTimeXML_C += tsDeltaTime.TotalMilliseconds;
                                this.unlockMutex("UPDATE SITES ", siteURL);
                                this.deleteDictionaries();
                                this.deleteDataTable();
                            
                            }
                            tStart = System.DateTime.Now;
                            // Pause between sites, counted as wait time.
                            System.Threading.Thread.Sleep(this.nWaitBetweenSites);
                            tStop = System.DateTime.Now;
                            tsDeltaTime = tStop - tStart;
                            dTotalTimeWait += tsDeltaTime.TotalMilliseconds;
                        }
                    }//end while
                // Reached when the loop ends or when the connection check fails.
                EndApp:
                    updateTextUrlBrowsed(bWithDebug,this.nFormNumber.ToString()+" / Final update ");
                    lockMutex("FINAL UPDATE SITES", "");
                    int nChars = frmCtrl.writeSitesXML();
                    unlockMutex("FINAL UPDATE SITES", "");
                    updateTextUrlBrowsed(true,"Auto browse finalized " + (nBytesDownloaded / (1024.0 * 1024.0)).ToString("0.00") + " MB downloaded" );
                    logMsg("Auto browse finalized " + (nBytesDownloaded / (1024.0 * 1024.0)).ToString("0.00") + " MB downloaded");
                    if (!this.checkInternetConnection()) { updateTextUrlBrowsed(true,"Internet connection down...all browse finalized " + (nBytesDownloaded / (1024.0 * 1024.0)).ToString("0.00") + " MB downloaded");
                    logMsg("Internet connection down...");
                    }
                    isSafeToCloseForm = true;
                    updateStopButton(false);
                }
                catch (Exception e)
                {
                    MessageBox.Show("Form number: "+this.nFormNumber.ToString()+"\r\n Site: " + siteURL + "\r\nMessage: " + e.Message+"\r\n Stack Trace: "+e.StackTrace.ToString(),"autoBrowseThread");                        
                }
            } finally
            {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Acquires the process-wide Utils._mSincron and records which code location holds it. A
        /// second lock from this window before unlock throws instead of blocking, so every lock
        /// must be paired with unlockMutex using the same location string. Time spent waiting is
        /// added to dTotalTimeMutex.
        /// </summary>
        public void lockMutex(string sCodeLocation, string sAdditionalInfo)
        {
            try {
            if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            tStart = System.DateTime.Now;
            if (this.sLastCodeLocation != "") throw (new Exception(nFormNumber.ToString() + "Mutex is already on "+sLastCodeLocation+sLastAdditionalInfo+" new action "+sCodeLocation+sAdditionalInfo));

                if (!this.isMutexOn)
                {
                    Utils._mSincron.WaitOne();
                    this.isMutexOn = true;
                    this.sLastCodeLocation = sCodeLocation;
                }
                else 
                    throw (new Exception(nFormNumber.ToString() + "Mutex and is already on "+sLastCodeLocation+sLastAdditionalInfo+" / "+sCodeLocation+sAdditionalInfo));

             tStop = System.DateTime.Now;
                tsDeltaTime = tStop - tStart;
                dTotalTimeMutex += tsDeltaTime.TotalMilliseconds;

            }finally {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Releases Utils._mSincron. It throws if the location differs from the one that locked it,
        /// or if this window holds nothing. ReleaseMutex must run on the thread that called
        /// WaitOne, so lock and unlock belong on the same thread.
        /// </summary>
        public void unlockMutex(string sCodeLocation, string sAdditionalInfo)
        {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                tStart = System.DateTime.Now;
                if (this.sLastCodeLocation != sCodeLocation) throw (new Exception(nFormNumber.ToString() + "Release another code location Last Lock: " + sLastCodeLocation + sLastAdditionalInfo + " Try Unlock: " + sCodeLocation + sAdditionalInfo));
                if (this.isMutexOn)
                {
                    Utils._mSincron.ReleaseMutex();
                    this.isMutexOn = false;
                    this.sLastCodeLocation = "";
                }
                    else throw (new Exception(nFormNumber.ToString()+"Try to release unlocked mutex / "+sCodeLocation+sAdditionalInfo));                
                tStop = System.DateTime.Now;
                tsDeltaTime = tStop - tStart;
                dTotalTimeMutex += tsDeltaTime.TotalMilliseconds;
            } finally
            {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Writes through Utils.logMsg with the window number and # in front, and adds the time
        /// taken to dTotalTimeLog.
        /// </summary>
        public void logMsg(string msg)
        {
            try
            {
                    if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                tStart = System.DateTime.Now;
                Utils.logMsg(nFormNumber.ToString() + "#" + msg);
                tStop = System.DateTime.Now;
                tsDeltaTime = tStop - tStart;
                dTotalTimeLog += tsDeltaTime.TotalMilliseconds;
            } finally
            {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// While browsing runs, closing is cancelled and a notice is shown. Otherwise the window is
        /// removed from the running count and the end is logged.
        /// </summary>
        private void MainFormFormClosing(object sender, FormClosingEventArgs e)
        {
         try {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            if (!isSafeToCloseForm)
            {
                Info.Dsp("Please stop the browsing first", "Browse / " + this.nFormNumber.ToString(), this, true);
                e.Cancel = true;
                return;
            }
            frmCtrl.nTotalFormsRunning--;
            logMsg("END APP " + "------------------------------------------------------------------------------------------");
         } finally
         {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Opens a blocking TCP connection to the IP and port with ReceiveTimeout set to
        /// nHTTPTimeOut. It returns null on any failure, closing a partly made socket; malformed IP
        /// text also ends as null because IPAddress.Parse throws inside the try.
        /// </summary>
        private Socket ConnectSocket(string serverIP, int port)
        {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                Socket s = null;
                Socket sLocal = null;
                try
                {
                    System.Net.IPAddress ipA = System.Net.IPAddress.Parse(serverIP);
                    System.Net.IPEndPoint ipEnd = new System.Net.IPEndPoint(ipA, port);
                    sLocal = new System.Net.Sockets.Socket(ipEnd.AddressFamily, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
                    sLocal.ReceiveTimeout = this.nHTTPTimeOut;
                    sLocal.Connect(ipEnd);
                    if (sLocal.Connected) s = sLocal;
                    return s;
                }
                catch (Exception)
                {
                    if (sLocal != null)
                    {
                        sLocal.Close();
                        s = null;
                    }
                    return null;
                }
            } finally
            {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Connects asynchronously and waits up to nTimeout ms on the shared event. On success both
        /// timeouts are set and the socket is returned. A failed connect rethrows the callback's
        /// exception, and no answer in time closes the socket and throws TimeoutException. The
        /// event and result fields are static and shared by all windows.
        /// </summary>
        public Socket ConnectSocketWithTimeout(string serverIP, int port, int nTimeout)
        {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                MainForm.socketTimeoutObject.Reset();
                exceptionSocket = null;
                bConnected = false;
                Socket s = null;
                try
                {
                    System.Net.IPAddress ipA = System.Net.IPAddress.Parse(serverIP);
                    System.Net.IPEndPoint ipEnd = new System.Net.IPEndPoint(ipA, port);

                    s = new Socket(ipEnd.AddressFamily, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
                    s.BeginConnect(serverIP, port, new AsyncCallback(TCPCallBackAction), s);

                    if (MainForm.socketTimeoutObject.WaitOne(nTimeout, true))
                    {
                        if (bConnected)
                        {
                            s.SendTimeout = nTimeout;
                            s.ReceiveTimeout = nTimeout;
                            return s;
                        }
                        else throw exceptionSocket;
                    }
                    else
                    {
                        s.Close();
                        throw new TimeoutException("Time out connecting to " + serverIP);
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
                finally
                {
                    s = null;
                }
            } finally
            {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Completes the connect started by BeginConnect and records success or the exception. The
        /// event is set in finally, so the waiting thread always wakes.
        /// </summary>
        private void TCPCallBackAction(IAsyncResult IResult)
        {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                try
                {
                    bConnected = false;
                    Socket localsWithTimeout = IResult.AsyncState as Socket;
                    if (localsWithTimeout.Connected)
                    {
                        localsWithTimeout.EndConnect(IResult);
                        bConnected = true;
                    }
                    else localsWithTimeout.EndConnect(IResult);
                }
                catch (Exception e)
                {
                    bConnected = false;
                    exceptionSocket = e;
                }
                finally
                {
                    MainForm.socketTimeoutObject.Set();
                }
            } finally
            {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Sends a plain HTTP/1.1 GET for url to serverIP, with Host set to sHostName and
        /// Connection: Close. It reads until the server closes or nMaxSize bytes arrive. For status
        /// 200 it returns the whole response text, headers included. Redirects 301, 302 and 303
        /// return empty with sNewLocation taken from the Location header; every other outcome
        /// returns empty and is told apart by nLastHTTPResponseCode.
        /// </summary>
        public string retr(string serverIP, string sHostName, string port, string url, string referer, bool bWithWWW, ref string sNewLocation)
        {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                string sResponse = "";
                Socket s = null;
                this.nLastHTTPResponseCode = 0;
                string sHttpRequest = "";
                string sRequest = "";
                byte[] sendbytes = null;
                byte[] bytesFromWebServer = null;
                byte[] bytesToBeReceived = null;
                byte[] bytesReceived = null;
                string sLog;
                this.nSiteSpeed = 0;
                System.Text.StringBuilder sbrReceive = new System.Text.StringBuilder(nMaxSize);
                try
                {
                    tStart = System.DateTime.Now;
                    url = url.Trim();
                    // An empty port means 80; a non-numeric port throws and ends as -889.
                    if (port == null || port == "") port = "80";
                    sRequest = "GET " + url + " HTTP/1.1\r\n" +
                               "Host: " + sHostName + "\r\n" +
                               "User-Agent: " + frmCtrl.sUserAgent + "\r\n" +
                               "Referer: " + referer + "\r\n" +
                               "Connection: Close\r\n\r\n";
                    sHttpRequest = sRequest;
                    if (Utils.bDebug) logMsg("Request: " + sHttpRequest);
                    sendbytes = System.Text.Encoding.ASCII.GetBytes(sHttpRequest);
                    bytesFromWebServer = new byte[nMaxSize];
                    bytesToBeReceived = new byte[nMaxSize];
                    byte[] recBytes = new byte[512];
                    // A failed connect returns empty with -801 before anything is sent.
                    s = this.ConnectSocket(serverIP, int.Parse(port.Trim()));
                    if (s == null)
                    {
                        nLastHTTPResponseCode = -801;
                        return "";
                    }
                    s.Send(sendbytes, sendbytes.Length, SocketFlags.None);
                    int i = 0;

                    int nBytesToBeReceived = 0;
                    // Reads 512-byte pieces into an nMaxSize buffer. Receive returns 0 when the
                    // server closes, which Connection: Close makes the normal end, and reading
                    // also stops once the buffer is full. Example: a 1,500,000-byte answer with
                    // nMaxSize 1,000,000 keeps the first 1,000,000 bytes.
                    do
                    {
                        bytesReceived = recBytes;
                        nBytesToBeReceived = s.Receive(bytesReceived, bytesReceived.Length, SocketFlags.None);
                        for (int x = 0; x < nBytesToBeReceived && i < nMaxSize; x++)
                        {
                            bytesToBeReceived[i++] = bytesReceived[x];
                        }
                    }
                    while (nBytesToBeReceived > 0 && i < nMaxSize);
                    // Receiving no bytes at all throws, and the catch logs it and sets -889.
                    if (i == 0) throw new Exception("Null response from web server " + sHostName);
                    else nBytesToBeReceived = i;
                    sLog = System.Text.Encoding.UTF8.GetString(bytesToBeReceived, 0, nBytesToBeReceived);
                    sHttpRequest = "";
                    // With Content or debug on, the raw bytes decoded as UTF-8 are saved before
                    // further decoding, in one file per row number.
                    if (bWithContent || Utils.bDebug)
                    {
                        sHttpRequest = Utils.getFolderForFile(baseUrl, "Content");
                        System.IO.FileInfo ofn = new System.IO.FileInfo(sHttpRequest + "Content_" + baseUrl + "_lastPageBrowsed_Unchunked" + nNextPageRowNum.ToString() + ".txt");
                        System.IO.StreamWriter ds = ofn.CreateText();
                        ds.Write(sRequest);
                        ds.WriteLine("------------------------------");
                        ds.WriteLine("Bytes received: " + nBytesToBeReceived.ToString());
                        ds.WriteLine("----------------------------------------------------------------------------------");
                        ds.Write(sLog);
                        ds.Flush();
                        ds.Close();
                        ds = null;
                        ofn = null;
                    }

                    //Get only the data without HTTP header
                    int nDataPos = 0;
                    // Splits the header from the raw bytes; nDataPos is the first body byte.
                    string sResponseHdr = this.getHTTPHeader(ref bytesToBeReceived, ref nDataPos);
                    bool bChunkedData = false;
                    // The body counts as chunked only when the header has both
                    // "Transfer-Encoding:" and "chunked", each matched with case.
                    if (sResponseHdr.IndexOf("Transfer-Encoding:") != -1)
                    {
                        if (sResponseHdr.IndexOf("chunked") != -1) bChunkedData = true;
                    }
                    int nChunkPos = 0;
                    int iEndChunked = 0;
                    string sResp = "";
                    int iToken = 0;
                    string szContent = "";
                    bool bEndFound = false;
                    int j = 0;
                    // Chunked body: the header text is kept first. For each chunk the hex size
                    // line is read up to CRLF, that many bytes are copied with zero bytes dropped
                    // and decoded as UTF-8, and the CR/LF run before the next size line is
                    // skipped. Example: "1a\r\n" followed by 26 data bytes gives one 26-byte
                    // piece. A size line that is not pure hex throws and ends as -889.
                    if (bChunkedData)
                    {
                        sbrReceive.Append(sResponseHdr);
                        nChunkPos = nDataPos;
                        while (iToken < nBytesToBeReceived)
                        {
                            bEndFound = false;
                            for (iToken = nChunkPos; iToken < nBytesToBeReceived; iToken++)
                            {
                                if (bytesToBeReceived[iToken] == 13 && bytesToBeReceived[iToken + 1] == 10)
                                {
                                    iEndChunked = iToken + 1;
                                    bEndFound = true;
                                    break;
                                }
                            }
                            if (bEndFound)
                            {
                                sResp = "";
                                sResp = System.Text.Encoding.GetEncoding("ASCII").GetString(bytesToBeReceived, nChunkPos, (iEndChunked - nChunkPos)).Trim();
                                if (sResp.Length == 3) sResp = "0" + sResp;
                                if (sResp.Length == 2) sResp = "00" + sResp;
                                int chunkLength1;
                                chunkLength1 = int.Parse(sResp, System.Globalization.NumberStyles.HexNumber);
                                if (chunkLength1 < 0) break;
                                // A size beyond the bytes received, as when nMaxSize cut the
                                // response short, is reduced to what is left.
                                if (chunkLength1 > nBytesToBeReceived - (iEndChunked + 1))
                                    chunkLength1 = Math.Max(0, nBytesToBeReceived - (iEndChunked + 1));
                                j = 0;
                                for (int x = iEndChunked + 1; x < iEndChunked + 1 + chunkLength1; x++)
                                {
                                    if (bytesToBeReceived[x] != 0)
                                    {
                                        bytesFromWebServer[j] = bytesToBeReceived[x];
                                        j++;
                                    }
                                }
                                // Decodes chunkLength1 bytes from the start of the reused
                                // bytesFromWebServer buffer.
                                szContent = utf8.GetString(bytesFromWebServer, 0, chunkLength1);
                                sbrReceive.Append(szContent);
                                nChunkPos = iEndChunked + chunkLength1 + 1;
                                for (iToken = nChunkPos; iToken < nBytesToBeReceived; iToken++)
                                {
                                    if (bytesToBeReceived[iToken] == 13 || bytesToBeReceived[iToken] == 10)
                                    {
                                        nChunkPos = nChunkPos + 1;
                                    }
                                    else
                                    {
                                        iToken = iToken + 1;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Not chunked: headers and body are decoded together as UTF-8.
                        sbrReceive.Append(utf8.GetString(bytesToBeReceived, 0, nBytesToBeReceived));
                    }
                    sResponse = sbrReceive.ToString();
                    if (sResponse == null || sResponse == "")
                    {
                        nLastHTTPResponseCode = -802;
                        return "";
                    }

                    // The status line is the header's first line. A header without CRLF, as when
                    // no blank line was found, gives -803.
                    int indexEOL = sResponseHdr.IndexOf("\r\n");
                    string strMsgResponse = "";
                    if (indexEOL != -1) strMsgResponse = sResponseHdr.Substring(0, sResponseHdr.IndexOf("\r\n")); else
                    {
                        nLastHTTPResponseCode = -803;
                        return "";
                    }

                    sHttpRequest = "";
                    // robots.txt responses are always saved as R_<site>_robots.txt, which
                    // checkPageInRobotsTxt reads; other pages are saved only with Content on.
                    if (bWithContent || url == "/robots.txt")
                    {
                        sHttpRequest = Utils.getFolderForFile(baseUrl, "Content");
                        string sFileName = "";
                        if (url == "/robots.txt")
                        {
                            sFileName = "R_" + baseUrl + "_robots.txt";
                        }
                        else
                        {
                            sFileName = "Content_" + baseUrl + "_lastPageBrowsed_" + nNextPageRowNum.ToString() + ".txt";
                        }
                        System.IO.FileInfo ofn = new System.IO.FileInfo(sHttpRequest + sFileName);
                        System.IO.StreamWriter ds = ofn.CreateText();
                        ds.WriteLine("<HTTPREQUEST>");
                        ds.Write(sRequest);
                        ds.WriteLine("<HTTPRESPONSE>");
                        ds.Write(sResponse);
                        ds.Flush();
                        ds.Close();
                        ds = null;
                        ofn = null;
                    }

                    this.nBytesDownloaded += sResponse.Length;
                    sNewLocation = "";
                    // Status codes are found by substring search in the status line, in this
                    // order, so the first listed code present wins. Example: "HTTP/1.1 404 Not
                    // Found" contains none of the earlier codes and gives -404.
                    if (strMsgResponse.IndexOf("200") != -1)
                    {
                        nLastHTTPResponseCode = 200;
                        return sResponse;
                    }

                    if (strMsgResponse.IndexOf("301") != -1)
                    {
                        nLastHTTPResponseCode = 301;
                        sNewLocation = getLocationFromPage(ref sResponseHdr);
                        return ("");
                    }

                    if (strMsgResponse.IndexOf("302") != -1)
                    {
                        nLastHTTPResponseCode = 302;
                        sNewLocation = getLocationFromPage(ref sResponseHdr);
                        return ("");
                    }

                    if (strMsgResponse.IndexOf("303") != -1)
                    {
                        nLastHTTPResponseCode = 303;
                        sNewLocation = getLocationFromPage(ref sResponseHdr);
                        return ("");
                    }

                    // Error statuses are stored negated, and any other status line gives -888.
                    if (strMsgResponse.IndexOf("400") != -1)
                    { nLastHTTPResponseCode = -400; return ""; }

                    if (strMsgResponse.IndexOf("403") != -1)
                    { nLastHTTPResponseCode = -403; return (""); }

                    if (strMsgResponse.IndexOf("404") != -1)
                    { nLastHTTPResponseCode = -404; return (""); }

                    if (strMsgResponse.IndexOf("500") != -1)
                    { nLastHTTPResponseCode = -500; return (""); }

                    if (strMsgResponse.IndexOf("501") != -1)
                    { nLastHTTPResponseCode = -501; return (""); }

                    if (strMsgResponse.IndexOf("503") != -1)
                    { nLastHTTPResponseCode = -503; return (""); }

                    nLastHTTPResponseCode = -888;
                    return("");

                }
                catch (Exception e)
                {
                    // Any exception, including socket timeouts and parse errors, is logged and
                    // becomes -889 with empty text.
                    logMsg("Exception on GET url: " + url + " Exception message: " + e.Message + " Exception stack trace " + e.StackTrace.ToString());
                    nLastHTTPResponseCode = -889;
                    sResponse = "";
                    return("");
                }
                finally
                {
                    tStop = System.DateTime.Now;
                    tsDeltaTime = tStop - tStart;
                    dTotalTimeHTTP += tsDeltaTime.TotalMilliseconds;
                    // Speed in KB per second of response text. Example: 51,200 characters in 2
                    // seconds give 25.
                    if (sResponse != null && sResponse != "" && tsDeltaTime.TotalSeconds > 0)
                    {
                        nSiteSpeed = sResponse.Length / (tsDeltaTime.TotalSeconds * 1024.0);
                    }
                    sResponse = null;
                    sendbytes = null;
                    bytesFromWebServer = null;
                    // The socket is closed on every path.
                    if (s != null)
                    {
                        s.Close();
                        s = null;
                    }
                }
            } finally
            {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Finds the first CR LF CR LF in the buffer and returns the bytes before its final LF as
        /// UTF-8, so the header text ends in "\r\n\r". nDataPos is the byte after that LF. Example:
        /// in "HTTP/1.1 200 OK\r\n\r\nX" the sequence starts at 15, iPos is 18 and nDataPos is 19,
        /// pointing at X. With no blank line the header is empty and nDataPos is 1.
        /// </summary>
        public string getHTTPHeader(ref byte[] responseBytes, ref int nDataPos)
        {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                int iPos = 0;
                for (int i = 0; i < responseBytes.Length; ++i) if (responseBytes[i] == 13 && responseBytes[i + 1] == 10 && responseBytes[i + 2] == 13 && responseBytes[i + 3] == 10)
                    {
                        iPos = i + 3;
                        break;
                    }
                nDataPos = iPos + 1;
                return utf8.GetString(responseBytes, 0, iPos);
            } finally
            {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        public string getLocationFromPage(ref string sPage)
        {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
                string sLine;
                string sLocation = "";
                string[] sHeaderLines;
                sHeaderLines = sPage.Split(new string[] { "\r\n" }, StringSplitOptions.None);
                for (int i = 0; i < sHeaderLines.Length; i++)
                {
                    sLine = sHeaderLines[i].Trim();
                    if (sLine.Length > 10 && sLine.Substring(0, 9).ToLower() == "location:")
                    {
                        sLocation = sLine.Substring(10);
                        break;
                    }
                }
                return sLocation;
            } finally
            {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// The checkbox handlers copy each box into its field at once, so a change applies even
        /// while the worker runs.
        /// </summary>
        private void CheckBoxDebugCheckedChanged(object sender, EventArgs e)
        {
            this.bWithDebug = this.checkBoxDebug.Checked;
        }

        private void CheckBoxSkipSubdomainsCheckedChanged(object sender, EventArgs e)
        {
            this.bSkipSubdomains = this.checkBoxSkipSubdomains.Checked;
        }
        
        private void CheckBoxHTMLTitleCheckedChanged(object sender, EventArgs e)
        {
            this.bHTMLTitle = this.checkBoxHTMLTitle.Checked;
        }

        private void CheckBoxDiscoverNewCheckedChanged(object sender, EventArgs e)
        {
            this.bDiscoverNew = this.checkBoxDiscoverNew.Checked;
        }

        private void CheckBoxOnlySpecificDomainCheckedChanged(object sender, EventArgs e)
        {
            this.bOnlySpecificDomain = this.checkBoxOnlySpecificDomain.Checked;
        }

        private void CheckBoxContentCheckedChanged(object sender, EventArgs e)
        {
            this.bWithContent = this.checkBoxContent.Checked;
        }

        /// <summary>
        /// The text handlers keep the previous value when the text is not an integer, whereas
        /// readFormSettings throws.
        /// </summary>
        private void TextBoxDNSWaitTextChanged(object sender, EventArgs e)
        {
            int nValue;
            if (int.TryParse(this.textBoxDNSWait.Text.ToString(), out nValue)) this.DNSWait = nValue;
        }

        private void TextBoxDNSErrorsTextChanged(object sender, EventArgs e)
        {
            int nValue;
            if (int.TryParse(this.textBoxDNSErrors.Text.ToString(), out nValue)) this.nMaxDNSErrors = nValue;
        }

        private void TextBoxTimeoutTextChanged(object sender, EventArgs e)
        {
            int nValue;
            if (int.TryParse(this.textBoxTimeout.Text.ToString(), out nValue)) this.nHTTPTimeOut = nValue;
        }

        private void TextBoxBaseWaitTextChanged(object sender, EventArgs e)
        {
            int nValue;
            if (int.TryParse(this.textBoxBaseWait.Text.ToString(), out nValue)) this.timeBaseWait = nValue;
        }

        private void TextBoxWaitSpreadTextChanged(object sender, EventArgs e)
        {
            int nValue;
            if (int.TryParse(this.textBoxWaitSpread.Text.ToString(), out nValue)) this.timeWaitSpread = nValue;
        }

        private void TextBoxWaitSitesTextChanged(object sender, EventArgs e)
        {
            int nValue;
            if (int.TryParse(this.textBoxWaitSites.Text.ToString(), out nValue)) this.nWaitBetweenSites = nValue;
        }

        /// <summary>
        /// Designer-created controls; their layout and default values are set in
        /// InitializeComponent.
        /// </summary>
        private System.Windows.Forms.Button buttonProfiler;
        private System.Windows.Forms.CheckBox checkBoxOnlySpecificDomain;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.CheckBox checkBoxDiscoverNew;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.CheckBox checkBoxHTMLTitle;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.CheckBox checkBoxDebug;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.CheckBox checkBoxAggregate;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.CheckBox checkBoxContent;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox textBoxCommitSites;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox textBoxWaitSites;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox checkBoxSkipSubdomains;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBoxDNSErrors;
        private System.Windows.Forms.Label labelDNSErrors;
        private System.Windows.Forms.TextBox textBoxDNSWait;
        private System.Windows.Forms.Label labelDNSWait;
        private System.Windows.Forms.Label labelUrlBrowsed;
        private System.Windows.Forms.TextBox textBoxSiteNameFormat;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Button buttonAutoBrowse;
        private System.Windows.Forms.TextBox textBoxSize;
        private System.Windows.Forms.TextBox textBoxTimeout;
        private System.Windows.Forms.Label labelTimeout;
        private System.Windows.Forms.Label label1Size;
        private System.Windows.Forms.TextBox textBoxRedirects;
        private System.Windows.Forms.Label labelRedirects;
        private System.Windows.Forms.Label labelSpread;
        private System.Windows.Forms.Label labelBase;
        private System.Windows.Forms.TextBox textBoxBaseWait;
        private System.Windows.Forms.TextBox textBoxWaitSpread;
        private System.Windows.Forms.Label labelLevel;
        private System.Windows.Forms.TextBox textBoxLevel;
        private System.Windows.Forms.Button buttonStop;
        #endregion
    }
}
