namespace QuavaNix.Restore {
    partial class AccountExpiredMessage {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            Dalvonia.Theme.ThemeLoader.ThemeChanged -= OnThemeChanged;
            base.Dispose(disposing);
        }
        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AccountExpiredMessage));
            this.pnlExpiredGeneral = new System.Windows.Forms.Panel();
            this.btnContactSupport = new System.Windows.Forms.Button();
            this.btnRenew = new System.Windows.Forms.Button();
            this.btnExpiredLater = new System.Windows.Forms.Button();
            this.imgExpiredGenWarning = new System.Windows.Forms.PictureBox();
            this.lblExpiredInfo = new System.Windows.Forms.Label();
            this.pnlExpiredGeneral.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgExpiredGenWarning)).BeginInit();
            this.SuspendLayout();
            //
            // pnlExpiredGeneral
            //
            this.pnlExpiredGeneral.BackColor = System.Drawing.Color.White;
            this.pnlExpiredGeneral.Controls.Add(this.btnContactSupport);
            this.pnlExpiredGeneral.Controls.Add(this.btnRenew);
            this.pnlExpiredGeneral.Controls.Add(this.btnExpiredLater);
            this.pnlExpiredGeneral.Controls.Add(this.imgExpiredGenWarning);
            this.pnlExpiredGeneral.Controls.Add(this.lblExpiredInfo);
            this.pnlExpiredGeneral.Location = new System.Drawing.Point(15, 15);
            this.pnlExpiredGeneral.Name = "pnlExpiredGeneral";
            this.pnlExpiredGeneral.Size = new System.Drawing.Size(500, 160);
            this.pnlExpiredGeneral.TabIndex = 11;
            //
            // btnContactSupport
            //
            this.btnContactSupport.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btnContactSupport.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(114)))), ((int)(((byte)(198)))));
            this.btnContactSupport.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnContactSupport.FlatAppearance.BorderSize = 0;
            this.btnContactSupport.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(114)))), ((int)(((byte)(198)))));
            this.btnContactSupport.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(43)))), ((int)(((byte)(144)))), ((int)(((byte)(219)))));
            this.btnContactSupport.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnContactSupport.Font = new System.Drawing.Font("Arial", 10F);
            this.btnContactSupport.ForeColor = System.Drawing.Color.White;
            this.btnContactSupport.Location = new System.Drawing.Point(184, 105);
            this.btnContactSupport.Name = "btnContactSupport";
            this.btnContactSupport.Size = new System.Drawing.Size(130, 40);
            this.btnContactSupport.TabIndex = 2;
            this.btnContactSupport.Text = "Contact Support";
            this.btnContactSupport.UseVisualStyleBackColor = false;
            this.btnContactSupport.Click += new System.EventHandler(this.btnContactSupport_Click);
            //
            // btnRenew
            //
            this.btnRenew.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btnRenew.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(114)))), ((int)(((byte)(198)))));
            this.btnRenew.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnRenew.FlatAppearance.BorderSize = 0;
            this.btnRenew.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(114)))), ((int)(((byte)(198)))));
            this.btnRenew.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(43)))), ((int)(((byte)(144)))), ((int)(((byte)(219)))));
            this.btnRenew.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnRenew.Font = new System.Drawing.Font("Arial", 10F);
            this.btnRenew.ForeColor = System.Drawing.Color.White;
            this.btnRenew.Location = new System.Drawing.Point(20, 105);
            this.btnRenew.Name = "btnRenew";
            this.btnRenew.Size = new System.Drawing.Size(130, 40);
            this.btnRenew.TabIndex = 0;
            this.btnRenew.Text = "Renew Now";
            this.btnRenew.UseVisualStyleBackColor = false;
            this.btnRenew.Click += new System.EventHandler(this.btnRenew_Click);
            //
            // btnExpiredLater
            //
            this.btnExpiredLater.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btnExpiredLater.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(114)))), ((int)(((byte)(198)))));
            this.btnExpiredLater.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnExpiredLater.FlatAppearance.BorderSize = 0;
            this.btnExpiredLater.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(114)))), ((int)(((byte)(198)))));
            this.btnExpiredLater.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(43)))), ((int)(((byte)(144)))), ((int)(((byte)(219)))));
            this.btnExpiredLater.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnExpiredLater.Font = new System.Drawing.Font("Arial", 10F);
            this.btnExpiredLater.ForeColor = System.Drawing.Color.White;
            this.btnExpiredLater.Location = new System.Drawing.Point(350, 105);
            this.btnExpiredLater.Name = "btnExpiredLater";
            this.btnExpiredLater.Size = new System.Drawing.Size(130, 40);
            this.btnExpiredLater.TabIndex = 1;
            this.btnExpiredLater.Text = "Later";
            this.btnExpiredLater.UseVisualStyleBackColor = false;
            this.btnExpiredLater.Click += new System.EventHandler(this.btnExpiredLater_Click);
            //
            // imgExpiredGenWarning
            //
            this.imgExpiredGenWarning.BackColor = System.Drawing.Color.Transparent;
            this.imgExpiredGenWarning.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.imgExpiredGenWarning.Location = new System.Drawing.Point(20, 10);
            this.imgExpiredGenWarning.Name = "imgExpiredGenWarning";
            this.imgExpiredGenWarning.Size = new System.Drawing.Size(60, 60);
            this.imgExpiredGenWarning.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.imgExpiredGenWarning.TabIndex = 1;
            this.imgExpiredGenWarning.TabStop = false;
            //
            // lblExpiredInfo
            //
            this.lblExpiredInfo.Font = new System.Drawing.Font("Arial", 10F);
            this.lblExpiredInfo.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
            this.lblExpiredInfo.Location = new System.Drawing.Point(86, 10);
            this.lblExpiredInfo.Name = "lblExpiredInfo";
            this.lblExpiredInfo.Size = new System.Drawing.Size(397, 60);
            this.lblExpiredInfo.TabIndex = 0;
            this.lblExpiredInfo.Text = "Your account has expired!";
            this.lblExpiredInfo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // AccountExpiredMessage
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(686, 261);
            this.Controls.Add(this.pnlExpiredGeneral);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "AccountExpiredMessage";
            this.Text = "AccountExpiredMessage";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AccountExpiredMessage_FormClosing);
            this.Load += new System.EventHandler(this.AccountExpiredMessage_Load);
            this.Shown += new System.EventHandler(this.AccountExpiredMessage_Shown);
            this.pnlExpiredGeneral.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.imgExpiredGenWarning)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        private System.Windows.Forms.Panel pnlExpiredGeneral;
        private System.Windows.Forms.Button btnContactSupport;
        private System.Windows.Forms.Button btnRenew;
        private System.Windows.Forms.Button btnExpiredLater;
        private System.Windows.Forms.PictureBox imgExpiredGenWarning;
        private System.Windows.Forms.Label lblExpiredInfo;
    }
}
