/*
 * A Windows Forms dialog that works on a site name typed by the user and does two jobs: it builds
 * a list of inbound links by scanning extracted-link files on disk, and it writes an XML sitemap
 * from stored page records. The inbound scan runs on a worker thread started by the Start button.
 * scanForInboundLinks walks the root folder recursively through scanExtractedLinks, gathers
 * matching records into dcInLinks, writes them to disk, and re-enables the buttons through helpers
 * that marshal onto the UI thread. The sitemap is built on the UI thread, inside the click
 * handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;


namespace Crawler
{
    public class CalculateInbound : Form
    {
        /// <summary>
        /// Set by the Stop button and cleared at each Start. scanExtractedLinks checks it before
        /// each file and each subdirectory, so a stop takes effect only between files, never while
        /// a file is being read.
        /// </summary>
        public bool _bStopCalculate = false;
        private string siteToBeCalculated = "";
        /// <summary>
        /// Read by FormClosing to refuse closing while set; cleared when scanForInboundLinks ends,
        /// normally or on an exception.
        /// </summary>
        public bool _bCalculateIsRunning = false;           // signal that the calculation is still running on background
        /// <summary>
        /// Passed to MainForm.DDReadText when page records are loaded for the sitemap.
        /// </summary>
        private ControlForm frmCtrl = null;
        private MainForm.structLinks sL;
        /// <summary>
        /// Holds the links of one file at a time; it is cleared before and after each file is read.
        /// </summary>
        Dictionary<int, MainForm.structLinks> dcOutLinks = new Dictionary<int, MainForm.structLinks>();
        /// <summary>
        /// Collects the matches from every file scanned in one run, keyed by the counter i.
        /// </summary>
        Dictionary<int, MainForm.structLinks> dcInLinks = new Dictionary<int, MainForm.structLinks>();
        private GroupBox groupBox3;
        private GroupBox groupBox2;
        private GroupBox groupBox1;
        private Button buttonSitemap;
        private Button buttonStopCalculate;
        private Button buttonStartCalculate;
        private TextBox textBoxSite;
        private Label labelWhatHappens;
        private Label label1;
        /// <summary>
        /// Page records loaded by createSiteMap and handed to DDWriteSiteMap.
        /// </summary>
        private Dictionary<int, Crawler.MainForm.structPages> dcPages = new Dictionary<int, MainForm.structPages>();
        /// <summary>
        /// Running key for dcInLinks. It is reset to 0 at each Start and incremented before each
        /// Add, so keys start at 1 and stay unique across the whole recursive walk.
        /// </summary>
        private int i = 0;
        private IContainer components = null;
        public class structInboundtLinks
        {
            public string U;
            public string L;
            public string O;
            public string D;
            public int N;           
        }


        /// <summary>
        /// Enables or disables Stop from any thread. On a worker thread it queues itself onto the
        /// UI thread with BeginInvoke and returns without waiting, so the change is applied later.
        /// </summary>
        private void updateStopCalculateButton(bool value)
        {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);

                if (this.InvokeRequired)
                {
                    this.BeginInvoke(new ButtonParameterDelegate(updateStopCalculateButton), new object[] { value });
                    return;
                }
                buttonStopCalculate.Enabled = value;
            }
            finally
            {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
        /// <summary>
        /// Shared by the three button helpers, which all take a single bool.
        /// </summary>
        delegate void ButtonParameterDelegate(Boolean value);

        private void updateStartCalculateButton(bool value)
        {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);

                if (this.InvokeRequired)
                {
                    this.BeginInvoke(new ButtonParameterDelegate(updateStartCalculateButton), new object[] { value });
                    return;
                }
                buttonStartCalculate.Enabled = value;
            }
            finally
            {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
        /// <summary>
        /// Same pattern as the other button helpers, applied to the sitemap button.
        /// </summary>
        private void updateStartSitemap(bool value)
        {
            try
            {
                if (Utils.isProfilingOn) Utils.startProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);

                if (this.InvokeRequired)
                {
                    this.BeginInvoke(new ButtonParameterDelegate(updateStartSitemap), new object[] { value });
                    return;
                }
                buttonSitemap.Enabled = value;
            }
            finally
            {
                if (Utils.isProfilingOn) Utils.stopProfiler(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }


        /// <summary>
        /// Keeps ctrlForm for later use by createSiteMap.
        /// </summary>
        public CalculateInbound(ControlForm ctrlForm)
        {
            InitializeComponent();
            frmCtrl = ctrlForm;
        }
        void ButtonStartCalculateClick(object sender, EventArgs e)
        {
            try
            {
                i = 0;
                // An empty result after trimming and normalising stops here, before any state
                // changes.
                siteToBeCalculated = textBoxSite.Text.ToString().Trim().ToLower().Replace("www.", "");
                if (siteToBeCalculated == "")
                {
                    MessageBox.Show("Please complete the site name");
                    return;
                }
                // Flags and buttons are set on the UI thread before the thread starts, so the
                // worker's final clear of _bCalculateIsRunning cannot be overwritten by these
                // lines.
                _bStopCalculate = false;
                buttonStartCalculate.Enabled = false;
                buttonStopCalculate.Enabled = true;
                buttonSitemap.Enabled = false;
                _bCalculateIsRunning = true;
                ThreadStart ts = new ThreadStart(scanForInboundLinks);
                // A new Thread is a foreground thread by default, so the process stays alive until
                // the scan ends.
                Thread t = new Thread(ts);
                t.Start();
            }
            catch (Exception ex)
            {
                Info.Dsp(ex.Message, "Calculate Inbound Links", this, true);
            }
        }

        void ButtonStopCalculateClick(object sender, EventArgs e)
        {
            // Only asks the scan to stop; _bCalculateIsRunning is cleared and Start enabled again by
            // scanForInboundLinks once it reaches the end, so neither a close nor a second scan can
            // begin before then.
            _bStopCalculate = true;
            buttonStopCalculate.Enabled = false;
        }
        /// <summary>
        /// Thread body for the inbound scan. Because a stopped scan still returns normally from
        /// scanExtractedLinks, whatever was found before the stop is still written to
        /// T_&lt;site&gt;_InboundLinks.txt in the Links folder.
        /// </summary>
        private void scanForInboundLinks()
        {
            try
            {
                dcOutLinks.Clear();
                dcInLinks.Clear();

                scanExtractedLinks(siteToBeCalculated, Utils.sRootFolder);

                updateTextWhatHappens(true,"Write resulted file on disk " + dcInLinks.Count.ToString() + " in links");
                MainForm.DDWriteText(dcInLinks, (Utils.getFolderForFile(siteToBeCalculated, "Links")) + "T_" + siteToBeCalculated + "_InboundLinks.txt");

                updateTextWhatHappens(true, "Completed. Found " + dcInLinks.Count.ToString() + " in links");
                dcOutLinks.Clear();
                dcInLinks.Clear();
                // Button changes are queued to the UI thread; the running flag is cleared only
                // after they are queued.
                updateStopCalculateButton(false);
                updateStartCalculateButton(true);
                updateStartSitemap(true);
                _bCalculateIsRunning = false;
            }
            catch (Exception ex)
            {
                // Mirrors the normal ending so the form can be closed and a new scan started after
                // a failure.
                updateStopCalculateButton(false);
                updateStartCalculateButton(true);
                updateStartSitemap(true);
                _bCalculateIsRunning = false;
                Info.Dsp(ex.Message + "\r\n" + ex.StackTrace.ToString()+ "\r\n Root Folder " +Utils.sRootFolder, "Calculate Inbound Links", this, true);
            }
        }

        /// <summary>
        /// Depth-first walk: the files of a folder are handled first, then each subdirectory is
        /// handled recursively with the same site name.
        /// </summary>
        void scanExtractedLinks(string sSiteBaseName, string sDirectoryPath)
        {
            string  sFileName = "";
            string sFullFileName = "";
            string sThisSite = "";
            DirectoryInfo dirInfo = new DirectoryInfo(sDirectoryPath);                  // the directory to analyze

            if (!dirInfo.Exists) return;

            updateTextWhatHappens(true, "Scan " + sDirectoryPath);
            foreach (FileInfo fileInfo in dirInfo.GetFiles(@"T_*_EL_*_.txt"))
            {
                if (_bStopCalculate)
                {
                    break;
                }
                sFileName = fileInfo.Name;
                sFullFileName = fileInfo.FullName;
                // Guards the Substring below, which needs "_EL_" to be present.
                if (sFileName.IndexOf("_EL_") == -1)
                    continue;

                // The text between the "T_" prefix and "_EL_" names the file's own site. For
                // example, "T_example.org_EL_3_.txt" has "_EL_" at index 13, so this takes
                // Substring(2, 11), which is "example.org".
                sThisSite = sFileName.Substring(2, sFileName.IndexOf("_EL_") - 2);
               
                dcOutLinks.Clear();
                updateTextWhatHappens(true, "Start to read " + sFullFileName + " from " + sThisSite);
                MainForm.DDReadText(ref dcOutLinks, sFullFileName);

                foreach (int key in dcOutLinks.Keys)
                {
                    sL = dcOutLinks[key];
                    if (sL.O == sSiteBaseName)
                    {
                        i++;
                        // The copied record now carries the site whose file it came from in O,
                        // instead of the searched site.
                        sL.O = sThisSite;
                        dcInLinks.Add(i, sL);
                        // Each match queues one label update on the UI thread.
                        updateTextWhatHappens(true, dcInLinks.Count.ToString() + " / In Link from " + sL.O + " " + sL.U);
                    }
                   
                }

                dcOutLinks.Clear();
            }

            foreach (DirectoryInfo subDir in dirInfo.GetDirectories())
            {
                // Returning here skips the remaining subdirectories; each caller up the recursion
                // then checks the same flag.
                if (_bStopCalculate)
                    return;

                scanExtractedLinks(sSiteBaseName, subDir.FullName);
            }

        }

        /// <summary>
        /// A bDebug of false drops the message; every call in this class passes true. From a worker
        /// thread the update is queued and not awaited.
        /// </summary>
        private void updateTextWhatHappens(bool bDebug, String value)
        {
            if (bDebug == false)
                return;
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new StringParameterDelegate(updateTextWhatHappens), new object[] { bDebug, value });
                return;
            }
            labelWhatHappens.Text = value;
        }

        delegate void StringParameterDelegate(bool bDebug, String value);

        /// <summary>
        /// The button is disabled only while createSiteMap runs synchronously, and it is re-enabled
        /// on each exit path, including errors.
        /// </summary>
        void ButtonSitemapClick(object sender, EventArgs e)
        {
            try
            {
                buttonSitemap.Enabled = false;
                siteToBeCalculated = textBoxSite.Text.ToString().Trim().ToLower().Replace("www.", "");
                if (siteToBeCalculated == "")
                {
                    MessageBox.Show("Please complete the site name");
                    buttonSitemap.Enabled = true;
                    return;
                }
               
                createSiteMap();
                buttonSitemap.Enabled = true;
            }
            catch (Exception ex)
            {
                buttonSitemap.Enabled = true;
                Info.Dsp(ex.Message + "\r\n" + ex.StackTrace.ToString(), "Calculate XML Site Map", this, true);
            }
        }

        /// <summary>
        /// Public, so it reads and checks the text box itself instead of relying on the click
        /// handler. The output goes to T_&lt;site&gt;_SM.xml in the Pages folder.
        /// </summary>
        public void createSiteMap()
        {
            siteToBeCalculated = textBoxSite.Text.ToString().Trim().ToLower().Replace("www.", "");
            int iNrOfLinks = 0;
            if (siteToBeCalculated == "")
            {
                MessageBox.Show("Please complete the site name");
                return;
            }
            dcPages.Clear();
            updateTextWhatHappens(true, "Start to create XML sitemap for " + siteToBeCalculated.ToString());
            iNrOfLinks = MainForm.DDReadText(ref dcPages, siteToBeCalculated,frmCtrl);
            DDWriteSiteMap(dcPages, Utils.getFolderForFile(siteToBeCalculated, "Pages") + "T_" + siteToBeCalculated + "_SM.xml",siteToBeCalculated);
            updateTextWhatHappens(true, "Created XML sitemap " + Utils.getFolderForFile(siteToBeCalculated, "Pages") + "T_" + siteToBeCalculated + "_SM.xml for " + siteToBeCalculated.ToString());
        }
        public static void DDWriteSiteMap(Dictionary<int, MainForm.structPages> dcObject, string sFilePath, string siteToBeCalculated)
        {
            // With no records, any sitemap already on disk is deleted rather than left in place.
            if (dcObject.Count == 0)
            {
                FileInfo file = new FileInfo(sFilePath);
                if (file.Exists)                                // delete the file when no links for one site
                    file.Delete();
                return;
            }

            int i = 0;
            string sMidLastUpdate;

            // Every entry gets today's local date as its lastmod.
            sMidLastUpdate = "<lastmod>" + DateTime.Now.ToString("yyyy-MM-dd") + "</lastmod>\r\n";

            // Overwrites any existing file. StreamWriter's default UTF-8 encoding matches the
            // declared XML header.
            StreamWriter file2disk = new StreamWriter(@sFilePath);
            StringBuilder sb = new StringBuilder(512);
            sb.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
            sb.Append("<urlset xmlns=\"http://www.sitemaps.org/schemas/sitemap/0.9\">");

            file2disk.WriteLine(sb);
            sb.Clear();
            Dictionary<string, int> dcFolders = new Dictionary<string, int>();
            MainForm.structPages sP;
           
            foreach (int key in dcObject.Keys)
            {
                sP = dcObject[key];
                // Two records whose trimmed F plus A are the same make Add throw an
                // ArgumentException, which ends the write and passes the exception to the caller.
                dcFolders.Add(sP.F.Trim() + sP.A.Trim(), i);
                sb.Append("<url>\r\n");
                sb.Append("<loc>");
                sb.Append("http://www.");
                sb.Append(siteToBeCalculated);
                sb.Append(System.Security.SecurityElement.Escape(sP.F));
                sb.Append(System.Security.SecurityElement.Escape(sP.A));
                sb.Append("</loc>\r\n");
                sb.Append(sMidLastUpdate);
                sb.Append("</url>");
                file2disk.WriteLine(sb);
                sb.Clear();
                sP = null;
                i++;
            }
            sb.Append("</urlset>");
            file2disk.WriteLine(sb);
            file2disk.Close();
            file2disk = null;
            dcFolders = null;
        }

        /// <summary>
        /// Cancels the close while a scan is running. The flag clears only when scanForInboundLinks
        /// finishes, so pressing Stop alone does not allow an immediate close.
        /// </summary>
        void CalculateInboundFormClosing(object sender, FormClosingEventArgs e)
        {
            if (_bCalculateIsRunning == true)
            {
                Info.Dsp("Please stop the inbound calculation", "Calculate SItemap", this, true);
                e.Cancel = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-style layout: the sitemap group sits above the inbound-calculation group, and
        /// the status label fills the right-hand group. The icon comes from the form's resources.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CalculateInbound));
            this.label1 = new Label();
            this.textBoxSite = new TextBox();
            this.labelWhatHappens = new Label();
            this.buttonStartCalculate = new Button();
            this.buttonStopCalculate = new Button();
            this.buttonSitemap = new Button();
            this.groupBox1 = new GroupBox();
            this.groupBox2 = new GroupBox();
            this.groupBox3 = new GroupBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(33, 25);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(36, 23);
            this.label1.TabIndex = 0;
            this.label1.Text = "Site";
            // 
            // textBoxSite
            // 
            this.textBoxSite.Location = new System.Drawing.Point(75, 22);
            this.textBoxSite.Name = "textBoxSite";
            this.textBoxSite.Size = new System.Drawing.Size(152, 20);
            this.textBoxSite.TabIndex = 1;
            // 
            // labelWhatHappens
            // 
            this.labelWhatHappens.Location = new System.Drawing.Point(6, 16);
            this.labelWhatHappens.Name = "labelWhatHappens";
            this.labelWhatHappens.Size = new System.Drawing.Size(221, 172);
            this.labelWhatHappens.TabIndex = 2;
            // 
            // buttonStartCalculate
            // 
            this.buttonStartCalculate.Location = new System.Drawing.Point(6, 19);
            this.buttonStartCalculate.Name = "buttonStartCalculate";
            this.buttonStartCalculate.Size = new System.Drawing.Size(75, 23);
            this.buttonStartCalculate.TabIndex = 4;
            this.buttonStartCalculate.Text = "Start";
            this.buttonStartCalculate.UseVisualStyleBackColor = true;
            this.buttonStartCalculate.Click += new EventHandler(this.ButtonStartCalculateClick);
            // 
            // buttonStopCalculate
            // 
            this.buttonStopCalculate.Location = new System.Drawing.Point(119, 19);
            this.buttonStopCalculate.Name = "buttonStopCalculate";
            this.buttonStopCalculate.Size = new System.Drawing.Size(75, 23);
            this.buttonStopCalculate.TabIndex = 6;
            this.buttonStopCalculate.Text = "Stop";
            this.buttonStopCalculate.UseVisualStyleBackColor = true;
            this.buttonStopCalculate.Click += new EventHandler(this.ButtonStopCalculateClick);
            // 
            // buttonSitemap
            // 
            this.buttonSitemap.Location = new System.Drawing.Point(6, 19);
            this.buttonSitemap.Name = "buttonSitemap";
            this.buttonSitemap.Size = new System.Drawing.Size(75, 23);
            this.buttonSitemap.TabIndex = 7;
            this.buttonSitemap.Text = "Start";
            this.buttonSitemap.UseVisualStyleBackColor = true;
            this.buttonSitemap.Click += new EventHandler(this.ButtonSitemapClick);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.buttonStartCalculate);
            this.groupBox1.Controls.Add(this.buttonStopCalculate);
            this.groupBox1.Location = new System.Drawing.Point(33, 137);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(200, 54);
            this.groupBox1.TabIndex = 8;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Calculate Inbound Links";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.buttonSitemap);
            this.groupBox2.Location = new System.Drawing.Point(33, 65);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(200, 55);
            this.groupBox2.TabIndex = 9;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Create XML Site Map";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.labelWhatHappens);
            this.groupBox3.Location = new System.Drawing.Point(246, 22);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(233, 246);
            this.groupBox3.TabIndex = 10;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "What Happens";
            // 
            // CalculateInbound
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(491, 280);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.textBoxSite);
            this.Controls.Add(this.label1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "CalculateInbound";
            this.Text = "Calculate Sitemap";
            this.FormClosing += new FormClosingEventHandler(this.CalculateInboundFormClosing);
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
