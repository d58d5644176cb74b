namespace AldeVia.Monitor.Forms
{
    partial class MainForm
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabMonitor = new System.Windows.Forms.TabPage();
            this.pctUpdateAvailable = new System.Windows.Forms.PictureBox();
            this.label4 = new System.Windows.Forms.Label();
            this.txtAuditStatus = new System.Windows.Forms.TextBox();
            this.txtDetails = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.btnEnterPin = new System.Windows.Forms.Button();
            this.txtStatusText = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.txtServiceUrl = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.tabAudit = new System.Windows.Forms.TabPage();
            this.btnInitialize = new System.Windows.Forms.Button();
            this.btnExecuteCommand = new System.Windows.Forms.Button();
            this.btnDownloadAuditPackages = new System.Windows.Forms.Button();
            this.tabSettings = new System.Windows.Forms.TabPage();
            this.btnAbout = new System.Windows.Forms.Button();
            this.btnSettings = new System.Windows.Forms.Button();
            this.btnSaveServiceSettings = new System.Windows.Forms.Button();
            this.txtServicePort = new System.Windows.Forms.TextBox();
            this.lblServicePort = new System.Windows.Forms.Label();
            this.txtDeleteOldRequestsDays = new System.Windows.Forms.TextBox();
            this.lblDeleteOldRequestsDays = new System.Windows.Forms.Label();
            this.btnSelectAuditFolder = new System.Windows.Forms.Button();
            this.txtAuditFolder = new System.Windows.Forms.TextBox();
            this.lblAuditFolder = new System.Windows.Forms.Label();
            this.tabEmail = new System.Windows.Forms.TabPage();
            this.btnSaveEmailSettings = new System.Windows.Forms.Button();
            this.label17 = new System.Windows.Forms.Label();
            this.txtEmailPort = new System.Windows.Forms.TextBox();
            this.lblEmailPort = new System.Windows.Forms.Label();
            this.txtEmailPassword = new System.Windows.Forms.TextBox();
            this.lblEmailPassword = new System.Windows.Forms.Label();
            this.txtEmailDisplayName = new System.Windows.Forms.TextBox();
            this.lblEmailDisplayName = new System.Windows.Forms.Label();
            this.txtEmailUsername = new System.Windows.Forms.TextBox();
            this.lblEmailTo = new System.Windows.Forms.Label();
            this.txtEmailTo = new System.Windows.Forms.TextBox();
            this.lblEmailUsername = new System.Windows.Forms.Label();
            this.txtEmailFrom = new System.Windows.Forms.TextBox();
            this.lblEmailFrom = new System.Windows.Forms.Label();
            this.txtEmailHost = new System.Windows.Forms.TextBox();
            this.lblEmailHost = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.lblStatus = new System.Windows.Forms.Label();
            this.timCheckServiceRunning = new System.Windows.Forms.Timer(this.components);
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuClose = new System.Windows.Forms.ToolStripMenuItem();
            this.tabControl1.SuspendLayout();
            this.tabMonitor.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pctUpdateAvailable)).BeginInit();
            this.tabAudit.SuspendLayout();
            this.tabSettings.SuspendLayout();
            this.tabEmail.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl1.Controls.Add(this.tabMonitor);
            this.tabControl1.Controls.Add(this.tabAudit);
            this.tabControl1.Controls.Add(this.tabSettings);
            this.tabControl1.Controls.Add(this.tabEmail);
            this.tabControl1.Location = new System.Drawing.Point(12, 12);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(570, 463);
            this.tabControl1.TabIndex = 0;
            // 
            // tabMonitor
            // 
            this.tabMonitor.Controls.Add(this.pctUpdateAvailable);
            this.tabMonitor.Controls.Add(this.label4);
            this.tabMonitor.Controls.Add(this.txtAuditStatus);
            this.tabMonitor.Controls.Add(this.txtDetails);
            this.tabMonitor.Controls.Add(this.label3);
            this.tabMonitor.Controls.Add(this.btnEnterPin);
            this.tabMonitor.Controls.Add(this.txtStatusText);
            this.tabMonitor.Controls.Add(this.label2);
            this.tabMonitor.Controls.Add(this.txtServiceUrl);
            this.tabMonitor.Controls.Add(this.label1);
            this.tabMonitor.Location = new System.Drawing.Point(4, 26);
            this.tabMonitor.Name = "tabMonitor";
            this.tabMonitor.Padding = new System.Windows.Forms.Padding(3);
            this.tabMonitor.Size = new System.Drawing.Size(562, 433);
            this.tabMonitor.TabIndex = 0;
            this.tabMonitor.Text = "Монитор";
            this.tabMonitor.UseVisualStyleBackColor = true;
            // 
            // pctUpdateAvailable
            // 
            this.pctUpdateAvailable.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.pctUpdateAvailable.Image = global::AldeVia.Monitor.Properties.Resources.outline_new_releases_black_24dp;
            this.pctUpdateAvailable.Location = new System.Drawing.Point(525, 400);
            this.pctUpdateAvailable.Name = "pctUpdateAvailable";
            this.pctUpdateAvailable.Size = new System.Drawing.Size(24, 24);
            this.pctUpdateAvailable.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pctUpdateAvailable.TabIndex = 12;
            this.pctUpdateAvailable.TabStop = false;
            this.toolTip1.SetToolTip(this.pctUpdateAvailable, "Нова верија програма је доступна, промене ће бити инсталиране након рестарта");
            this.pctUpdateAvailable.Visible = false;
            // 
            // label4
            // 
            this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(13, 400);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(110, 19);
            this.label4.TabIndex = 11;
            this.label4.Text = "Тренутни статус";
            // 
            // txtAuditStatus
            // 
            this.txtAuditStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtAuditStatus.Location = new System.Drawing.Point(155, 400);
            this.txtAuditStatus.Name = "txtAuditStatus";
            this.txtAuditStatus.ReadOnly = true;
            this.txtAuditStatus.Size = new System.Drawing.Size(357, 25);
            this.txtAuditStatus.TabIndex = 10;
            // 
            // txtDetails
            // 
            this.txtDetails.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDetails.Location = new System.Drawing.Point(155, 77);
            this.txtDetails.Multiline = true;
            this.txtDetails.Name = "txtDetails";
            this.txtDetails.ReadOnly = true;
            this.txtDetails.Size = new System.Drawing.Size(357, 317);
            this.txtDetails.TabIndex = 9;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(13, 77);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(58, 19);
            this.label3.TabIndex = 8;
            this.label3.Text = "Детаљи";
            // 
            // btnEnterPin
            // 
            this.btnEnterPin.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnEnterPin.AutoSize = true;
            this.btnEnterPin.Enabled = false;
            this.btnEnterPin.Image = global::AldeVia.Monitor.Properties.Resources.outline_pin_black_24dp;
            this.btnEnterPin.Location = new System.Drawing.Point(518, 43);
            this.btnEnterPin.Name = "btnEnterPin";
            this.btnEnterPin.Size = new System.Drawing.Size(36, 30);
            this.btnEnterPin.TabIndex = 7;
            this.btnEnterPin.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.toolTip1.SetToolTip(this.btnEnterPin, "Унос ПИН-а");
            this.btnEnterPin.UseVisualStyleBackColor = true;
            this.btnEnterPin.Click += new System.EventHandler(this.btnEnterPin_Click);
            // 
            // txtStatusText
            // 
            this.txtStatusText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtStatusText.Location = new System.Drawing.Point(155, 46);
            this.txtStatusText.Name = "txtStatusText";
            this.txtStatusText.ReadOnly = true;
            this.txtStatusText.Size = new System.Drawing.Size(357, 25);
            this.txtStatusText.TabIndex = 6;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(13, 46);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(103, 19);
            this.label2.TabIndex = 5;
            this.label2.Text = "Статус сервиса";
            // 
            // txtServiceUrl
            // 
            this.txtServiceUrl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtServiceUrl.Location = new System.Drawing.Point(155, 13);
            this.txtServiceUrl.Name = "txtServiceUrl";
            this.txtServiceUrl.ReadOnly = true;
            this.txtServiceUrl.Size = new System.Drawing.Size(357, 25);
            this.txtServiceUrl.TabIndex = 2;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 13);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(124, 19);
            this.label1.TabIndex = 1;
            this.label1.Text = "ЛПФР Сервис УРЛ";
            // 
            // tabAudit
            // 
            this.tabAudit.Controls.Add(this.btnInitialize);
            this.tabAudit.Controls.Add(this.btnExecuteCommand);
            this.tabAudit.Controls.Add(this.btnDownloadAuditPackages);
            this.tabAudit.Location = new System.Drawing.Point(4, 26);
            this.tabAudit.Name = "tabAudit";
            this.tabAudit.Padding = new System.Windows.Forms.Padding(3);
            this.tabAudit.Size = new System.Drawing.Size(562, 433);
            this.tabAudit.TabIndex = 1;
            this.tabAudit.Text = "Ручно извршавање команди";
            this.tabAudit.UseVisualStyleBackColor = true;
            // 
            // btnInitialize
            // 
            this.btnInitialize.AutoSize = true;
            this.btnInitialize.Image = global::AldeVia.Monitor.Properties.Resources.outline_settings_black_24dp;
            this.btnInitialize.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnInitialize.Location = new System.Drawing.Point(15, 86);
            this.btnInitialize.Name = "btnInitialize";
            this.btnInitialize.Size = new System.Drawing.Size(219, 30);
            this.btnInitialize.TabIndex = 5;
            this.btnInitialize.Text = "Иницијализација";
            this.btnInitialize.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnInitialize.UseVisualStyleBackColor = true;
            this.btnInitialize.Click += new System.EventHandler(this.btnInitialize_Click);
            // 
            // btnExecuteCommand
            // 
            this.btnExecuteCommand.AutoSize = true;
            this.btnExecuteCommand.Image = global::AldeVia.Monitor.Properties.Resources.outline_file_upload_black_24dp;
            this.btnExecuteCommand.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnExecuteCommand.Location = new System.Drawing.Point(15, 50);
            this.btnExecuteCommand.Name = "btnExecuteCommand";
            this.btnExecuteCommand.Size = new System.Drawing.Size(219, 30);
            this.btnExecuteCommand.TabIndex = 4;
            this.btnExecuteCommand.Text = "Извршавање команди";
            this.btnExecuteCommand.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnExecuteCommand.UseVisualStyleBackColor = true;
            this.btnExecuteCommand.Click += new System.EventHandler(this.btnExecuteCommand_Click);
            // 
            // btnDownloadAuditPackages
            // 
            this.btnDownloadAuditPackages.AutoSize = true;
            this.btnDownloadAuditPackages.Image = global::AldeVia.Monitor.Properties.Resources.outline_file_download_black_24dp;
            this.btnDownloadAuditPackages.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnDownloadAuditPackages.Location = new System.Drawing.Point(15, 14);
            this.btnDownloadAuditPackages.Name = "btnDownloadAuditPackages";
            this.btnDownloadAuditPackages.Size = new System.Drawing.Size(219, 30);
            this.btnDownloadAuditPackages.TabIndex = 3;
            this.btnDownloadAuditPackages.Text = "Преузимање аудит пакета";
            this.btnDownloadAuditPackages.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnDownloadAuditPackages.UseVisualStyleBackColor = true;
            this.btnDownloadAuditPackages.Click += new System.EventHandler(this.btnDownloadAuditPackages_Click);
            // 
            // tabSettings
            // 
            this.tabSettings.Controls.Add(this.btnAbout);
            this.tabSettings.Controls.Add(this.btnSettings);
            this.tabSettings.Controls.Add(this.btnSaveServiceSettings);
            this.tabSettings.Controls.Add(this.txtServicePort);
            this.tabSettings.Controls.Add(this.lblServicePort);
            this.tabSettings.Controls.Add(this.txtDeleteOldRequestsDays);
            this.tabSettings.Controls.Add(this.lblDeleteOldRequestsDays);
            this.tabSettings.Controls.Add(this.btnSelectAuditFolder);
            this.tabSettings.Controls.Add(this.txtAuditFolder);
            this.tabSettings.Controls.Add(this.lblAuditFolder);
            this.tabSettings.Location = new System.Drawing.Point(4, 26);
            this.tabSettings.Name = "tabSettings";
            this.tabSettings.Size = new System.Drawing.Size(562, 433);
            this.tabSettings.TabIndex = 2;
            this.tabSettings.Text = "Подешавања ЛПФР";
            this.tabSettings.UseVisualStyleBackColor = true;
            // 
            // btnAbout
            // 
            this.btnAbout.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnAbout.AutoSize = true;
            this.btnAbout.Image = global::AldeVia.Monitor.Properties.Resources.outline_info_black_24dp1;
            this.btnAbout.Location = new System.Drawing.Point(13, 389);
            this.btnAbout.Name = "btnAbout";
            this.btnAbout.Size = new System.Drawing.Size(38, 30);
            this.btnAbout.TabIndex = 110;
            this.btnAbout.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            this.toolTip1.SetToolTip(this.btnAbout, "Подешавања");
            this.btnAbout.UseVisualStyleBackColor = true;
            this.btnAbout.Click += new System.EventHandler(this.btnAbout_Click);
            // 
            // btnSettings
            // 
            this.btnSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnSettings.AutoSize = true;
            this.btnSettings.Image = global::AldeVia.Monitor.Properties.Resources.outline_tune_black_24dp;
            this.btnSettings.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnSettings.Location = new System.Drawing.Point(57, 389);
            this.btnSettings.Name = "btnSettings";
            this.btnSettings.Size = new System.Drawing.Size(169, 30);
            this.btnSettings.TabIndex = 109;
            this.btnSettings.Text = "Подешавања порта";
            this.btnSettings.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.toolTip1.SetToolTip(this.btnSettings, "Подешавања");
            this.btnSettings.UseVisualStyleBackColor = true;
            this.btnSettings.Click += new System.EventHandler(this.btnSettings_Click);
            // 
            // btnSaveServiceSettings
            // 
            this.btnSaveServiceSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSaveServiceSettings.AutoSize = true;
            this.btnSaveServiceSettings.Enabled = false;
            this.btnSaveServiceSettings.Image = global::AldeVia.Monitor.Properties.Resources.outline_save_black_24dp;
            this.btnSaveServiceSettings.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnSaveServiceSettings.Location = new System.Drawing.Point(448, 389);
            this.btnSaveServiceSettings.Name = "btnSaveServiceSettings";
            this.btnSaveServiceSettings.Size = new System.Drawing.Size(97, 30);
            this.btnSaveServiceSettings.TabIndex = 108;
            this.btnSaveServiceSettings.Text = "Сачувај";
            this.btnSaveServiceSettings.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnSaveServiceSettings.UseVisualStyleBackColor = true;
            this.btnSaveServiceSettings.Click += new System.EventHandler(this.btnSaveServiceSettings_Click);
            // 
            // txtServicePort
            // 
            this.txtServicePort.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtServicePort.Location = new System.Drawing.Point(272, 44);
            this.txtServicePort.Name = "txtServicePort";
            this.txtServicePort.Size = new System.Drawing.Size(231, 25);
            this.txtServicePort.TabIndex = 102;
            // 
            // lblServicePort
            // 
            this.lblServicePort.AutoSize = true;
            this.lblServicePort.Location = new System.Drawing.Point(13, 44);
            this.lblServicePort.Name = "lblServicePort";
            this.lblServicePort.Size = new System.Drawing.Size(104, 19);
            this.lblServicePort.TabIndex = 14;
            this.lblServicePort.Text = "Порт за сервис";
            // 
            // txtDeleteOldRequestsDays
            // 
            this.txtDeleteOldRequestsDays.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDeleteOldRequestsDays.Location = new System.Drawing.Point(272, 75);
            this.txtDeleteOldRequestsDays.Name = "txtDeleteOldRequestsDays";
            this.txtDeleteOldRequestsDays.Size = new System.Drawing.Size(231, 25);
            this.txtDeleteOldRequestsDays.TabIndex = 105;
            // 
            // lblDeleteOldRequestsDays
            // 
            this.lblDeleteOldRequestsDays.AutoSize = true;
            this.lblDeleteOldRequestsDays.Location = new System.Drawing.Point(13, 75);
            this.lblDeleteOldRequestsDays.Name = "lblDeleteOldRequestsDays";
            this.lblDeleteOldRequestsDays.Size = new System.Drawing.Size(241, 19);
            this.lblDeleteOldRequestsDays.TabIndex = 8;
            this.lblDeleteOldRequestsDays.Text = "Чување обрађених рачуна у данима";
            // 
            // btnSelectAuditFolder
            // 
            this.btnSelectAuditFolder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSelectAuditFolder.AutoSize = true;
            this.btnSelectAuditFolder.Image = global::AldeVia.Monitor.Properties.Resources.outline_folder_black_24dp;
            this.btnSelectAuditFolder.Location = new System.Drawing.Point(509, 10);
            this.btnSelectAuditFolder.Name = "btnSelectAuditFolder";
            this.btnSelectAuditFolder.Size = new System.Drawing.Size(36, 30);
            this.btnSelectAuditFolder.TabIndex = 101;
            this.btnSelectAuditFolder.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.toolTip1.SetToolTip(this.btnSelectAuditFolder, "Подешавања");
            this.btnSelectAuditFolder.UseVisualStyleBackColor = true;
            this.btnSelectAuditFolder.Click += new System.EventHandler(this.btnSelectAuditFolder_Click);
            // 
            // txtAuditFolder
            // 
            this.txtAuditFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtAuditFolder.Location = new System.Drawing.Point(272, 13);
            this.txtAuditFolder.Name = "txtAuditFolder";
            this.txtAuditFolder.Size = new System.Drawing.Size(231, 25);
            this.txtAuditFolder.TabIndex = 100;
            // 
            // lblAuditFolder
            // 
            this.lblAuditFolder.AutoSize = true;
            this.lblAuditFolder.Location = new System.Drawing.Point(13, 13);
            this.lblAuditFolder.Name = "lblAuditFolder";
            this.lblAuditFolder.Size = new System.Drawing.Size(156, 19);
            this.lblAuditFolder.TabIndex = 3;
            this.lblAuditFolder.Text = "Директоријум за аудит";
            // 
            // tabEmail
            // 
            this.tabEmail.Controls.Add(this.btnSaveEmailSettings);
            this.tabEmail.Controls.Add(this.label17);
            this.tabEmail.Controls.Add(this.txtEmailPort);
            this.tabEmail.Controls.Add(this.lblEmailPort);
            this.tabEmail.Controls.Add(this.txtEmailPassword);
            this.tabEmail.Controls.Add(this.lblEmailPassword);
            this.tabEmail.Controls.Add(this.txtEmailDisplayName);
            this.tabEmail.Controls.Add(this.lblEmailDisplayName);
            this.tabEmail.Controls.Add(this.txtEmailUsername);
            this.tabEmail.Controls.Add(this.lblEmailTo);
            this.tabEmail.Controls.Add(this.txtEmailTo);
            this.tabEmail.Controls.Add(this.lblEmailUsername);
            this.tabEmail.Controls.Add(this.txtEmailFrom);
            this.tabEmail.Controls.Add(this.lblEmailFrom);
            this.tabEmail.Controls.Add(this.txtEmailHost);
            this.tabEmail.Controls.Add(this.lblEmailHost);
            this.tabEmail.Location = new System.Drawing.Point(4, 26);
            this.tabEmail.Name = "tabEmail";
            this.tabEmail.Size = new System.Drawing.Size(562, 433);
            this.tabEmail.TabIndex = 3;
            this.tabEmail.Text = "Подешавања Емаил";
            this.tabEmail.UseVisualStyleBackColor = true;
            // 
            // btnSaveEmailSettings
            // 
            this.btnSaveEmailSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSaveEmailSettings.AutoSize = true;
            this.btnSaveEmailSettings.Enabled = false;
            this.btnSaveEmailSettings.Image = global::AldeVia.Monitor.Properties.Resources.outline_save_black_24dp;
            this.btnSaveEmailSettings.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnSaveEmailSettings.Location = new System.Drawing.Point(448, 389);
            this.btnSaveEmailSettings.Name = "btnSaveEmailSettings";
            this.btnSaveEmailSettings.Size = new System.Drawing.Size(97, 30);
            this.btnSaveEmailSettings.TabIndex = 207;
            this.btnSaveEmailSettings.Text = "Сачувај";
            this.btnSaveEmailSettings.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnSaveEmailSettings.UseVisualStyleBackColor = true;
            this.btnSaveEmailSettings.Click += new System.EventHandler(this.btnSaveEmailSettings_Click);
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Font = new System.Drawing.Font("Segoe UI", 8F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point);
            this.label17.ForeColor = System.Drawing.Color.DimGray;
            this.label17.Location = new System.Drawing.Point(15, 154);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(168, 13);
            this.label17.TabIndex = 30;
            this.label17.Text = "Више адреса одвојите запетом";
            // 
            // txtEmailPort
            // 
            this.txtEmailPort.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtEmailPort.Location = new System.Drawing.Point(229, 75);
            this.txtEmailPort.Name = "txtEmailPort";
            this.txtEmailPort.Size = new System.Drawing.Size(316, 25);
            this.txtEmailPort.TabIndex = 202;
            // 
            // lblEmailPort
            // 
            this.lblEmailPort.AutoSize = true;
            this.lblEmailPort.Location = new System.Drawing.Point(13, 75);
            this.lblEmailPort.Name = "lblEmailPort";
            this.lblEmailPort.Size = new System.Drawing.Size(41, 19);
            this.lblEmailPort.TabIndex = 28;
            this.lblEmailPort.Text = "Порт";
            // 
            // txtEmailPassword
            // 
            this.txtEmailPassword.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtEmailPassword.Location = new System.Drawing.Point(229, 199);
            this.txtEmailPassword.Name = "txtEmailPassword";
            this.txtEmailPassword.PasswordChar = '•';
            this.txtEmailPassword.Size = new System.Drawing.Size(316, 25);
            this.txtEmailPassword.TabIndex = 206;
            // 
            // lblEmailPassword
            // 
            this.lblEmailPassword.AutoSize = true;
            this.lblEmailPassword.Location = new System.Drawing.Point(13, 199);
            this.lblEmailPassword.Name = "lblEmailPassword";
            this.lblEmailPassword.Size = new System.Drawing.Size(55, 19);
            this.lblEmailPassword.TabIndex = 26;
            this.lblEmailPassword.Text = "Шифра";
            // 
            // txtEmailDisplayName
            // 
            this.txtEmailDisplayName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtEmailDisplayName.Location = new System.Drawing.Point(229, 13);
            this.txtEmailDisplayName.Name = "txtEmailDisplayName";
            this.txtEmailDisplayName.Size = new System.Drawing.Size(316, 25);
            this.txtEmailDisplayName.TabIndex = 200;
            // 
            // lblEmailDisplayName
            // 
            this.lblEmailDisplayName.AutoSize = true;
            this.lblEmailDisplayName.Location = new System.Drawing.Point(13, 13);
            this.lblEmailDisplayName.Name = "lblEmailDisplayName";
            this.lblEmailDisplayName.Size = new System.Drawing.Size(36, 19);
            this.lblEmailDisplayName.TabIndex = 24;
            this.lblEmailDisplayName.Text = "Име";
            // 
            // txtEmailUsername
            // 
            this.txtEmailUsername.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtEmailUsername.Location = new System.Drawing.Point(229, 168);
            this.txtEmailUsername.Name = "txtEmailUsername";
            this.txtEmailUsername.Size = new System.Drawing.Size(316, 25);
            this.txtEmailUsername.TabIndex = 205;
            // 
            // lblEmailTo
            // 
            this.lblEmailTo.AutoSize = true;
            this.lblEmailTo.Location = new System.Drawing.Point(13, 137);
            this.lblEmailTo.Name = "lblEmailTo";
            this.lblEmailTo.Size = new System.Drawing.Size(141, 19);
            this.lblEmailTo.TabIndex = 22;
            this.lblEmailTo.Text = "Емаил коме се шаље";
            // 
            // txtEmailTo
            // 
            this.txtEmailTo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtEmailTo.Location = new System.Drawing.Point(229, 137);
            this.txtEmailTo.Name = "txtEmailTo";
            this.txtEmailTo.Size = new System.Drawing.Size(316, 25);
            this.txtEmailTo.TabIndex = 204;
            // 
            // lblEmailUsername
            // 
            this.lblEmailUsername.AutoSize = true;
            this.lblEmailUsername.Location = new System.Drawing.Point(13, 168);
            this.lblEmailUsername.Name = "lblEmailUsername";
            this.lblEmailUsername.Size = new System.Drawing.Size(115, 19);
            this.lblEmailUsername.TabIndex = 20;
            this.lblEmailUsername.Text = "Корисничко име";
            // 
            // txtEmailFrom
            // 
            this.txtEmailFrom.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtEmailFrom.Location = new System.Drawing.Point(229, 106);
            this.txtEmailFrom.Name = "txtEmailFrom";
            this.txtEmailFrom.Size = new System.Drawing.Size(316, 25);
            this.txtEmailFrom.TabIndex = 203;
            // 
            // lblEmailFrom
            // 
            this.lblEmailFrom.AutoSize = true;
            this.lblEmailFrom.Location = new System.Drawing.Point(13, 106);
            this.lblEmailFrom.Name = "lblEmailFrom";
            this.lblEmailFrom.Size = new System.Drawing.Size(153, 19);
            this.lblEmailFrom.TabIndex = 18;
            this.lblEmailFrom.Text = "Емаил са кога се шаље";
            // 
            // txtEmailHost
            // 
            this.txtEmailHost.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtEmailHost.Location = new System.Drawing.Point(229, 44);
            this.txtEmailHost.Name = "txtEmailHost";
            this.txtEmailHost.Size = new System.Drawing.Size(316, 25);
            this.txtEmailHost.TabIndex = 201;
            // 
            // lblEmailHost
            // 
            this.lblEmailHost.AutoSize = true;
            this.lblEmailHost.Location = new System.Drawing.Point(13, 44);
            this.lblEmailHost.Name = "lblEmailHost";
            this.lblEmailHost.Size = new System.Drawing.Size(37, 19);
            this.lblEmailHost.TabIndex = 16;
            this.lblEmailHost.Text = "Хост";
            // 
            // lblStatus
            // 
            this.lblStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblStatus.AutoSize = true;
            this.lblStatus.Font = new System.Drawing.Font("Segoe UI", 8F);
            this.lblStatus.ForeColor = System.Drawing.Color.Firebrick;
            this.lblStatus.Location = new System.Drawing.Point(11, 475);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(38, 13);
            this.lblStatus.TabIndex = 4;
            this.lblStatus.Text = "label2";
            this.lblStatus.TextAlign = System.Drawing.ContentAlignment.BottomRight;
            // 
            // timCheckServiceRunning
            // 
            this.timCheckServiceRunning.Interval = 2000;
            this.timCheckServiceRunning.Tick += new System.EventHandler(this.timCheckServiceRunning_Tick);
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.ContextMenuStrip = this.contextMenuStrip1;
            this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
            this.notifyIcon1.Text = "Lanvovio ЛПФР";
            this.notifyIcon1.Visible = true;
            this.notifyIcon1.Click += new System.EventHandler(this.notifyIcon1_Click);
            this.notifyIcon1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon1_MouseClick);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuClose});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(120, 26);
            // 
            // mnuClose
            // 
            this.mnuClose.Image = global::AldeVia.Monitor.Properties.Resources.outline_close_black_24dp;
            this.mnuClose.Name = "mnuClose";
            this.mnuClose.Size = new System.Drawing.Size(119, 22);
            this.mnuClose.Text = "Затвори";
            this.mnuClose.Click += new System.EventHandler(this.mnuClose_Click);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(594, 491);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.tabControl1);
            this.DoubleBuffered = true;
            this.MinimumSize = new System.Drawing.Size(600, 500);
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Lanvovio ЛПФР Монитор";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Resize += new System.EventHandler(this.MainForm_Resize);
            this.tabControl1.ResumeLayout(false);
            this.tabMonitor.ResumeLayout(false);
            this.tabMonitor.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pctUpdateAvailable)).EndInit();
            this.tabAudit.ResumeLayout(false);
            this.tabAudit.PerformLayout();
            this.tabSettings.ResumeLayout(false);
            this.tabSettings.PerformLayout();
            this.tabEmail.ResumeLayout(false);
            this.tabEmail.PerformLayout();
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabMonitor;
        private System.Windows.Forms.TabPage tabAudit;
        private System.Windows.Forms.Button btnDownloadAuditPackages;
        private System.Windows.Forms.Button btnExecuteCommand;
        private System.Windows.Forms.TextBox txtServiceUrl;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtStatusText;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button btnEnterPin;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.TextBox txtDetails;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button btnInitialize;
        private System.Windows.Forms.Timer timCheckServiceRunning;
        private System.Windows.Forms.TextBox txtAuditStatus;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.PictureBox pctUpdateAvailable;
        private System.Windows.Forms.TabPage tabSettings;
        private System.Windows.Forms.TextBox txtAuditFolder;
        private System.Windows.Forms.Label lblAuditFolder;
        private System.Windows.Forms.Button btnSelectAuditFolder;
        private System.Windows.Forms.Label lblDeleteOldRequestsDays;
        private System.Windows.Forms.TextBox txtDeleteOldRequestsDays;
        private System.Windows.Forms.TextBox txtServicePort;
        private System.Windows.Forms.Label lblServicePort;
        private System.Windows.Forms.Button btnSaveServiceSettings;
        private System.Windows.Forms.TabPage tabEmail;
        private System.Windows.Forms.TextBox txtEmailDisplayName;
        private System.Windows.Forms.Label lblEmailDisplayName;
        private System.Windows.Forms.TextBox txtEmailUsername;
        private System.Windows.Forms.Label lblEmailTo;
        private System.Windows.Forms.TextBox txtEmailTo;
        private System.Windows.Forms.Label lblEmailUsername;
        private System.Windows.Forms.TextBox txtEmailFrom;
        private System.Windows.Forms.Label lblEmailFrom;
        private System.Windows.Forms.TextBox txtEmailHost;
        private System.Windows.Forms.Label lblEmailHost;
        private System.Windows.Forms.TextBox txtEmailPassword;
        private System.Windows.Forms.Label lblEmailPassword;
        private System.Windows.Forms.TextBox txtEmailPort;
        private System.Windows.Forms.Label lblEmailPort;
        private System.Windows.Forms.Button btnSaveEmailSettings;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.Label ilFrom;
        private System.Windows.Forms.NotifyIcon notifyIcon1;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem mnuClose;
        private System.Windows.Forms.Button btnSettings;
        private System.Windows.Forms.Button btnAbout;
    }
}
