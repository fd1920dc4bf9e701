namespace Crawler {
    /*
     * Procedura contine un obiect generic utilizat pentru afisare informatie in mai multe locuri/situatii
     */
    using System;
    using System.Drawing;
    using System.Windows.Forms;

	/// <summary>
	/// Description of Info.
	/// </summary> 
    public class Info : System.Windows.Forms.Form {
        private bool bIsReadOnly = false;
        private System.Windows.Forms.TextBox tDsp;
        private System.Windows.Forms.Button buttonOK;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public Info(bool bIsReadOnly) {
            //
            // The InitializeComponent() call is required for Windows Forms designer support.
            //
            InitializeComponent();
            this.bIsReadOnly = bIsReadOnly;
        }

        public void setDsp(string sDsp) {
            tDsp.Text = sDsp;
            // Read-only is applied only here and never turned back off.
            if (bIsReadOnly)
                tDsp.ReadOnly = true;
        }
        void ButtonOKClick(object sender, System.EventArgs e) {
            Close();
        }

        public static void Dsp(string sDsp, string sCaption, IWin32Window owner, bool isReadOnly) {
            Info frmInfo = new Info(isReadOnly);
            frmInfo.setDsp(sDsp);

            // The caption follows the designer title, so "Errors" shows as "Messages Errors".
            frmInfo.Text += " " + sCaption;
            // ShowDialog blocks until the window closes, so the text is logged only after the user
            // dismisses it.
            frmInfo.ShowDialog(owner);
            frmInfo.Dispose();

            // This writes only while Utils.bDebug is on.
            Utils.logMsg(sCaption + "#" + sDsp);

        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

		#region Windows Forms Designer generated code
		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Info));
            this.buttonOK = new System.Windows.Forms.Button();
            this.tDsp = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.buttonOK.Location = new System.Drawing.Point(129, 118);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(117, 23);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.ButtonOKClick);
            // 
            // tDsp
            // 
            this.tDsp.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tDsp.Location = new System.Drawing.Point(13, 13);
            this.tDsp.Multiline = true;
            this.tDsp.Name = "tDsp";
            this.tDsp.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.tDsp.Size = new System.Drawing.Size(341, 99);
            this.tDsp.TabIndex = 2;
            // 
            // Info
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(366, 153);
            this.Controls.Add(this.tDsp);
            this.Controls.Add(this.buttonOK);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Info";
            this.Text = "Messages";
            this.ResumeLayout(false);
            this.PerformLayout();
		}

		#endregion
 	} 
}
