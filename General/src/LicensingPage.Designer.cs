namespace General
{
    partial class LicensingPage
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LicensingPage));
            this.borderedPanel = new CalvaTro.UI.BorderedPanel();
            this.panelValidData = new System.Windows.Forms.Panel();
            this.lbHacked = new System.Windows.Forms.Label();
            this.lnkShowDetails = new System.Windows.Forms.LinkLabel();
            this.pictureBox3 = new System.Windows.Forms.PictureBox();
            this.lblLicensekeyDescr = new System.Windows.Forms.Label();
            this.lblDbOperations = new System.Windows.Forms.Label();
            this.lblProductStatusDescr = new System.Windows.Forms.Label();
            this.lblDbOperationsDescr = new System.Windows.Forms.Label();
            this.lblComputersLimitDescr = new System.Windows.Forms.Label();
            this.linkEditLicenseKey = new System.Windows.Forms.LinkLabel();
            this.lblProductStatus = new System.Windows.Forms.Label();
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.lblComputersLimit = new System.Windows.Forms.Label();
            this.lblLicenseKey = new System.Windows.Forms.Label();
            this.panelDataNagware = new System.Windows.Forms.Panel();
            this.lnkLabelShowDetailsEval = new System.Windows.Forms.LinkLabel();
            this.pictureBox4 = new System.Windows.Forms.PictureBox();
            this.linkResellerAboutToExpire = new System.Windows.Forms.LinkLabel();
            this.lblNoiseEvents = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.linkResellerExpired = new System.Windows.Forms.LinkLabel();
            this.btnBuyNow = new System.Windows.Forms.Button();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.linkEditLicenseKeyEval = new System.Windows.Forms.LinkLabel();
            this.lblLicenseValue = new System.Windows.Forms.Label();
            this.lblEventsProcValue = new System.Windows.Forms.Label();
            this.lblCriticalSecurityValue = new System.Windows.Forms.Label();
            this.lblComputerScannedValue = new System.Windows.Forms.Label();
            this.lblLicenseTypeValue = new System.Windows.Forms.Label();
            this.lblEvalDaysValue = new System.Windows.Forms.Label();
            this.lblCriticalSecurity = new System.Windows.Forms.Label();
            this.lblEventsProc = new System.Windows.Forms.Label();
            this.lblCompScanned = new System.Windows.Forms.Label();
            this.lblLicense = new System.Windows.Forms.Label();
            this.lblLicenseTyoe = new System.Windows.Forms.Label();
            this.lblEvalDays = new System.Windows.Forms.Label();
            this.rchMessage = new System.Windows.Forms.RichTextBox();
            this.panelDataInvalid = new System.Windows.Forms.Panel();
            this.lnkLabelShowDetailsInvalid = new System.Windows.Forms.LinkLabel();
            this.pictureBox5 = new System.Windows.Forms.PictureBox();
            this.pnlInvalidKey = new System.Windows.Forms.Panel();
            this.label9 = new System.Windows.Forms.Label();
            this.lnkInvalidKey = new System.Windows.Forms.LinkLabel();
            this.label7 = new System.Windows.Forms.Label();
            this.linkEditLicenseKeyInvalid = new System.Windows.Forms.LinkLabel();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.btnBuyNowInvalid = new System.Windows.Forms.Button();
            this.rchMessageInvalid = new System.Windows.Forms.RichTextBox();
            this.lblLicenseKeyInvalidValue = new System.Windows.Forms.Label();
            this.lblLicenseKeyInvalid = new System.Windows.Forms.Label();
            this.lblLicenseTypeInvalidValue = new System.Windows.Forms.Label();
            this.lblLicenseTypeInvalid = new System.Windows.Forms.Label();
            this.lblCopyright = new System.Windows.Forms.Label();
            this.lblProduct = new System.Windows.Forms.Label();
            this.menuLicenseExpired = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.enterLicenseKeyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.visitWwwgficomForMoreInformationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripExtend = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripBuyNow = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripInvalidLicense = new System.Windows.Forms.ToolStripMenuItem();
            this.taskPadHeaderNoLine1 = new CommonUtils.TaskPadHeaderNoLine();
            this.headerPanelBorder = new CommonUtils.Panels.HeaderPanelBorder();
            this.pnlCompList = new System.Windows.Forms.Panel();
            this.lvComputers = new System.Windows.Forms.ListView();
            this.columnHeaderEventSource = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderGroup = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderType = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderOS = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderWinLog = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderW3C = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderSyslog = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderSNMPTraps = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderSql = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderAudit = new System.Windows.Forms.ColumnHeader();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.pnlHeader = new System.Windows.Forms.Panel();
            this.lblStatusNoServ = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.pctBoxAddSources = new System.Windows.Forms.PictureBox();
            this.backgroundWorkerFillComputers = new System.ComponentModel.BackgroundWorker();
            this.pnlLicenseDetails = new System.Windows.Forms.Panel();
            this.borderedPanel.SuspendLayout();
            this.panelValidData.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.panelDataNagware.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.panelDataInvalid.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).BeginInit();
            this.pnlInvalidKey.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.menuLicenseExpired.SuspendLayout();
            this.pnlCompList.SuspendLayout();
            this.pnlHeader.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pctBoxAddSources)).BeginInit();
            this.pnlLicenseDetails.SuspendLayout();
            this.SuspendLayout();
            // 
            // borderedPanel
            // 
            this.borderedPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.borderedPanel.Border = CalvaTro.UI.BorderType.Standard;
            this.borderedPanel.Controls.Add(this.panelValidData);
            this.borderedPanel.Controls.Add(this.panelDataNagware);
            this.borderedPanel.Controls.Add(this.panelDataInvalid);
            this.borderedPanel.Controls.Add(this.lblCopyright);
            this.borderedPanel.Controls.Add(this.lblProduct);
            this.borderedPanel.Location = new System.Drawing.Point(15, 6);
            this.borderedPanel.MinimumSize = new System.Drawing.Size(650, 0);
            this.borderedPanel.Name = "borderedPanel";
            this.borderedPanel.Size = new System.Drawing.Size(669, 360);
            this.borderedPanel.TabIndex = 3;
            // 
            // panelValidData
            // 
            this.panelValidData.Controls.Add(this.lblComputersLimit);
            this.panelValidData.Controls.Add(this.lbHacked);
            this.panelValidData.Controls.Add(this.lnkShowDetails);
            this.panelValidData.Controls.Add(this.pictureBox3);
            this.panelValidData.Controls.Add(this.lblLicensekeyDescr);
            this.panelValidData.Controls.Add(this.lblDbOperations);
            this.panelValidData.Controls.Add(this.lblProductStatusDescr);
            this.panelValidData.Controls.Add(this.lblDbOperationsDescr);
            this.panelValidData.Controls.Add(this.lblComputersLimitDescr);
            this.panelValidData.Controls.Add(this.linkEditLicenseKey);
            this.panelValidData.Controls.Add(this.lblProductStatus);
            this.panelValidData.Controls.Add(this.pictureBox);
            this.panelValidData.Controls.Add(this.lblLicenseKey);
            this.panelValidData.Location = new System.Drawing.Point(20, 59);
            this.panelValidData.Name = "panelValidData";
            this.panelValidData.Size = new System.Drawing.Size(634, 158);
            this.panelValidData.TabIndex = 14;
            // 
            // lbHacked
            // 
            this.lbHacked.AutoSize = true;
            this.lbHacked.ForeColor = System.Drawing.Color.Red;
            this.lbHacked.Location = new System.Drawing.Point(11, 123);
            this.lbHacked.Name = "lbHacked";
            this.lbHacked.Size = new System.Drawing.Size(137, 13);
            this.lbHacked.TabIndex = 26;
            this.lbHacked.Text = "( this key might be hacked )";
            this.lbHacked.Visible = false;
            // 
            // lnkShowDetails
            // 
            this.lnkShowDetails.AutoSize = true;
            this.lnkShowDetails.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;
            this.lnkShowDetails.LinkColor = System.Drawing.Color.RoyalBlue;
            this.lnkShowDetails.Location = new System.Drawing.Point(234, 60);
            this.lnkShowDetails.Name = "lnkShowDetails";
            this.lnkShowDetails.Size = new System.Drawing.Size(67, 13);
            this.lnkShowDetails.TabIndex = 14;
            this.lnkShowDetails.TabStop = true;
            this.lnkShowDetails.Text = "Show details";
            this.lnkShowDetails.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkShowDetails_LinkClicked);
            // 
            // pictureBox3
            // 
            this.pictureBox3.Image = global::General.Properties.Resources.source;
            this.pictureBox3.Location = new System.Drawing.Point(214, 58);
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.Size = new System.Drawing.Size(17, 17);
            this.pictureBox3.TabIndex = 13;
            this.pictureBox3.TabStop = false;
            // 
            // lblLicensekeyDescr
            // 
            this.lblLicensekeyDescr.AutoSize = true;
            this.lblLicensekeyDescr.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblLicensekeyDescr.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblLicensekeyDescr.Location = new System.Drawing.Point(7, 102);
            this.lblLicensekeyDescr.Name = "lblLicensekeyDescr";
            this.lblLicensekeyDescr.Size = new System.Drawing.Size(190, 13);
            this.lblLicensekeyDescr.TabIndex = 4;
            this.lblLicensekeyDescr.Text = "License key                                         :";
            // 
            // lblDbOperations
            // 
            this.lblDbOperations.AutoSize = true;
            this.lblDbOperations.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDbOperations.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblDbOperations.Location = new System.Drawing.Point(211, 78);
            this.lblDbOperations.Name = "lblDbOperations";
            this.lblDbOperations.Size = new System.Drawing.Size(46, 13);
            this.lblDbOperations.TabIndex = 12;
            this.lblDbOperations.Text = "licensed";
            // 
            // lblProductStatusDescr
            // 
            this.lblProductStatusDescr.AutoSize = true;
            this.lblProductStatusDescr.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblProductStatusDescr.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblProductStatusDescr.Location = new System.Drawing.Point(7, 19);
            this.lblProductStatusDescr.Name = "lblProductStatusDescr";
            this.lblProductStatusDescr.Size = new System.Drawing.Size(192, 13);
            this.lblProductStatusDescr.TabIndex = 2;
            this.lblProductStatusDescr.Text = "Product status                                      :";
            // 
            // lblDbOperationsDescr
            // 
            this.lblDbOperationsDescr.AutoSize = true;
            this.lblDbOperationsDescr.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDbOperationsDescr.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblDbOperationsDescr.Location = new System.Drawing.Point(7, 80);
            this.lblDbOperationsDescr.Name = "lblDbOperationsDescr";
            this.lblDbOperationsDescr.Size = new System.Drawing.Size(191, 13);
            this.lblDbOperationsDescr.TabIndex = 11;
            this.lblDbOperationsDescr.Text = "Database Operations                           :";
            // 
            // lblComputersLimitDescr
            // 
            this.lblComputersLimitDescr.AutoSize = true;
            this.lblComputersLimitDescr.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblComputersLimitDescr.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblComputersLimitDescr.Location = new System.Drawing.Point(7, 41);
            this.lblComputersLimitDescr.Name = "lblComputersLimitDescr";
            this.lblComputersLimitDescr.Size = new System.Drawing.Size(190, 13);
            this.lblComputersLimitDescr.TabIndex = 3;
            this.lblComputersLimitDescr.Text = "License type                                        :";
            // 
            // linkEditLicenseKey
            // 
            this.linkEditLicenseKey.AutoSize = true;
            this.linkEditLicenseKey.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.linkEditLicenseKey.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.linkEditLicenseKey.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.linkEditLicenseKey.LinkColor = System.Drawing.Color.RoyalBlue;
            this.linkEditLicenseKey.Location = new System.Drawing.Point(232, 123);
            this.linkEditLicenseKey.Name = "linkEditLicenseKey";
            this.linkEditLicenseKey.Size = new System.Drawing.Size(71, 13);
            this.linkEditLicenseKey.TabIndex = 10;
            this.linkEditLicenseKey.TabStop = true;
            this.linkEditLicenseKey.Text = "Update key...";
            this.linkEditLicenseKey.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkEditLicenseKey_LinkClicked);
            // 
            // lblProductStatus
            // 
            this.lblProductStatus.AutoSize = true;
            this.lblProductStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblProductStatus.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblProductStatus.Location = new System.Drawing.Point(211, 19);
            this.lblProductStatus.Name = "lblProductStatus";
            this.lblProductStatus.Size = new System.Drawing.Size(35, 13);
            this.lblProductStatus.TabIndex = 6;
            this.lblProductStatus.Text = "status";
            // 
            // pictureBox
            // 
            this.pictureBox.Image = global::General.Properties.Resources.key16;
            this.pictureBox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.pictureBox.Location = new System.Drawing.Point(213, 122);
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.Size = new System.Drawing.Size(16, 16);
            this.pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox.TabIndex = 9;
            this.pictureBox.TabStop = false;
            // 
            // lblComputersLimit
            // 
            this.lblComputersLimit.AutoSize = true;
            this.lblComputersLimit.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblComputersLimit.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblComputersLimit.Location = new System.Drawing.Point(211, 41);
            this.lblComputersLimit.Name = "lblComputersLimit";
            this.lblComputersLimit.Size = new System.Drawing.Size(56, 13);
            this.lblComputersLimit.TabIndex = 7;
            this.lblComputersLimit.Text = "computers";
            // 
            // lblLicenseKey
            // 
            this.lblLicenseKey.AutoSize = true;
            this.lblLicenseKey.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblLicenseKey.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblLicenseKey.Location = new System.Drawing.Point(211, 102);
            this.lblLicenseKey.Name = "lblLicenseKey";
            this.lblLicenseKey.Size = new System.Drawing.Size(57, 13);
            this.lblLicenseKey.TabIndex = 8;
            this.lblLicenseKey.Text = "licensekey";
            // 
            // panelDataNagware
            // 
            this.panelDataNagware.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelDataNagware.Controls.Add(this.lnkLabelShowDetailsEval);
            this.panelDataNagware.Controls.Add(this.pictureBox4);
            this.panelDataNagware.Controls.Add(this.linkResellerAboutToExpire);
            this.panelDataNagware.Controls.Add(this.lblNoiseEvents);
            this.panelDataNagware.Controls.Add(this.label2);
            this.panelDataNagware.Controls.Add(this.linkResellerExpired);
            this.panelDataNagware.Controls.Add(this.btnBuyNow);
            this.panelDataNagware.Controls.Add(this.pictureBox1);
            this.panelDataNagware.Controls.Add(this.linkEditLicenseKeyEval);
            this.panelDataNagware.Controls.Add(this.lblLicenseValue);
            this.panelDataNagware.Controls.Add(this.lblEventsProcValue);
            this.panelDataNagware.Controls.Add(this.lblCriticalSecurityValue);
            this.panelDataNagware.Controls.Add(this.lblComputerScannedValue);
            this.panelDataNagware.Controls.Add(this.lblLicenseTypeValue);
            this.panelDataNagware.Controls.Add(this.lblEvalDaysValue);
            this.panelDataNagware.Controls.Add(this.lblCriticalSecurity);
            this.panelDataNagware.Controls.Add(this.lblEventsProc);
            this.panelDataNagware.Controls.Add(this.lblCompScanned);
            this.panelDataNagware.Controls.Add(this.lblLicense);
            this.panelDataNagware.Controls.Add(this.lblLicenseTyoe);
            this.panelDataNagware.Controls.Add(this.lblEvalDays);
            this.panelDataNagware.Controls.Add(this.rchMessage);
            this.panelDataNagware.Location = new System.Drawing.Point(20, 59);
            this.panelDataNagware.Name = "panelDataNagware";
            this.panelDataNagware.Size = new System.Drawing.Size(620, 285);
            this.panelDataNagware.TabIndex = 13;
            // 
            // lnkLabelShowDetailsEval
            // 
            this.lnkLabelShowDetailsEval.AutoSize = true;
            this.lnkLabelShowDetailsEval.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;
            this.lnkLabelShowDetailsEval.LinkColor = System.Drawing.Color.RoyalBlue;
            this.lnkLabelShowDetailsEval.Location = new System.Drawing.Point(235, 50);
            this.lnkLabelShowDetailsEval.Name = "lnkLabelShowDetailsEval";
            this.lnkLabelShowDetailsEval.Size = new System.Drawing.Size(67, 13);
            this.lnkLabelShowDetailsEval.TabIndex = 24;
            this.lnkLabelShowDetailsEval.TabStop = true;
            this.lnkLabelShowDetailsEval.Text = "Show details";
            this.lnkLabelShowDetailsEval.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkLabelShowDetailsEval_LinkClicked);
            // 
            // pictureBox4
            // 
            this.pictureBox4.Image = global::General.Properties.Resources.source;
            this.pictureBox4.Location = new System.Drawing.Point(214, 48);
            this.pictureBox4.Name = "pictureBox4";
            this.pictureBox4.Size = new System.Drawing.Size(17, 17);
            this.pictureBox4.TabIndex = 23;
            this.pictureBox4.TabStop = false;
            // 
            // linkResellerAboutToExpire
            // 
            this.linkResellerAboutToExpire.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.linkResellerAboutToExpire.AutoSize = true;
            this.linkResellerAboutToExpire.LinkColor = System.Drawing.Color.RoyalBlue;
            this.linkResellerAboutToExpire.Location = new System.Drawing.Point(235, 202);
            this.linkResellerAboutToExpire.Name = "linkResellerAboutToExpire";
            this.linkResellerAboutToExpire.Size = new System.Drawing.Size(98, 13);
            this.linkResellerAboutToExpire.TabIndex = 19;
            this.linkResellerAboutToExpire.TabStop = true;
            this.linkResellerAboutToExpire.Text = "nearest Contoso reseller";
            this.linkResellerAboutToExpire.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkResellerAboutToExpire_LinkClicked);
            // 
            // lblNoiseEvents
            // 
            this.lblNoiseEvents.AutoSize = true;
            this.lblNoiseEvents.ForeColor = System.Drawing.Color.Red;
            this.lblNoiseEvents.Location = new System.Drawing.Point(210, 153);
            this.lblNoiseEvents.Name = "lblNoiseEvents";
            this.lblNoiseEvents.Size = new System.Drawing.Size(84, 13);
            this.lblNoiseEvents.TabIndex = 22;
            this.lblNoiseEvents.Text = "Getting values...";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 153);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(194, 13);
            this.label2.TabIndex = 21;
            this.label2.Text = "Number of noise events found              :";
            // 
            // linkResellerExpired
            // 
            this.linkResellerExpired.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.linkResellerExpired.AutoSize = true;
            this.linkResellerExpired.LinkColor = System.Drawing.Color.RoyalBlue;
            this.linkResellerExpired.Location = new System.Drawing.Point(211, 202);
            this.linkResellerExpired.Name = "linkResellerExpired";
            this.linkResellerExpired.Size = new System.Drawing.Size(98, 13);
            this.linkResellerExpired.TabIndex = 20;
            this.linkResellerExpired.TabStop = true;
            this.linkResellerExpired.Text = "nearest Contoso reseller";
            this.linkResellerExpired.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkResellerExpired_LinkClicked);
            // 
            // btnBuyNow
            // 
            this.btnBuyNow.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnBuyNow.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnBuyNow.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.btnBuyNow.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this.btnBuyNow.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnBuyNow.ForeColor = System.Drawing.Color.White;
            this.btnBuyNow.Image = global::General.Properties.Resources.buynow;
            this.btnBuyNow.Location = new System.Drawing.Point(482, 247);
            this.btnBuyNow.Name = "btnBuyNow";
            this.btnBuyNow.Size = new System.Drawing.Size(139, 32);
            this.btnBuyNow.TabIndex = 18;
            this.btnBuyNow.UseVisualStyleBackColor = true;
            this.btnBuyNow.Click += new System.EventHandler(this.btnBuyNow_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::General.Properties.Resources.key16;
            this.pictureBox1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.pictureBox1.Location = new System.Drawing.Point(214, 92);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(16, 16);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox1.TabIndex = 16;
            this.pictureBox1.TabStop = false;
            // 
            // linkEditLicenseKeyEval
            // 
            this.linkEditLicenseKeyEval.AutoSize = true;
            this.linkEditLicenseKeyEval.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.linkEditLicenseKeyEval.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.linkEditLicenseKeyEval.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.linkEditLicenseKeyEval.LinkColor = System.Drawing.Color.RoyalBlue;
            this.linkEditLicenseKeyEval.Location = new System.Drawing.Point(231, 94);
            this.linkEditLicenseKeyEval.Name = "linkEditLicenseKeyEval";
            this.linkEditLicenseKeyEval.Size = new System.Drawing.Size(71, 13);
            this.linkEditLicenseKeyEval.TabIndex = 15;
            this.linkEditLicenseKeyEval.TabStop = true;
            this.linkEditLicenseKeyEval.Text = "Update key...";
            this.linkEditLicenseKeyEval.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkEditLicenseKeyEval_LinkClicked);
            // 
            // lblLicenseValue
            // 
            this.lblLicenseValue.AutoSize = true;
            this.lblLicenseValue.ForeColor = System.Drawing.Color.Red;
            this.lblLicenseValue.Location = new System.Drawing.Point(210, 73);
            this.lblLicenseValue.Name = "lblLicenseValue";
            this.lblLicenseValue.Size = new System.Drawing.Size(0, 13);
            this.lblLicenseValue.TabIndex = 13;
            // 
            // lblEventsProcValue
            // 
            this.lblEventsProcValue.AutoSize = true;
            this.lblEventsProcValue.ForeColor = System.Drawing.Color.Red;
            this.lblEventsProcValue.Location = new System.Drawing.Point(210, 134);
            this.lblEventsProcValue.Name = "lblEventsProcValue";
            this.lblEventsProcValue.Size = new System.Drawing.Size(84, 13);
            this.lblEventsProcValue.TabIndex = 12;
            this.lblEventsProcValue.Text = "Getting values...";
            // 
            // lblCriticalSecurityValue
            // 
            this.lblCriticalSecurityValue.AutoSize = true;
            this.lblCriticalSecurityValue.ForeColor = System.Drawing.Color.Red;
            this.lblCriticalSecurityValue.Location = new System.Drawing.Point(210, 173);
            this.lblCriticalSecurityValue.Name = "lblCriticalSecurityValue";
            this.lblCriticalSecurityValue.Size = new System.Drawing.Size(84, 13);
            this.lblCriticalSecurityValue.TabIndex = 11;
            this.lblCriticalSecurityValue.Text = "Getting values...";
            // 
            // lblComputerScannedValue
            // 
            this.lblComputerScannedValue.AutoSize = true;
            this.lblComputerScannedValue.ForeColor = System.Drawing.Color.Red;
            this.lblComputerScannedValue.Location = new System.Drawing.Point(210, 116);
            this.lblComputerScannedValue.Name = "lblComputerScannedValue";
            this.lblComputerScannedValue.Size = new System.Drawing.Size(84, 13);
            this.lblComputerScannedValue.TabIndex = 10;
            this.lblComputerScannedValue.Text = "Getting values...";
            // 
            // lblLicenseTypeValue
            // 
            this.lblLicenseTypeValue.AutoSize = true;
            this.lblLicenseTypeValue.ForeColor = System.Drawing.Color.Red;
            this.lblLicenseTypeValue.Location = new System.Drawing.Point(210, 28);
            this.lblLicenseTypeValue.Name = "lblLicenseTypeValue";
            this.lblLicenseTypeValue.Size = new System.Drawing.Size(84, 13);
            this.lblLicenseTypeValue.TabIndex = 9;
            this.lblLicenseTypeValue.Text = "Getting values...";
            // 
            // lblEvalDaysValue
            // 
            this.lblEvalDaysValue.AutoSize = true;
            this.lblEvalDaysValue.ForeColor = System.Drawing.Color.Red;
            this.lblEvalDaysValue.Location = new System.Drawing.Point(210, 10);
            this.lblEvalDaysValue.Name = "lblEvalDaysValue";
            this.lblEvalDaysValue.Size = new System.Drawing.Size(84, 13);
            this.lblEvalDaysValue.TabIndex = 8;
            this.lblEvalDaysValue.Text = "Getting values...";
            // 
            // lblCriticalSecurity
            // 
            this.lblCriticalSecurity.AutoSize = true;
            this.lblCriticalSecurity.Location = new System.Drawing.Point(6, 173);
            this.lblCriticalSecurity.Name = "lblCriticalSecurity";
            this.lblCriticalSecurity.Size = new System.Drawing.Size(193, 13);
            this.lblCriticalSecurity.TabIndex = 6;
            this.lblCriticalSecurity.Text = "Number of critical events found            :";
            // 
            // lblEventsProc
            // 
            this.lblEventsProc.AutoSize = true;
            this.lblEventsProc.Location = new System.Drawing.Point(6, 134);
            this.lblEventsProc.Name = "lblEventsProc";
            this.lblEventsProc.Size = new System.Drawing.Size(194, 13);
            this.lblEventsProc.TabIndex = 5;
            this.lblEventsProc.Text = "Number of events processed                :";
            // 
            // lblCompScanned
            // 
            this.lblCompScanned.AutoSize = true;
            this.lblCompScanned.Location = new System.Drawing.Point(6, 116);
            this.lblCompScanned.Name = "lblCompScanned";
            this.lblCompScanned.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblCompScanned.Size = new System.Drawing.Size(194, 13);
            this.lblCompScanned.TabIndex = 4;
            this.lblCompScanned.Text = "Event sources scanned to date            :";
            // 
            // lblLicense
            // 
            this.lblLicense.AutoSize = true;
            this.lblLicense.Location = new System.Drawing.Point(6, 73);
            this.lblLicense.Name = "lblLicense";
            this.lblLicense.Size = new System.Drawing.Size(193, 13);
            this.lblLicense.TabIndex = 2;
            this.lblLicense.Text = "License key                                          :";
            // 
            // lblLicenseTyoe
            // 
            this.lblLicenseTyoe.AutoSize = true;
            this.lblLicenseTyoe.Location = new System.Drawing.Point(6, 28);
            this.lblLicenseTyoe.Name = "lblLicenseTyoe";
            this.lblLicenseTyoe.Size = new System.Drawing.Size(193, 13);
            this.lblLicenseTyoe.TabIndex = 1;
            this.lblLicenseTyoe.Text = "License type                                         :";
            // 
            // lblEvalDays
            // 
            this.lblEvalDays.AutoSize = true;
            this.lblEvalDays.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblEvalDays.Location = new System.Drawing.Point(6, 10);
            this.lblEvalDays.Name = "lblEvalDays";
            this.lblEvalDays.Size = new System.Drawing.Size(193, 13);
            this.lblEvalDays.TabIndex = 0;
            this.lblEvalDays.Text = "Evaluation days remaining                    :";
            // 
            // rchMessage
            // 
            this.rchMessage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.rchMessage.BackColor = System.Drawing.Color.White;
            this.rchMessage.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.rchMessage.Cursor = System.Windows.Forms.Cursors.Default;
            this.rchMessage.Location = new System.Drawing.Point(9, 202);
            this.rchMessage.Name = "rchMessage";
            this.rchMessage.ReadOnly = true;
            this.rchMessage.Size = new System.Drawing.Size(589, 45);
            this.rchMessage.TabIndex = 7;
            this.rchMessage.Text = "This evaluation version expires shortly. Click \"Buy now!\" to acquire unlimited ev" +
                "ent log monitoring and management services.";
            this.rchMessage.MouseDown += new System.Windows.Forms.MouseEventHandler(this.rchMessage_MouseDown);
            this.rchMessage.MouseMove += new System.Windows.Forms.MouseEventHandler(this.rchMessage_MouseMove);
            // 
            // panelDataInvalid
            // 
            this.panelDataInvalid.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelDataInvalid.Controls.Add(this.lnkLabelShowDetailsInvalid);
            this.panelDataInvalid.Controls.Add(this.pictureBox5);
            this.panelDataInvalid.Controls.Add(this.pnlInvalidKey);
            this.panelDataInvalid.Controls.Add(this.linkEditLicenseKeyInvalid);
            this.panelDataInvalid.Controls.Add(this.pictureBox2);
            this.panelDataInvalid.Controls.Add(this.btnBuyNowInvalid);
            this.panelDataInvalid.Controls.Add(this.rchMessageInvalid);
            this.panelDataInvalid.Controls.Add(this.lblLicenseKeyInvalidValue);
            this.panelDataInvalid.Controls.Add(this.lblLicenseKeyInvalid);
            this.panelDataInvalid.Controls.Add(this.lblLicenseTypeInvalidValue);
            this.panelDataInvalid.Controls.Add(this.lblLicenseTypeInvalid);
            this.panelDataInvalid.Location = new System.Drawing.Point(19, 67);
            this.panelDataInvalid.Name = "panelDataInvalid";
            this.panelDataInvalid.Size = new System.Drawing.Size(621, 232);
            this.panelDataInvalid.TabIndex = 15;
            // 
            // lnkLabelShowDetailsInvalid
            // 
            this.lnkLabelShowDetailsInvalid.AutoSize = true;
            this.lnkLabelShowDetailsInvalid.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;
            this.lnkLabelShowDetailsInvalid.LinkColor = System.Drawing.Color.RoyalBlue;
            this.lnkLabelShowDetailsInvalid.Location = new System.Drawing.Point(235, 29);
            this.lnkLabelShowDetailsInvalid.Name = "lnkLabelShowDetailsInvalid";
            this.lnkLabelShowDetailsInvalid.Size = new System.Drawing.Size(67, 13);
            this.lnkLabelShowDetailsInvalid.TabIndex = 26;
            this.lnkLabelShowDetailsInvalid.TabStop = true;
            this.lnkLabelShowDetailsInvalid.Text = "Show details";
            this.lnkLabelShowDetailsInvalid.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkLabelShowDetailsInvalid_LinkClicked);
            // 
            // pictureBox5
            // 
            this.pictureBox5.Image = global::General.Properties.Resources.source;
            this.pictureBox5.Location = new System.Drawing.Point(215, 28);
            this.pictureBox5.Name = "pictureBox5";
            this.pictureBox5.Size = new System.Drawing.Size(17, 17);
            this.pictureBox5.TabIndex = 25;
            this.pictureBox5.TabStop = false;
            // 
            // pnlInvalidKey
            // 
            this.pnlInvalidKey.Controls.Add(this.label9);
            this.pnlInvalidKey.Controls.Add(this.lnkInvalidKey);
            this.pnlInvalidKey.Controls.Add(this.label7);
            this.pnlInvalidKey.Location = new System.Drawing.Point(314, 3);
            this.pnlInvalidKey.Name = "pnlInvalidKey";
            this.pnlInvalidKey.Size = new System.Drawing.Size(197, 20);
            this.pnlInvalidKey.TabIndex = 24;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.ForeColor = System.Drawing.Color.Black;
            this.label9.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label9.Location = new System.Drawing.Point(162, 6);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(10, 13);
            this.label9.TabIndex = 2;
            this.label9.Text = ")";
            // 
            // lnkInvalidKey
            // 
            this.lnkInvalidKey.AutoSize = true;
            this.lnkInvalidKey.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lnkInvalidKey.LinkColor = System.Drawing.Color.RoyalBlue;
            this.lnkInvalidKey.Location = new System.Drawing.Point(105, 5);
            this.lnkInvalidKey.Name = "lnkInvalidKey";
            this.lnkInvalidKey.Size = new System.Drawing.Size(62, 13);
            this.lnkInvalidKey.TabIndex = 1;
            this.lnkInvalidKey.TabStop = true;
            this.lnkInvalidKey.Text = "click here...";
            this.lnkInvalidKey.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkInvalidKey_LinkClicked);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.ForeColor = System.Drawing.Color.Black;
            this.label7.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label7.Location = new System.Drawing.Point(-1, 6);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(108, 13);
            this.label7.TabIndex = 0;
            this.label7.Text = "( For more information";
            // 
            // linkEditLicenseKeyInvalid
            // 
            this.linkEditLicenseKeyInvalid.AutoSize = true;
            this.linkEditLicenseKeyInvalid.Font = new System.Drawing.Font("Verdana", 8.25F);
            this.linkEditLicenseKeyInvalid.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.linkEditLicenseKeyInvalid.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.linkEditLicenseKeyInvalid.LinkColor = System.Drawing.Color.RoyalBlue;
            this.linkEditLicenseKeyInvalid.Location = new System.Drawing.Point(231, 76);
            this.linkEditLicenseKeyInvalid.Name = "linkEditLicenseKeyInvalid";
            this.linkEditLicenseKeyInvalid.Size = new System.Drawing.Size(84, 13);
            this.linkEditLicenseKeyInvalid.TabIndex = 21;
            this.linkEditLicenseKeyInvalid.TabStop = true;
            this.linkEditLicenseKeyInvalid.Text = "Update key...";
            this.linkEditLicenseKeyInvalid.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkEditLicenseKeyInvalid_LinkClicked);
            // 
            // pictureBox2
            // 
            this.pictureBox2.Image = global::General.Properties.Resources.key16;
            this.pictureBox2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.pictureBox2.Location = new System.Drawing.Point(212, 75);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(16, 16);
            this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox2.TabIndex = 20;
            this.pictureBox2.TabStop = false;
            // 
            // btnBuyNowInvalid
            // 
            this.btnBuyNowInvalid.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnBuyNowInvalid.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnBuyNowInvalid.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.btnBuyNowInvalid.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this.btnBuyNowInvalid.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnBuyNowInvalid.ForeColor = System.Drawing.Color.White;
            this.btnBuyNowInvalid.Image = global::General.Properties.Resources.buynow;
            this.btnBuyNowInvalid.Location = new System.Drawing.Point(487, 186);
            this.btnBuyNowInvalid.Name = "btnBuyNowInvalid";
            this.btnBuyNowInvalid.Size = new System.Drawing.Size(129, 32);
            this.btnBuyNowInvalid.TabIndex = 19;
            this.btnBuyNowInvalid.UseVisualStyleBackColor = true;
            // 
            // rchMessageInvalid
            // 
            this.rchMessageInvalid.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.rchMessageInvalid.BackColor = System.Drawing.Color.White;
            this.rchMessageInvalid.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.rchMessageInvalid.Location = new System.Drawing.Point(6, 114);
            this.rchMessageInvalid.Name = "rchMessageInvalid";
            this.rchMessageInvalid.Size = new System.Drawing.Size(603, 64);
            this.rchMessageInvalid.TabIndex = 8;
            this.rchMessageInvalid.Text = "This  feature-limited evaluation version will expire shortly. Click \"Buy now!\" to" +
                " acquire unlimited event monitoring, management and achiving.";
            this.rchMessageInvalid.MouseDown += new System.Windows.Forms.MouseEventHandler(this.rchMessageInvalid_MouseDown);
            this.rchMessageInvalid.MouseMove += new System.Windows.Forms.MouseEventHandler(this.rchMessageInvalid_MouseMove);
            // 
            // lblLicenseKeyInvalidValue
            // 
            this.lblLicenseKeyInvalidValue.AutoSize = true;
            this.lblLicenseKeyInvalidValue.ForeColor = System.Drawing.Color.Red;
            this.lblLicenseKeyInvalidValue.Location = new System.Drawing.Point(211, 53);
            this.lblLicenseKeyInvalidValue.Name = "lblLicenseKeyInvalidValue";
            this.lblLicenseKeyInvalidValue.Size = new System.Drawing.Size(35, 13);
            this.lblLicenseKeyInvalidValue.TabIndex = 3;
            this.lblLicenseKeyInvalidValue.Text = "label1";
            // 
            // lblLicenseKeyInvalid
            // 
            this.lblLicenseKeyInvalid.AutoSize = true;
            this.lblLicenseKeyInvalid.Location = new System.Drawing.Point(7, 52);
            this.lblLicenseKeyInvalid.Name = "lblLicenseKeyInvalid";
            this.lblLicenseKeyInvalid.Size = new System.Drawing.Size(193, 13);
            this.lblLicenseKeyInvalid.TabIndex = 2;
            this.lblLicenseKeyInvalid.Text = "License key                                          :";
            // 
            // lblLicenseTypeInvalidValue
            // 
            this.lblLicenseTypeInvalidValue.AutoSize = true;
            this.lblLicenseTypeInvalidValue.ForeColor = System.Drawing.Color.Red;
            this.lblLicenseTypeInvalidValue.Location = new System.Drawing.Point(211, 9);
            this.lblLicenseTypeInvalidValue.Name = "lblLicenseTypeInvalidValue";
            this.lblLicenseTypeInvalidValue.Size = new System.Drawing.Size(35, 13);
            this.lblLicenseTypeInvalidValue.TabIndex = 1;
            this.lblLicenseTypeInvalidValue.Text = "label1";
            // 
            // lblLicenseTypeInvalid
            // 
            this.lblLicenseTypeInvalid.AutoSize = true;
            this.lblLicenseTypeInvalid.Location = new System.Drawing.Point(7, 9);
            this.lblLicenseTypeInvalid.Name = "lblLicenseTypeInvalid";
            this.lblLicenseTypeInvalid.Size = new System.Drawing.Size(193, 13);
            this.lblLicenseTypeInvalid.TabIndex = 0;
            this.lblLicenseTypeInvalid.Text = "License type                                         :";
            // 
            // lblCopyright
            // 
            this.lblCopyright.AutoSize = true;
            this.lblCopyright.Font = new System.Drawing.Font("Verdana", 8.25F);
            this.lblCopyright.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblCopyright.Location = new System.Drawing.Point(26, 35);
            this.lblCopyright.Name = "lblCopyright";
            this.lblCopyright.Size = new System.Drawing.Size(247, 13);
            this.lblCopyright.TabIndex = 1;
            this.lblCopyright.Text = "Copyright © 2006-2007 Contoso Corporation";
            // 
            // lblProduct
            // 
            this.lblProduct.AutoSize = true;
            this.lblProduct.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold);
            this.lblProduct.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblProduct.Location = new System.Drawing.Point(25, 13);
            this.lblProduct.Name = "lblProduct";
            this.lblProduct.Size = new System.Drawing.Size(162, 13);
            this.lblProduct.TabIndex = 0;
            this.lblProduct.Text = " Contoso EventsManager 7.0";
            // 
            // menuLicenseExpired
            // 
            this.menuLicenseExpired.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.enterLicenseKeyToolStripMenuItem,
            this.toolStripMenuItem2,
            this.visitWwwgficomForMoreInformationToolStripMenuItem,
            this.toolStripExtend,
            this.toolStripBuyNow,
            this.toolStripInvalidLicense});
            this.menuLicenseExpired.Name = "menuLicenseExpired";
            this.menuLicenseExpired.Size = new System.Drawing.Size(251, 120);
            // 
            // enterLicenseKeyToolStripMenuItem
            // 
            this.enterLicenseKeyToolStripMenuItem.Name = "enterLicenseKeyToolStripMenuItem";
            this.enterLicenseKeyToolStripMenuItem.Size = new System.Drawing.Size(250, 22);
            this.enterLicenseKeyToolStripMenuItem.Text = "&Enter license key...";
            this.enterLicenseKeyToolStripMenuItem.Click += new System.EventHandler(this.enterLicenseKeyToolStripMenuItem_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(247, 6);
            // 
            // visitWwwgficomForMoreInformationToolStripMenuItem
            // 
            this.visitWwwgficomForMoreInformationToolStripMenuItem.Name = "visitWwwgficomForMoreInformationToolStripMenuItem";
            this.visitWwwgficomForMoreInformationToolStripMenuItem.Size = new System.Drawing.Size(250, 22);
            this.visitWwwgficomForMoreInformationToolStripMenuItem.Text = "&Find nearest Contoso Reseller…";
            this.visitWwwgficomForMoreInformationToolStripMenuItem.Visible = false;
            this.visitWwwgficomForMoreInformationToolStripMenuItem.Click += new System.EventHandler(this.visitWwwgficomForMoreInformationToolStripMenuItem_Click);
            // 
            // toolStripExtend
            // 
            this.toolStripExtend.Name = "toolStripExtend";
            this.toolStripExtend.Size = new System.Drawing.Size(250, 22);
            this.toolStripExtend.Text = "&Extend Evaluation...";
            this.toolStripExtend.Visible = false;
            this.toolStripExtend.Click += new System.EventHandler(this.toolStripExtend_Click);
            // 
            // toolStripBuyNow
            // 
            this.toolStripBuyNow.Name = "toolStripBuyNow";
            this.toolStripBuyNow.Size = new System.Drawing.Size(250, 22);
            this.toolStripBuyNow.Text = "&Buy Now...";
            this.toolStripBuyNow.Click += new System.EventHandler(this.toolStripBuyNow_Click);
            // 
            // toolStripInvalidLicense
            // 
            this.toolStripInvalidLicense.Name = "toolStripInvalidLicense";
            this.toolStripInvalidLicense.Size = new System.Drawing.Size(250, 22);
            this.toolStripInvalidLicense.Text = "Click here for more &information...";
            this.toolStripInvalidLicense.Visible = false;
            this.toolStripInvalidLicense.Click += new System.EventHandler(this.toolStripInvalidLicense_Click);
            // 
            // taskPadHeaderNoLine1
            // 
            this.taskPadHeaderNoLine1.BackColor = System.Drawing.Color.White;
            this.taskPadHeaderNoLine1.Dock = System.Windows.Forms.DockStyle.Top;
            this.taskPadHeaderNoLine1.Location = new System.Drawing.Point(0, 28);
            this.taskPadHeaderNoLine1.Name = "taskPadHeaderNoLine1";
            this.taskPadHeaderNoLine1.Size = new System.Drawing.Size(707, 44);
            this.taskPadHeaderNoLine1.TabIndex = 4;
            this.taskPadHeaderNoLine1.TabStop = false;
            this.taskPadHeaderNoLine1.Title = "Licensing";
            // 
            // headerPanelBorder
            // 
            this.headerPanelBorder.BackColor = System.Drawing.Color.White;
            this.headerPanelBorder.Dock = System.Windows.Forms.DockStyle.Top;
            this.headerPanelBorder.Location = new System.Drawing.Point(0, 0);
            this.headerPanelBorder.Name = "headerPanelBorder";
            this.headerPanelBorder.Size = new System.Drawing.Size(707, 28);
            this.headerPanelBorder.TabIndex = 5;
            this.headerPanelBorder.ShowQLConsoleClick += new System.EventHandler(this.headerPanelBorder_ShowQLConsoleClick);
            this.headerPanelBorder.ShowHelpClick += new System.EventHandler(this.headerPanelBorder_ShowHelpClick);
            // 
            // pnlCompList
            // 
            this.pnlCompList.Controls.Add(this.lvComputers);
            this.pnlCompList.Controls.Add(this.pnlHeader);
            this.pnlCompList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlCompList.Location = new System.Drawing.Point(0, 441);
            this.pnlCompList.Margin = new System.Windows.Forms.Padding(3, 3, 3, 10);
            this.pnlCompList.Name = "pnlCompList";
            this.pnlCompList.Padding = new System.Windows.Forms.Padding(3);
            this.pnlCompList.Size = new System.Drawing.Size(707, 287);
            this.pnlCompList.TabIndex = 6;
            this.pnlCompList.Visible = false;
            // 
            // lvComputers
            // 
            this.lvComputers.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lvComputers.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lvComputers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderEventSource,
            this.columnHeaderGroup,
            this.columnHeaderType,
            this.columnHeaderOS,
            this.columnHeaderWinLog,
            this.columnHeaderW3C,
            this.columnHeaderSyslog,
            this.columnHeaderSNMPTraps,
            this.columnHeaderSql,
            this.columnHeaderAudit});
            this.lvComputers.FullRowSelect = true;
            this.lvComputers.Location = new System.Drawing.Point(15, 45);
            this.lvComputers.Margin = new System.Windows.Forms.Padding(3, 10, 3, 10);
            this.lvComputers.MultiSelect = false;
            this.lvComputers.Name = "lvComputers";
            this.lvComputers.Size = new System.Drawing.Size(669, 236);
            this.lvComputers.SmallImageList = this.imageList;
            this.lvComputers.TabIndex = 2;
            this.lvComputers.UseCompatibleStateImageBehavior = false;
            this.lvComputers.View = System.Windows.Forms.View.Details;
            this.lvComputers.VirtualMode = true;
            this.lvComputers.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lvComputers_ColumnClick);
            this.lvComputers.RetrieveVirtualItem += new System.Windows.Forms.RetrieveVirtualItemEventHandler(this.lvComputers_RetrieveVirtualItem);
            // 
            // columnHeaderEventSource
            // 
            this.columnHeaderEventSource.Text = "Event Source";
            this.columnHeaderEventSource.Width = 120;
            // 
            // columnHeaderGroup
            // 
            this.columnHeaderGroup.Text = "Group";
            this.columnHeaderGroup.Width = 120;
            // 
            // columnHeaderType
            // 
            this.columnHeaderType.Text = "Licensing status";
            this.columnHeaderType.Width = 90;
            // 
            // columnHeaderOS
            // 
            this.columnHeaderOS.Text = "OS Type";
            // 
            // columnHeaderWinLog
            // 
            this.columnHeaderWinLog.Text = "Windows Event Logs";
            this.columnHeaderWinLog.Width = 100;
            // 
            // columnHeaderW3C
            // 
            this.columnHeaderW3C.Text = "Text Logs";
            this.columnHeaderW3C.Width = 100;
            // 
            // columnHeaderSyslog
            // 
            this.columnHeaderSyslog.Text = "Syslog";
            this.columnHeaderSyslog.Width = 100;
            // 
            // columnHeaderSNMPTraps
            // 
            this.columnHeaderSNMPTraps.Text = "SNMP Traps";
            this.columnHeaderSNMPTraps.Width = 100;
            // 
            // columnHeaderSql
            // 
            this.columnHeaderSql.Text = "Sql Server Audit/Oracle Audit";
            this.columnHeaderSql.Width = 140;
            // 
            // columnHeaderAudit
            // 
            this.columnHeaderAudit.Text = "Audit";
            this.columnHeaderAudit.Width = 120;
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "");
            this.imageList.Images.SetKeyName(1, "");
            this.imageList.Images.SetKeyName(2, "Computer16.ico");
            this.imageList.Images.SetKeyName(3, "db16.ico");
            this.imageList.Images.SetKeyName(4, "server16.ico");
            this.imageList.Images.SetKeyName(5, "serverDisable16.ico");
            this.imageList.Images.SetKeyName(6, "oracle32.png");
            // 
            // pnlHeader
            // 
            this.pnlHeader.Controls.Add(this.lblStatusNoServ);
            this.pnlHeader.Controls.Add(this.label1);
            this.pnlHeader.Controls.Add(this.pctBoxAddSources);
            this.pnlHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlHeader.Location = new System.Drawing.Point(3, 3);
            this.pnlHeader.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
            this.pnlHeader.Name = "pnlHeader";
            this.pnlHeader.Size = new System.Drawing.Size(701, 37);
            this.pnlHeader.TabIndex = 3;
            // 
            // lblStatusNoServ
            // 
            this.lblStatusNoServ.AutoSize = true;
            this.lblStatusNoServ.Location = new System.Drawing.Point(43, 19);
            this.lblStatusNoServ.Name = "lblStatusNoServ";
            this.lblStatusNoServ.Size = new System.Drawing.Size(154, 13);
            this.lblStatusNoServ.TabIndex = 11;
            this.lblStatusNoServ.Text = "23 servers and 15 workstations";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(43, 4);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(108, 13);
            this.label1.TabIndex = 10;
            this.label1.Text = "Event sources list";
            // 
            // pctBoxAddSources
            // 
            this.pctBoxAddSources.Image = ((System.Drawing.Image)(resources.GetObject("pctBoxAddSources.Image")));
            this.pctBoxAddSources.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.pctBoxAddSources.Location = new System.Drawing.Point(12, 3);
            this.pctBoxAddSources.Name = "pctBoxAddSources";
            this.pctBoxAddSources.Size = new System.Drawing.Size(28, 29);
            this.pctBoxAddSources.TabIndex = 9;
            this.pctBoxAddSources.TabStop = false;
            // 
            // backgroundWorkerFillComputers
            // 
            this.backgroundWorkerFillComputers.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerFillComputers_DoWork);
            this.backgroundWorkerFillComputers.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerFillComputers_RunWorkerCompleted);
            // 
            // pnlLicenseDetails
            // 
            this.pnlLicenseDetails.Controls.Add(this.borderedPanel);
            this.pnlLicenseDetails.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlLicenseDetails.Location = new System.Drawing.Point(0, 72);
            this.pnlLicenseDetails.Name = "pnlLicenseDetails";
            this.pnlLicenseDetails.Size = new System.Drawing.Size(707, 369);
            this.pnlLicenseDetails.TabIndex = 7;
            // 
            // LicensingPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.pnlCompList);
            this.Controls.Add(this.pnlLicenseDetails);
            this.Controls.Add(this.taskPadHeaderNoLine1);
            this.Controls.Add(this.headerPanelBorder);
            this.Margin = new System.Windows.Forms.Padding(10, 3, 3, 3);
            this.Name = "LicensingPage";
            this.Size = new System.Drawing.Size(707, 728);
            this.Load += new System.EventHandler(this.LicensingPage_Load);
            this.Leave += new System.EventHandler(this.LicensingPage_Leave);
            this.borderedPanel.ResumeLayout(false);
            this.borderedPanel.PerformLayout();
            this.panelValidData.ResumeLayout(false);
            this.panelValidData.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.panelDataNagware.ResumeLayout(false);
            this.panelDataNagware.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.panelDataInvalid.ResumeLayout(false);
            this.panelDataInvalid.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).EndInit();
            this.pnlInvalidKey.ResumeLayout(false);
            this.pnlInvalidKey.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.menuLicenseExpired.ResumeLayout(false);
            this.pnlCompList.ResumeLayout(false);
            this.pnlHeader.ResumeLayout(false);
            this.pnlHeader.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pctBoxAddSources)).EndInit();
            this.pnlLicenseDetails.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private CalvaTro.UI.BorderedPanel borderedPanel;
        private System.Windows.Forms.LinkLabel linkEditLicenseKey;
        private System.Windows.Forms.PictureBox pictureBox;
        private System.Windows.Forms.Label lblLicenseKey;
        private System.Windows.Forms.Label lblComputersLimit;
        private System.Windows.Forms.Label lblProductStatus;
        private System.Windows.Forms.Label lblLicensekeyDescr;
        private System.Windows.Forms.Label lblComputersLimitDescr;
        private System.Windows.Forms.Label lblProductStatusDescr;
        private System.Windows.Forms.Label lblCopyright;
        private System.Windows.Forms.Label lblProduct;
        private System.Windows.Forms.Label lblDbOperations;
        private System.Windows.Forms.Label lblDbOperationsDescr;
        private System.Windows.Forms.ContextMenuStrip menuLicenseExpired;
        private System.Windows.Forms.ToolStripMenuItem enterLicenseKeyToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem visitWwwgficomForMoreInformationToolStripMenuItem;
        private System.Windows.Forms.Panel panelDataNagware;
        private System.Windows.Forms.Label lblEvalDays;
        private System.Windows.Forms.Label lblLicense;
        private System.Windows.Forms.Label lblLicenseTyoe;
        private System.Windows.Forms.Label lblCriticalSecurity;
        private System.Windows.Forms.Label lblEventsProc;
        private System.Windows.Forms.Label lblCompScanned;
        private System.Windows.Forms.RichTextBox rchMessage;
        private System.Windows.Forms.Label lblLicenseTypeValue;
        private System.Windows.Forms.Label lblEvalDaysValue;
        private System.Windows.Forms.Label lblLicenseValue;
        private System.Windows.Forms.Label lblEventsProcValue;
        private System.Windows.Forms.Label lblCriticalSecurityValue;
        private System.Windows.Forms.Label lblComputerScannedValue;
        private System.Windows.Forms.LinkLabel linkEditLicenseKeyEval;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Button btnBuyNow;
        private System.Windows.Forms.ToolStripMenuItem toolStripExtend;
        private System.Windows.Forms.ToolStripMenuItem toolStripBuyNow;
        private System.Windows.Forms.Panel panelValidData;
        private System.Windows.Forms.Panel panelDataInvalid;
        private System.Windows.Forms.Label lblLicenseKeyInvalid;
        private System.Windows.Forms.Label lblLicenseTypeInvalidValue;
        private System.Windows.Forms.Label lblLicenseTypeInvalid;
        private System.Windows.Forms.Label lblLicenseKeyInvalidValue;
        private System.Windows.Forms.Button btnBuyNowInvalid;
        private System.Windows.Forms.RichTextBox rchMessageInvalid;
        private System.Windows.Forms.LinkLabel linkEditLicenseKeyInvalid;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.LinkLabel linkResellerAboutToExpire;
        private System.Windows.Forms.LinkLabel linkResellerExpired;
        private System.Windows.Forms.Label lblNoiseEvents;
        private System.Windows.Forms.Label label2;
        private CommonUtils.TaskPadHeaderNoLine taskPadHeaderNoLine1;
        private CommonUtils.Panels.HeaderPanelBorder headerPanelBorder;
        private System.Windows.Forms.ToolStripMenuItem toolStripInvalidLicense;
        private System.Windows.Forms.Panel pnlInvalidKey;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.LinkLabel lnkInvalidKey;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Panel pnlCompList;
        private System.Windows.Forms.ListView lvComputers;
        private System.Windows.Forms.ColumnHeader columnHeaderType;
        private System.Windows.Forms.ColumnHeader columnHeaderEventSource;
        private System.Windows.Forms.ColumnHeader columnHeaderWinLog;
        private System.Windows.Forms.ColumnHeader columnHeaderW3C;
        private System.Windows.Forms.ColumnHeader columnHeaderSyslog;
        private System.Windows.Forms.ColumnHeader columnHeaderSNMPTraps;
        private System.Windows.Forms.ColumnHeader columnHeaderSql;
        private System.Windows.Forms.Panel pnlHeader;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.PictureBox pctBoxAddSources;
        private System.Windows.Forms.PictureBox pictureBox3;
        private System.Windows.Forms.LinkLabel lnkShowDetails;
        private System.ComponentModel.BackgroundWorker backgroundWorkerFillComputers;
        private System.Windows.Forms.LinkLabel lnkLabelShowDetailsEval;
        private System.Windows.Forms.PictureBox pictureBox4;
        private System.Windows.Forms.Panel pnlLicenseDetails;
        private System.Windows.Forms.LinkLabel lnkLabelShowDetailsInvalid;
        private System.Windows.Forms.PictureBox pictureBox5;
        private System.Windows.Forms.Label lblStatusNoServ;
        private System.Windows.Forms.ColumnHeader columnHeaderGroup;
        private System.Windows.Forms.ColumnHeader columnHeaderOS;
        private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.ColumnHeader columnHeaderAudit;
        private System.Windows.Forms.Label lbHacked;

    }
}
