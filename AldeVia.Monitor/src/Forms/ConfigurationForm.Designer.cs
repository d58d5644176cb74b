namespace AldeVia.Monitor.Forms
{
    partial class ConfigurationForm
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
            this.rbRunWebServer = new System.Windows.Forms.RadioButton();
            this.rbConnectToLpfr = new System.Windows.Forms.RadioButton();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // rbRunWebServer
            // 
            this.rbRunWebServer.AutoSize = true;
            this.rbRunWebServer.Location = new System.Drawing.Point(15, 15);
            this.rbRunWebServer.Name = "rbRunWebServer";
            this.rbRunWebServer.TabIndex = 0;
            this.rbRunWebServer.Text = "Покрени ЛПФР сервис на овом рачунару";
            // 
            // rbConnectToLpfr
            // 
            this.rbConnectToLpfr.AutoSize = true;
            this.rbConnectToLpfr.Location = new System.Drawing.Point(15, 45);
            this.rbConnectToLpfr.Name = "rbConnectToLpfr";
            this.rbConnectToLpfr.TabIndex = 1;
            this.rbConnectToLpfr.Text = "Повежи се на постојећи ЛПФР сервис";
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(172, 85);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(90, 30);
            this.btnOk.TabIndex = 2;
            this.btnOk.Text = "У реду";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(268, 85);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(90, 30);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Откажи";
            // 
            // ConfigurationForm
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(370, 127);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.rbConnectToLpfr);
            this.Controls.Add(this.rbRunWebServer);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfigurationForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Подешавања порта";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.RadioButton rbRunWebServer;
        private System.Windows.Forms.RadioButton rbConnectToLpfr;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
    }
}
