namespace Crawler
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    partial class ControlForm
    {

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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControlForm));
            this.buttonNewBrowse = new System.Windows.Forms.Button();
            this.labelUrlBrowsed = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.labelDNSServer = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.textBoxDNSAlternate = new System.Windows.Forms.TextBox();
            this.checkBoxOnlyAlternateDNS = new System.Windows.Forms.CheckBox();
            this.checkBoxRestartBrowse = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label4 = new System.Windows.Forms.Label();
            this.buttonSortByIP = new System.Windows.Forms.Button();
            this.textBoxSortedByIP = new System.Windows.Forms.TextBox();
            this.checkBoxUseIPFromFile = new System.Windows.Forms.CheckBox();
            this.label5 = new System.Windows.Forms.Label();
            this.checkBoxRetryNoResponse = new System.Windows.Forms.CheckBox();
            this.label6 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.checkBoxArchive = new System.Windows.Forms.CheckBox();
            this.label10 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.checkBoxSubdomainsAgain = new System.Windows.Forms.CheckBox();
            this.checkBoxSortOnRestart = new System.Windows.Forms.CheckBox();
            this.label7 = new System.Windows.Forms.Label();
            this.checkBoxNotSpecificDomain = new System.Windows.Forms.CheckBox();
            this.label8 = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.buttonInbound = new System.Windows.Forms.Button();
            this.buttonStopAll = new System.Windows.Forms.Button();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.linkLabelSupport = new System.Windows.Forms.LinkLabel();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonNewBrowse
            // 
            this.buttonNewBrowse.Location = new System.Drawing.Point(10, 12);
            this.buttonNewBrowse.Name = "buttonNewBrowse";
            this.buttonNewBrowse.Size = new System.Drawing.Size(126, 23);
            this.buttonNewBrowse.TabIndex = 0;
            this.buttonNewBrowse.Text = "New Browse";
            this.buttonNewBrowse.UseVisualStyleBackColor = true;
            this.buttonNewBrowse.Click += new System.EventHandler(this.ButtonNewBrowseClick);
            // 
            // labelUrlBrowsed
            // 
            this.labelUrlBrowsed.Location = new System.Drawing.Point(164, 12);
            this.labelUrlBrowsed.Name = "labelUrlBrowsed";
            this.labelUrlBrowsed.Size = new System.Drawing.Size(367, 82);
            this.labelUrlBrowsed.TabIndex = 1;
            this.labelUrlBrowsed.Text = "Press new to start more browsing windows";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(13, 21);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(123, 19);
            this.label1.TabIndex = 2;
            this.label1.Text = "DNS Server";
            // 
            // labelDNSServer
            // 
            this.labelDNSServer.Location = new System.Drawing.Point(154, 21);
            this.labelDNSServer.Name = "labelDNSServer";
            this.labelDNSServer.Size = new System.Drawing.Size(134, 15);
            this.labelDNSServer.TabIndex = 3;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(13, 43);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(123, 23);
            this.label2.TabIndex = 4;
            this.label2.Text = "Alternate DNS Server";
            // 
            // textBoxDNSAlternate
            // 
            this.textBoxDNSAlternate.Location = new System.Drawing.Point(154, 44);
            this.textBoxDNSAlternate.MaxLength = 100;
            this.textBoxDNSAlternate.Name = "textBoxDNSAlternate";
            this.textBoxDNSAlternate.Size = new System.Drawing.Size(134, 20);
            this.textBoxDNSAlternate.TabIndex = 5;
            this.textBoxDNSAlternate.TextChanged += new System.EventHandler(this.TextBoxDNSAlternateTextChanged);
            // 
            // checkBoxOnlyAlternateDNS
            // 
            this.checkBoxOnlyAlternateDNS.Location = new System.Drawing.Point(297, 42);
            this.checkBoxOnlyAlternateDNS.Name = "checkBoxOnlyAlternateDNS";
            this.checkBoxOnlyAlternateDNS.Size = new System.Drawing.Size(104, 24);
            this.checkBoxOnlyAlternateDNS.TabIndex = 6;
            this.checkBoxOnlyAlternateDNS.Text = "Only Alternate";
            this.checkBoxOnlyAlternateDNS.UseVisualStyleBackColor = true;
            this.checkBoxOnlyAlternateDNS.CheckedChanged += new System.EventHandler(this.CheckBoxOnlyAlternateDNSCheckedChanged);
            // 
            // checkBoxRestartBrowse
            // 
            this.checkBoxRestartBrowse.Checked = true;
            this.checkBoxRestartBrowse.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxRestartBrowse.Location = new System.Drawing.Point(137, 18);
            this.checkBoxRestartBrowse.Name = "checkBoxRestartBrowse";
            this.checkBoxRestartBrowse.Size = new System.Drawing.Size(23, 18);
            this.checkBoxRestartBrowse.TabIndex = 7;
            this.checkBoxRestartBrowse.UseVisualStyleBackColor = true;
            this.checkBoxRestartBrowse.CheckedChanged += new System.EventHandler(this.CheckBoxRestartBrowseCheckedChanged);
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(11, 20);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(123, 13);
            this.label3.TabIndex = 8;
            this.label3.Text = "Restart after each cycle";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.buttonSortByIP);
            this.groupBox1.Controls.Add(this.textBoxSortedByIP);
            this.groupBox1.Location = new System.Drawing.Point(556, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(195, 53);
            this.groupBox1.TabIndex = 9;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Sort By IP";
            this.groupBox1.Visible = false;
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(48, 23);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(85, 23);
            this.label4.TabIndex = 2;
            this.label4.Text = "Unique chunks";
            // 
            // buttonSortByIP
            // 
            this.buttonSortByIP.Location = new System.Drawing.Point(139, 18);
            this.buttonSortByIP.Name = "buttonSortByIP";
            this.buttonSortByIP.Size = new System.Drawing.Size(49, 23);
            this.buttonSortByIP.TabIndex = 1;
            this.buttonSortByIP.Text = "Sort";
            this.buttonSortByIP.UseVisualStyleBackColor = true;
            this.buttonSortByIP.Click += new System.EventHandler(this.ButtonSortByIPClick);
            // 
            // textBoxSortedByIP
            // 
            this.textBoxSortedByIP.Location = new System.Drawing.Point(7, 20);
            this.textBoxSortedByIP.Name = "textBoxSortedByIP";
            this.textBoxSortedByIP.Size = new System.Drawing.Size(35, 20);
            this.textBoxSortedByIP.TabIndex = 0;
            this.textBoxSortedByIP.Text = "30";
            // 
            // checkBoxUseIPFromFile
            // 
            this.checkBoxUseIPFromFile.Location = new System.Drawing.Point(400, 19);
            this.checkBoxUseIPFromFile.Name = "checkBoxUseIPFromFile";
            this.checkBoxUseIPFromFile.Size = new System.Drawing.Size(23, 24);
            this.checkBoxUseIPFromFile.TabIndex = 10;
            this.checkBoxUseIPFromFile.UseVisualStyleBackColor = true;
            this.checkBoxUseIPFromFile.Visible = false;
            this.checkBoxUseIPFromFile.CheckedChanged += new System.EventHandler(this.CheckBoxUseIPFromFileCheckedChanged);
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(301, 21);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(100, 19);
            this.label5.TabIndex = 12;
            this.label5.Text = "Use IP From File";
            this.label5.Visible = false;
            // 
            // checkBoxRetryNoResponse
            // 
            this.checkBoxRetryNoResponse.Location = new System.Drawing.Point(295, 15);
            this.checkBoxRetryNoResponse.Name = "checkBoxRetryNoResponse";
            this.checkBoxRetryNoResponse.Size = new System.Drawing.Size(22, 24);
            this.checkBoxRetryNoResponse.TabIndex = 13;
            this.checkBoxRetryNoResponse.UseVisualStyleBackColor = true;
            this.checkBoxRetryNoResponse.CheckedChanged += new System.EventHandler(this.CheckBoxRetryNoResponseCheckedChanged);
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(166, 20);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(123, 17);
            this.label6.TabIndex = 14;
            this.label6.Text = "Rebrowse No Response";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.checkBoxArchive);
            this.groupBox2.Controls.Add(this.label10);
            this.groupBox2.Controls.Add(this.label9);
            this.groupBox2.Controls.Add(this.checkBoxSubdomainsAgain);
            this.groupBox2.Controls.Add(this.checkBoxSortOnRestart);
            this.groupBox2.Controls.Add(this.label7);
            this.groupBox2.Controls.Add(this.label6);
            this.groupBox2.Controls.Add(this.checkBoxRestartBrowse);
            this.groupBox2.Controls.Add(this.checkBoxRetryNoResponse);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Location = new System.Drawing.Point(12, 249);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(521, 47);
            this.groupBox2.TabIndex = 15;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Cycle";
            this.groupBox2.Visible = false;
            // 
            // checkBoxArchive
            // 
            this.checkBoxArchive.Location = new System.Drawing.Point(452, 15);
            this.checkBoxArchive.Name = "checkBoxArchive";
            this.checkBoxArchive.Size = new System.Drawing.Size(21, 24);
            this.checkBoxArchive.TabIndex = 22;
            this.checkBoxArchive.UseVisualStyleBackColor = true;
            this.checkBoxArchive.Visible = false;
            this.checkBoxArchive.CheckedChanged += new System.EventHandler(this.CheckBoxArchiveCheckedChanged);
            // 
            // label10
            // 
            this.label10.Location = new System.Drawing.Point(409, 19);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(45, 18);
            this.label10.TabIndex = 21;
            this.label10.Text = "Archive";
            this.label10.Visible = false;
            // 
            // label9
            // 
            this.label9.Location = new System.Drawing.Point(323, 18);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(57, 15);
            this.label9.TabIndex = 20;
            this.label9.Text = "Subdomains";
            this.label9.Visible = false;
            // 
            // checkBoxSubdomainsAgain
            // 
            this.checkBoxSubdomainsAgain.Checked = true;
            this.checkBoxSubdomainsAgain.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxSubdomainsAgain.Location = new System.Drawing.Point(386, 13);
            this.checkBoxSubdomainsAgain.Name = "checkBoxSubdomainsAgain";
            this.checkBoxSubdomainsAgain.Size = new System.Drawing.Size(26, 24);
            this.checkBoxSubdomainsAgain.TabIndex = 19;
            this.checkBoxSubdomainsAgain.UseVisualStyleBackColor = true;
            this.checkBoxSubdomainsAgain.Visible = false;
            this.checkBoxSubdomainsAgain.CheckedChanged += new System.EventHandler(this.CheckBoxSubdomainsAgainCheckedChanged);
            // 
            // checkBoxSortOnRestart
            // 
            this.checkBoxSortOnRestart.Location = new System.Drawing.Point(492, 15);
            this.checkBoxSortOnRestart.Name = "checkBoxSortOnRestart";
            this.checkBoxSortOnRestart.Size = new System.Drawing.Size(18, 24);
            this.checkBoxSortOnRestart.TabIndex = 16;
            this.checkBoxSortOnRestart.UseVisualStyleBackColor = true;
            this.checkBoxSortOnRestart.Visible = false;
            this.checkBoxSortOnRestart.CheckedChanged += new System.EventHandler(this.CheckBoxSortOnRestartCheckedChanged);
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(468, 19);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(29, 18);
            this.label7.TabIndex = 15;
            this.label7.Text = "Sort";
            this.label7.Visible = false;
            // 
            // checkBoxNotSpecificDomain
            // 
            this.checkBoxNotSpecificDomain.Location = new System.Drawing.Point(617, 76);
            this.checkBoxNotSpecificDomain.Name = "checkBoxNotSpecificDomain";
            this.checkBoxNotSpecificDomain.Size = new System.Drawing.Size(15, 24);
            this.checkBoxNotSpecificDomain.TabIndex = 18;
            this.checkBoxNotSpecificDomain.UseVisualStyleBackColor = true;
            this.checkBoxNotSpecificDomain.Visible = false;
            this.checkBoxNotSpecificDomain.CheckedChanged += new System.EventHandler(this.CheckBoxNotSpecificDomainCheckedChanged);
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(550, 76);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(61, 48);
            this.label8.TabIndex = 17;
            this.label8.Text = "Not SpecificDomain";
            this.label8.Visible = false;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.label5);
            this.groupBox3.Controls.Add(this.label1);
            this.groupBox3.Controls.Add(this.labelDNSServer);
            this.groupBox3.Controls.Add(this.checkBoxUseIPFromFile);
            this.groupBox3.Controls.Add(this.label2);
            this.groupBox3.Controls.Add(this.textBoxDNSAlternate);
            this.groupBox3.Controls.Add(this.checkBoxOnlyAlternateDNS);
            this.groupBox3.Location = new System.Drawing.Point(10, 105);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(523, 77);
            this.groupBox3.TabIndex = 16;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "DNS";
            // 
            // buttonInbound
            // 
            this.buttonInbound.Location = new System.Drawing.Point(10, 41);
            this.buttonInbound.Name = "buttonInbound";
            this.buttonInbound.Size = new System.Drawing.Size(126, 23);
            this.buttonInbound.TabIndex = 17;
            this.buttonInbound.Text = "Calculate Sitemap";
            this.buttonInbound.UseVisualStyleBackColor = true;
            this.buttonInbound.Click += new System.EventHandler(this.ButtonInboundClick);
            // 
            // buttonStopAll
            // 
            this.buttonStopAll.Location = new System.Drawing.Point(10, 71);
            this.buttonStopAll.Name = "buttonStopAll";
            this.buttonStopAll.Size = new System.Drawing.Size(126, 23);
            this.buttonStopAll.TabIndex = 18;
            this.buttonStopAll.Text = "Stop All";
            this.buttonStopAll.UseVisualStyleBackColor = true;
            this.buttonStopAll.Click += new System.EventHandler(this.ButtonStopAllClick);
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.linkLabelSupport);
            this.groupBox4.Location = new System.Drawing.Point(10, 188);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(523, 40);
            this.groupBox4.TabIndex = 19;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Support";
            // 
            // linkLabelSupport
            // 
            this.linkLabelSupport.Location = new System.Drawing.Point(6, 16);
            this.linkLabelSupport.Name = "linkLabelSupport";
            this.linkLabelSupport.Size = new System.Drawing.Size(298, 16);
            this.linkLabelSupport.TabIndex = 0;
            this.linkLabelSupport.TabStop = true;
            this.linkLabelSupport.Text = "http://torsatia.com/support_and_questions.php";
            this.linkLabelSupport.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkLabelSupportLinkClicked);
            // 
            // ControlForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(544, 239);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.buttonStopAll);
            this.Controls.Add(this.buttonInbound);
            this.Controls.Add(this.checkBoxNotSpecificDomain);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.labelUrlBrowsed);
            this.Controls.Add(this.buttonNewBrowse);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "ControlForm";
            this.Text = "Torsatia - Marathon Sitemap And Link Crawler 1.1 ";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ControlFormFormClosing);
            this.Load += new System.EventHandler(this.ControlFormLoad);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.ResumeLayout(false);

        }

    }
}
