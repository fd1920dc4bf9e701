using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Crawler
{
    partial class MainForm : Form
    {
        /// <summary>
        /// Designer variable used to keep track of non-visual components.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        
        /// <summary>
        /// Disposes resources used by the form.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        
        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not change the method contents inside the source code editor. The Forms designer might
        /// not be able to load this method if it was changed manually.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.label10 = new System.Windows.Forms.Label();
            this.textBoxSiteNameFormat = new System.Windows.Forms.TextBox();
            this.buttonAutoBrowse = new System.Windows.Forms.Button();
            this.labelTimeout = new System.Windows.Forms.Label();
            this.textBoxTimeout = new System.Windows.Forms.TextBox();
            this.label1Size = new System.Windows.Forms.Label();
            this.textBoxSize = new System.Windows.Forms.TextBox();
            this.labelRedirects = new System.Windows.Forms.Label();
            this.textBoxRedirects = new System.Windows.Forms.TextBox();
            this.labelSpread = new System.Windows.Forms.Label();
            this.labelBase = new System.Windows.Forms.Label();
            this.textBoxWaitSpread = new System.Windows.Forms.TextBox();
            this.textBoxBaseWait = new System.Windows.Forms.TextBox();
            this.labelLevel = new System.Windows.Forms.Label();
            this.textBoxLevel = new System.Windows.Forms.TextBox();
            this.buttonStop = new System.Windows.Forms.Button();
            this.labelUrlBrowsed = new System.Windows.Forms.Label();
            this.labelDNSWait = new System.Windows.Forms.Label();
            this.textBoxDNSWait = new System.Windows.Forms.TextBox();
            this.labelDNSErrors = new System.Windows.Forms.Label();
            this.textBoxDNSErrors = new System.Windows.Forms.TextBox();
            this.checkBoxSkipSubdomains = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxWaitSites = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.textBoxCommitSites = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.checkBoxContent = new System.Windows.Forms.CheckBox();
            this.label5 = new System.Windows.Forms.Label();
            this.checkBoxAggregate = new System.Windows.Forms.CheckBox();
            this.checkBoxDebug = new System.Windows.Forms.CheckBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.checkBoxHTMLTitle = new System.Windows.Forms.CheckBox();
            this.label8 = new System.Windows.Forms.Label();
            this.checkBoxDiscoverNew = new System.Windows.Forms.CheckBox();
            this.label9 = new System.Windows.Forms.Label();
            this.checkBoxOnlySpecificDomain = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.buttonProfiler = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // label10
            // 
            this.label10.Location = new System.Drawing.Point(396, 107);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(75, 26);
            this.label10.TabIndex = 26;
            this.label10.Text = "Site Name format";
            this.label10.Visible = false;
            // 
            // textBoxSiteNameFormat
            // 
            this.textBoxSiteNameFormat.Location = new System.Drawing.Point(477, 105);
            this.textBoxSiteNameFormat.Name = "textBoxSiteNameFormat";
            this.textBoxSiteNameFormat.Size = new System.Drawing.Size(58, 20);
            this.textBoxSiteNameFormat.TabIndex = 25;
            this.textBoxSiteNameFormat.Text = "^[0-9a-z].*";
            this.textBoxSiteNameFormat.Visible = false;
            // 
            // buttonAutoBrowse
            // 
            this.buttonAutoBrowse.Location = new System.Drawing.Point(224, 251);
            this.buttonAutoBrowse.Name = "buttonAutoBrowse";
            this.buttonAutoBrowse.Size = new System.Drawing.Size(65, 23);
            this.buttonAutoBrowse.TabIndex = 24;
            this.buttonAutoBrowse.Text = "Start";
            this.buttonAutoBrowse.UseVisualStyleBackColor = true;
            this.buttonAutoBrowse.Click += new System.EventHandler(this.ButtonAutoBrowseClick);
            // 
            // labelTimeout
            // 
            this.labelTimeout.Location = new System.Drawing.Point(6, 97);
            this.labelTimeout.Name = "labelTimeout";
            this.labelTimeout.Size = new System.Drawing.Size(137, 14);
            this.labelTimeout.TabIndex = 22;
            this.labelTimeout.Text = "Connect Timeout (ms)";
            // 
            // textBoxTimeout
            // 
            this.textBoxTimeout.Location = new System.Drawing.Point(170, 94);
            this.textBoxTimeout.Name = "textBoxTimeout";
            this.textBoxTimeout.Size = new System.Drawing.Size(57, 20);
            this.textBoxTimeout.TabIndex = 21;
            this.textBoxTimeout.Text = "20000";
            this.textBoxTimeout.TextChanged += new System.EventHandler(this.TextBoxTimeoutTextChanged);
            // 
            // label1Size
            // 
            this.label1Size.Location = new System.Drawing.Point(6, 68);
            this.label1Size.Name = "label1Size";
            this.label1Size.Size = new System.Drawing.Size(92, 14);
            this.label1Size.TabIndex = 20;
            this.label1Size.Text = "Max File Size (B)";
            // 
            // textBoxSize
            // 
            this.textBoxSize.Location = new System.Drawing.Point(170, 65);
            this.textBoxSize.Name = "textBoxSize";
            this.textBoxSize.Size = new System.Drawing.Size(57, 20);
            this.textBoxSize.TabIndex = 19;
            this.textBoxSize.Text = "1000000";
            // 
            // labelRedirects
            // 
            this.labelRedirects.Location = new System.Drawing.Point(6, 43);
            this.labelRedirects.Name = "labelRedirects";
            this.labelRedirects.Size = new System.Drawing.Size(117, 14);
            this.labelRedirects.TabIndex = 18;
            this.labelRedirects.Text = "Max HTTP Redirects";
            // 
            // textBoxRedirects
            // 
            this.textBoxRedirects.Location = new System.Drawing.Point(170, 39);
            this.textBoxRedirects.Name = "textBoxRedirects";
            this.textBoxRedirects.Size = new System.Drawing.Size(57, 20);
            this.textBoxRedirects.TabIndex = 17;
            this.textBoxRedirects.Text = "4";
            // 
            // labelSpread
            // 
            this.labelSpread.Location = new System.Drawing.Point(6, 45);
            this.labelSpread.Name = "labelSpread";
            this.labelSpread.Size = new System.Drawing.Size(148, 14);
            this.labelSpread.TabIndex = 14;
            this.labelSpread.Text = "Wait for same IP - Spread (ms)";
            // 
            // labelBase
            // 
            this.labelBase.Location = new System.Drawing.Point(6, 19);
            this.labelBase.Name = "labelBase";
            this.labelBase.Size = new System.Drawing.Size(147, 14);
            this.labelBase.TabIndex = 13;
            this.labelBase.Text = "Wait for same  IP - Base (ms)";
            // 
            // textBoxWaitSpread
            // 
            this.textBoxWaitSpread.Location = new System.Drawing.Point(170, 42);
            this.textBoxWaitSpread.Name = "textBoxWaitSpread";
            this.textBoxWaitSpread.Size = new System.Drawing.Size(57, 20);
            this.textBoxWaitSpread.TabIndex = 12;
            this.textBoxWaitSpread.Text = "1000";
            this.textBoxWaitSpread.TextChanged += new System.EventHandler(this.TextBoxWaitSpreadTextChanged);
            // 
            // textBoxBaseWait
            // 
            this.textBoxBaseWait.Location = new System.Drawing.Point(170, 16);
            this.textBoxBaseWait.Name = "textBoxBaseWait";
            this.textBoxBaseWait.Size = new System.Drawing.Size(57, 20);
            this.textBoxBaseWait.TabIndex = 11;
            this.textBoxBaseWait.Text = "1000";
            this.textBoxBaseWait.TextChanged += new System.EventHandler(this.TextBoxBaseWaitTextChanged);
            // 
            // labelLevel
            // 
            this.labelLevel.Location = new System.Drawing.Point(6, 16);
            this.labelLevel.Name = "labelLevel";
            this.labelLevel.Size = new System.Drawing.Size(92, 14);
            this.labelLevel.TabIndex = 6;
            this.labelLevel.Text = "Max Site Levels";
            // 
            // textBoxLevel
            // 
            this.textBoxLevel.Location = new System.Drawing.Point(170, 13);
            this.textBoxLevel.Name = "textBoxLevel";
            this.textBoxLevel.Size = new System.Drawing.Size(57, 20);
            this.textBoxLevel.TabIndex = 5;
            this.textBoxLevel.Text = "30";
            // 
            // buttonStop
            // 
            this.buttonStop.Location = new System.Drawing.Point(301, 251);
            this.buttonStop.Name = "buttonStop";
            this.buttonStop.Size = new System.Drawing.Size(65, 23);
            this.buttonStop.TabIndex = 3;
            this.buttonStop.Text = "Stop";
            this.buttonStop.UseVisualStyleBackColor = true;
            this.buttonStop.Click += new System.EventHandler(this.ButtonStopClick);
            // 
            // labelUrlBrowsed
            // 
            this.labelUrlBrowsed.Location = new System.Drawing.Point(6, 16);
            this.labelUrlBrowsed.Name = "labelUrlBrowsed";
            this.labelUrlBrowsed.Size = new System.Drawing.Size(308, 209);
            this.labelUrlBrowsed.TabIndex = 27;
            // 
            // labelDNSWait
            // 
            this.labelDNSWait.Location = new System.Drawing.Point(304, 75);
            this.labelDNSWait.Name = "labelDNSWait";
            this.labelDNSWait.Size = new System.Drawing.Size(56, 17);
            this.labelDNSWait.TabIndex = 28;
            this.labelDNSWait.Text = "DNS Wait";
            this.labelDNSWait.Visible = false;
            // 
            // textBoxDNSWait
            // 
            this.textBoxDNSWait.Location = new System.Drawing.Point(360, 75);
            this.textBoxDNSWait.Name = "textBoxDNSWait";
            this.textBoxDNSWait.Size = new System.Drawing.Size(22, 20);
            this.textBoxDNSWait.TabIndex = 29;
            this.textBoxDNSWait.Text = "1";
            this.textBoxDNSWait.Visible = false;
            this.textBoxDNSWait.TextChanged += new System.EventHandler(this.TextBoxDNSWaitTextChanged);
            // 
            // labelDNSErrors
            // 
            this.labelDNSErrors.Location = new System.Drawing.Point(394, 74);
            this.labelDNSErrors.Name = "labelDNSErrors";
            this.labelDNSErrors.Size = new System.Drawing.Size(54, 22);
            this.labelDNSErrors.TabIndex = 30;
            this.labelDNSErrors.Text = "DNS Err";
            this.labelDNSErrors.Visible = false;
            // 
            // textBoxDNSErrors
            // 
            this.textBoxDNSErrors.Location = new System.Drawing.Point(449, 72);
            this.textBoxDNSErrors.Name = "textBoxDNSErrors";
            this.textBoxDNSErrors.Size = new System.Drawing.Size(23, 20);
            this.textBoxDNSErrors.TabIndex = 31;
            this.textBoxDNSErrors.Text = "30";
            this.textBoxDNSErrors.Visible = false;
            this.textBoxDNSErrors.TextChanged += new System.EventHandler(this.TextBoxDNSErrorsTextChanged);
            // 
            // checkBoxSkipSubdomains
            // 
            this.checkBoxSkipSubdomains.Location = new System.Drawing.Point(479, 182);
            this.checkBoxSkipSubdomains.Name = "checkBoxSkipSubdomains";
            this.checkBoxSkipSubdomains.Size = new System.Drawing.Size(32, 24);
            this.checkBoxSkipSubdomains.TabIndex = 32;
            this.checkBoxSkipSubdomains.UseVisualStyleBackColor = true;
            this.checkBoxSkipSubdomains.Visible = false;
            this.checkBoxSkipSubdomains.CheckedChanged += new System.EventHandler(this.CheckBoxSkipSubdomainsCheckedChanged);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(396, 182);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(71, 30);
            this.label1.TabIndex = 33;
            this.label1.Text = "Skip Multiple Subdomains";
            this.label1.Visible = false;
            // 
            // textBoxWaitSites
            // 
            this.textBoxWaitSites.Location = new System.Drawing.Point(170, 68);
            this.textBoxWaitSites.Name = "textBoxWaitSites";
            this.textBoxWaitSites.Size = new System.Drawing.Size(57, 20);
            this.textBoxWaitSites.TabIndex = 34;
            this.textBoxWaitSites.Text = "10";
            this.textBoxWaitSites.TextChanged += new System.EventHandler(this.TextBoxWaitSitesTextChanged);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(6, 71);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(147, 14);
            this.label2.TabIndex = 35;
            this.label2.Text = "Wait between two sites (ms)";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(304, 155);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(41, 31);
            this.label3.TabIndex = 36;
            this.label3.Text = "Commit sites";
            this.label3.Visible = false;
            // 
            // textBoxCommitSites
            // 
            this.textBoxCommitSites.Location = new System.Drawing.Point(351, 156);
            this.textBoxCommitSites.Name = "textBoxCommitSites";
            this.textBoxCommitSites.Size = new System.Drawing.Size(31, 20);
            this.textBoxCommitSites.TabIndex = 37;
            this.textBoxCommitSites.Text = "500";
            this.textBoxCommitSites.Visible = false;
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(485, 256);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(50, 17);
            this.label4.TabIndex = 38;
            this.label4.Text = "Content";
            this.label4.Visible = false;
            // 
            // checkBoxContent
            // 
            this.checkBoxContent.Location = new System.Drawing.Point(546, 253);
            this.checkBoxContent.Name = "checkBoxContent";
            this.checkBoxContent.Size = new System.Drawing.Size(23, 20);
            this.checkBoxContent.TabIndex = 39;
            this.checkBoxContent.UseVisualStyleBackColor = true;
            this.checkBoxContent.Visible = false;
            this.checkBoxContent.CheckedChanged += new System.EventHandler(this.CheckBoxContentCheckedChanged);
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(303, 55);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(62, 18);
            this.label5.TabIndex = 40;
            this.label5.Text = "Aggregate";
            this.label5.Visible = false;
            // 
            // checkBoxAggregate
            // 
            this.checkBoxAggregate.Location = new System.Drawing.Point(371, 49);
            this.checkBoxAggregate.Name = "checkBoxAggregate";
            this.checkBoxAggregate.Size = new System.Drawing.Size(29, 24);
            this.checkBoxAggregate.TabIndex = 41;
            this.checkBoxAggregate.UseVisualStyleBackColor = true;
            this.checkBoxAggregate.Visible = false;
            // 
            // checkBoxDebug
            // 
            this.checkBoxDebug.Location = new System.Drawing.Point(448, 49);
            this.checkBoxDebug.Name = "checkBoxDebug";
            this.checkBoxDebug.Size = new System.Drawing.Size(24, 24);
            this.checkBoxDebug.TabIndex = 43;
            this.checkBoxDebug.UseVisualStyleBackColor = true;
            this.checkBoxDebug.Visible = false;
            this.checkBoxDebug.CheckedChanged += new System.EventHandler(this.CheckBoxDebugCheckedChanged);
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(396, 54);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(46, 23);
            this.label6.TabIndex = 44;
            this.label6.Text = "Debug";
            this.label6.Visible = false;
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(479, 54);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(67, 19);
            this.label7.TabIndex = 45;
            this.label7.Text = "HTML Title";
            this.label7.Visible = false;
            // 
            // checkBoxHTMLTitle
            // 
            this.checkBoxHTMLTitle.Location = new System.Drawing.Point(546, 49);
            this.checkBoxHTMLTitle.Name = "checkBoxHTMLTitle";
            this.checkBoxHTMLTitle.Size = new System.Drawing.Size(32, 24);
            this.checkBoxHTMLTitle.TabIndex = 46;
            this.checkBoxHTMLTitle.UseVisualStyleBackColor = true;
            this.checkBoxHTMLTitle.Visible = false;
            this.checkBoxHTMLTitle.CheckedChanged += new System.EventHandler(this.CheckBoxHTMLTitleCheckedChanged);
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(397, 139);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(76, 20);
            this.label8.TabIndex = 47;
            this.label8.Text = "Discover New";
            this.label8.Visible = false;
            // 
            // checkBoxDiscoverNew
            // 
            this.checkBoxDiscoverNew.Location = new System.Drawing.Point(479, 134);
            this.checkBoxDiscoverNew.Name = "checkBoxDiscoverNew";
            this.checkBoxDiscoverNew.Size = new System.Drawing.Size(16, 24);
            this.checkBoxDiscoverNew.TabIndex = 48;
            this.checkBoxDiscoverNew.UseVisualStyleBackColor = true;
            this.checkBoxDiscoverNew.Visible = false;
            this.checkBoxDiscoverNew.CheckedChanged += new System.EventHandler(this.CheckBoxDiscoverNewCheckedChanged);
            // 
            // label9
            // 
            this.label9.Location = new System.Drawing.Point(398, 161);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(57, 17);
            this.label9.TabIndex = 50;
            this.label9.Text = "Only Specific Domain";
            this.label9.Visible = false;
            // 
            // checkBoxOnlySpecificDomain
            // 
            this.checkBoxOnlySpecificDomain.Location = new System.Drawing.Point(479, 156);
            this.checkBoxOnlySpecificDomain.Name = "checkBoxOnlySpecificDomain";
            this.checkBoxOnlySpecificDomain.Size = new System.Drawing.Size(16, 24);
            this.checkBoxOnlySpecificDomain.TabIndex = 51;
            this.checkBoxOnlySpecificDomain.UseVisualStyleBackColor = true;
            this.checkBoxOnlySpecificDomain.Visible = false;
            this.checkBoxOnlySpecificDomain.CheckedChanged += new System.EventHandler(this.CheckBoxOnlySpecificDomainCheckedChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.labelUrlBrowsed);
            this.groupBox1.Location = new System.Drawing.Point(255, 8);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(325, 228);
            this.groupBox1.TabIndex = 52;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "What happens";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.textBoxBaseWait);
            this.groupBox2.Controls.Add(this.textBoxWaitSpread);
            this.groupBox2.Controls.Add(this.labelBase);
            this.groupBox2.Controls.Add(this.labelSpread);
            this.groupBox2.Controls.Add(this.textBoxTimeout);
            this.groupBox2.Controls.Add(this.labelTimeout);
            this.groupBox2.Controls.Add(this.textBoxWaitSites);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Location = new System.Drawing.Point(12, 8);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(237, 125);
            this.groupBox2.TabIndex = 53;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Timings";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.textBoxLevel);
            this.groupBox3.Controls.Add(this.textBoxRedirects);
            this.groupBox3.Controls.Add(this.labelLevel);
            this.groupBox3.Controls.Add(this.labelRedirects);
            this.groupBox3.Controls.Add(this.textBoxSize);
            this.groupBox3.Controls.Add(this.label1Size);
            this.groupBox3.Location = new System.Drawing.Point(12, 139);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(237, 97);
            this.groupBox3.TabIndex = 54;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Site handling";
            // 
            // buttonProfiler
            // 
            this.buttonProfiler.Location = new System.Drawing.Point(406, 250);
            this.buttonProfiler.Name = "buttonProfiler";
            this.buttonProfiler.Size = new System.Drawing.Size(65, 23);
            this.buttonProfiler.TabIndex = 55;
            this.buttonProfiler.Text = "Profiler";
            this.buttonProfiler.UseVisualStyleBackColor = true;
            this.buttonProfiler.Visible = false;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(592, 292);
            this.Controls.Add(this.buttonProfiler);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.checkBoxOnlySpecificDomain);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.checkBoxDiscoverNew);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.checkBoxHTMLTitle);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.checkBoxDebug);
            this.Controls.Add(this.checkBoxAggregate);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.checkBoxContent);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.textBoxCommitSites);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.checkBoxSkipSubdomains);
            this.Controls.Add(this.textBoxDNSErrors);
            this.Controls.Add(this.labelDNSErrors);
            this.Controls.Add(this.textBoxDNSWait);
            this.Controls.Add(this.labelDNSWait);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.textBoxSiteNameFormat);
            this.Controls.Add(this.buttonAutoBrowse);
            this.Controls.Add(this.buttonStop);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainForm";
            this.Text = "Browse";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainFormFormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
