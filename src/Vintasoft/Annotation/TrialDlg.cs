/*
 * Builds a fixed-size tool-window dialog in InitializeComponent: a bold title, three labels, a
 * logo image loaded from the form's resources, a link label and a button, with texts and control
 * names taken from StringTable. Clicking the link or the button hands a StringTable string to
 * Process.Start; neither handler closes the form.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using Localization;

namespace Vintasoft.Annotation
{
    /// <summary>
	/// Dialog shown in trial mode.
	/// </summary>
	public class TrialDlg : System.Windows.Forms.Form
	{
        private LinkLabel lblJump;
        private System.Windows.Forms.Button OkButton;
        private System.Windows.Forms.PictureBox Logo;
        private System.Windows.Forms.Label lblBuyText;
        private System.Windows.Forms.Label lblTextBox;
        private System.Windows.Forms.Label lblPurchase;
        private System.Windows.Forms.Label lblTitle;
        /// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public TrialDlg()
		{
            InitializeComponent();
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only the designer container is disposed here; the child controls in Controls are
			// released by base.Dispose.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        #region Windows Form Designer generated code

        /// <summary>
        /// This method initializes the form.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TrialDlg));
            this.lblJump = new System.Windows.Forms.LinkLabel();
            this.OkButton = new System.Windows.Forms.Button();
            this.Logo = new System.Windows.Forms.PictureBox();
            this.lblBuyText = new System.Windows.Forms.Label();
            this.lblTextBox = new System.Windows.Forms.Label();
            this.lblPurchase = new System.Windows.Forms.Label();
            this.lblTitle = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.Logo)).BeginInit();
            this.SuspendLayout();
            // 
            // lblJump
            // 
            this.lblJump.ActiveLinkColor = System.Drawing.Color.Blue;
            this.lblJump.DisabledLinkColor = System.Drawing.Color.Blue;
            this.lblJump.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;
            this.lblJump.LinkColor = System.Drawing.Color.Blue;
            this.lblJump.Location = new System.Drawing.Point(80, 40);
            this.lblJump.Name = StringTable.Ώ();
            this.lblJump.Size = new System.Drawing.Size(128, 16);
            this.lblJump.TabIndex = 13;
            this.lblJump.TabStop = true;
            this.lblJump.Text = StringTable.ΐ();
            this.lblJump.VisitedLinkColor = System.Drawing.Color.Blue;
            this.lblJump.LinkClicked += new LinkLabelLinkClickedEventHandler(lblJump_LinkClicked);
            // 
            // OkButton
            // 
            this.OkButton.Location = new System.Drawing.Point(224, 144);
            this.OkButton.Name = StringTable.Α();
            this.OkButton.Size = new System.Drawing.Size(112, 40);
            this.OkButton.TabIndex = 12;
            this.OkButton.Text = StringTable.Β();
            this.OkButton.Click += new System.EventHandler(OkButton_Click);
            // 
            // Logo
            // 
            this.Logo.BackColor = System.Drawing.Color.Silver;
            this.Logo.Image = ((System.Drawing.Image)(resources.GetObject(StringTable.Γ())));
            this.Logo.Location = new System.Drawing.Point(224, 40);
            this.Logo.Name = StringTable.Δ();
            this.Logo.Size = new System.Drawing.Size(112, 96);
            this.Logo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.Logo.TabIndex = 11;
            this.Logo.TabStop = false;
            // 
            // lblBuyText
            // 
            this.lblBuyText.Location = new System.Drawing.Point(8, 144);
            this.lblBuyText.Name = StringTable.Ε();
            this.lblBuyText.Size = new System.Drawing.Size(208, 40);
            this.lblBuyText.TabIndex = 10;
            this.lblBuyText.Text = StringTable.Ζ();
            // 
            // lblTextBox
            // 
            this.lblTextBox.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblTextBox.Location = new System.Drawing.Point(8, 64);
            this.lblTextBox.Name = StringTable.Η();
            this.lblTextBox.Size = new System.Drawing.Size(208, 72);
            this.lblTextBox.TabIndex = 9;
            this.lblTextBox.Text = StringTable.Θ();
            this.lblTextBox.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblPurchase
            // 
            this.lblPurchase.Location = new System.Drawing.Point(8, 40);
            this.lblPurchase.Name = StringTable.Ι();
            this.lblPurchase.Size = new System.Drawing.Size(80, 16);
            this.lblPurchase.TabIndex = 8;
            this.lblPurchase.Text = StringTable.Κ();
            // 
            // lblTitle
            // 
            this.lblTitle.Font = new System.Drawing.Font(StringTable.ReadText23(), 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.Location = new System.Drawing.Point(8, 8);
            this.lblTitle.Name = StringTable.Λ();
            this.lblTitle.Size = new System.Drawing.Size(328, 24);
            this.lblTitle.TabIndex = 7;
            this.lblTitle.Text = StringTable.Μ();
            this.lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // TrialDlg
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(344, 190);
            this.Controls.Add(this.lblJump);
            this.Controls.Add(this.OkButton);
            this.Controls.Add(this.Logo);
            this.Controls.Add(this.lblBuyText);
            this.Controls.Add(this.lblTextBox);
            this.Controls.Add(this.lblPurchase);
            this.Controls.Add(this.lblTitle);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = StringTable.Ξ();
            this.Text = StringTable.Ο();
            ((System.ComponentModel.ISupportInitialize)(this.Logo)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        private void OkButton_Click(object sender, EventArgs e)
        {
            Process.Start(StringTable.Ύ());

        }
        private void lblJump_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start(StringTable.Ό());
        }
    }
}
