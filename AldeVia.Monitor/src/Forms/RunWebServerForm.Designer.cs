namespace AldeVia.Monitor.Forms
{
    partial class RunWebServerForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblPort = new System.Windows.Forms.Label();
            this.txtPort = new System.Windows.Forms.TextBox();
            this.chkInstallService = new System.Windows.Forms.CheckBox();
            this.pnlService = new System.Windows.Forms.Panel();
            this.lblFolderPath = new System.Windows.Forms.Label();
            this.txtFolderPath = new System.Windows.Forms.TextBox();
            this.lblAccountUsername = new System.Windows.Forms.Label();
            this.txtAccountUsername = new System.Windows.Forms.TextBox();
            this.lblPort2 = new System.Windows.Forms.Label();
            this.txtPort2 = new System.Windows.Forms.TextBox();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.pnlService.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblPort
            // 
            this.lblPort.AutoSize = true;
            this.lblPort.Location = new System.Drawing.Point(12, 15);
            this.lblPort.Name = "lblPort";
            this.lblPort.Text = "Порт сервиса";
            // 
            // txtPort
            // 
            this.txtPort.Location = new System.Drawing.Point(200, 12);
            this.txtPort.Name = "txtPort";
            this.txtPort.Size = new System.Drawing.Size(80, 25);
            this.txtPort.TabIndex = 0;
            // 
            // chkInstallService
            // 
            this.chkInstallService.AutoSize = true;
            this.chkInstallService.Location = new System.Drawing.Point(12, 48);
            this.chkInstallService.Name = "chkInstallService";
            this.chkInstallService.TabIndex = 1;
            this.chkInstallService.Text = "Инсталирај као Windows сервис";
            this.chkInstallService.CheckedChanged += new System.EventHandler(this.chkInstallService_CheckedChanged);
            // 
            // pnlService
            // 
            this.pnlService.Controls.Add(this.lblFolderPath);
            this.pnlService.Controls.Add(this.txtFolderPath);
            this.pnlService.Controls.Add(this.lblAccountUsername);
            this.pnlService.Controls.Add(this.txtAccountUsername);
            this.pnlService.Controls.Add(this.lblPort2);
            this.pnlService.Controls.Add(this.txtPort2);
            this.pnlService.Location = new System.Drawing.Point(0, 75);
            this.pnlService.Name = "pnlService";
            this.pnlService.Size = new System.Drawing.Size(460, 100);
            this.pnlService.TabIndex = 2;
            // 
            // lblFolderPath
            // 
            this.lblFolderPath.AutoSize = true;
            this.lblFolderPath.Location = new System.Drawing.Point(12, 8);
            this.lblFolderPath.Name = "lblFolderPath";
            this.lblFolderPath.Text = "Директоријум инсталације";
            // 
            // txtFolderPath
            // 
            this.txtFolderPath.Location = new System.Drawing.Point(200, 5);
            this.txtFolderPath.Name = "txtFolderPath";
            this.txtFolderPath.Size = new System.Drawing.Size(248, 25);
            this.txtFolderPath.TabIndex = 0;
            // 
            // lblAccountUsername
            // 
            this.lblAccountUsername.AutoSize = true;
            this.lblAccountUsername.Location = new System.Drawing.Point(12, 39);
            this.lblAccountUsername.Name = "lblAccountUsername";
            this.lblAccountUsername.Text = "Корисник сервиса";
            // 
            // txtAccountUsername
            // 
            this.txtAccountUsername.Location = new System.Drawing.Point(200, 36);
            this.txtAccountUsername.Name = "txtAccountUsername";
            this.txtAccountUsername.Size = new System.Drawing.Size(248, 25);
            this.txtAccountUsername.TabIndex = 1;
            // 
            // lblPort2
            // 
            this.lblPort2.AutoSize = true;
            this.lblPort2.Location = new System.Drawing.Point(12, 70);
            this.lblPort2.Name = "lblPort2";
            this.lblPort2.Text = "Порт Auth сервиса";
            // 
            // txtPort2
            // 
            this.txtPort2.Location = new System.Drawing.Point(200, 67);
            this.txtPort2.Name = "txtPort2";
            this.txtPort2.Size = new System.Drawing.Size(80, 25);
            this.txtPort2.TabIndex = 2;
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(262, 185);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(90, 30);
            this.btnOk.TabIndex = 3;
            this.btnOk.Text = "У реду";
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(358, 185);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(90, 30);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Откажи";
            // 
            // RunWebServerForm
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(460, 227);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.pnlService);
            this.Controls.Add(this.chkInstallService);
            this.Controls.Add(this.txtPort);
            this.Controls.Add(this.lblPort);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RunWebServerForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ЛПФР сервис на овом рачунару";
            this.pnlService.ResumeLayout(false);
            this.pnlService.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lblPort;
        private System.Windows.Forms.TextBox txtPort;
        private System.Windows.Forms.CheckBox chkInstallService;
        private System.Windows.Forms.Panel pnlService;
        private System.Windows.Forms.Label lblFolderPath;
        private System.Windows.Forms.TextBox txtFolderPath;
        private System.Windows.Forms.Label lblAccountUsername;
        private System.Windows.Forms.TextBox txtAccountUsername;
        private System.Windows.Forms.Label lblPort2;
        private System.Windows.Forms.TextBox txtPort2;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
    }
}
