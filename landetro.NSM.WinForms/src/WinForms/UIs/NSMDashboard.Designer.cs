namespace landetro.NSM.WinForms.UIs
{
    partial class NSMDashboard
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            PresentationControls.CheckBoxProperties checkBoxProperties1 = new PresentationControls.CheckBoxProperties();
            PresentationControls.CheckBoxProperties checkBoxProperties2 = new PresentationControls.CheckBoxProperties();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NSMDashboard));
            PresentationControls.CheckBoxProperties checkBoxProperties3 = new PresentationControls.CheckBoxProperties();
            PresentationControls.CheckBoxProperties checkBoxProperties4 = new PresentationControls.CheckBoxProperties();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.bottomPanel = new System.Windows.Forms.Panel();
            this.refreshInfoLabel = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.topPanel = new System.Windows.Forms.Panel();
            this.btnViewEvents = new System.Windows.Forms.Button();
            this.osSpecificBoxComboBox = new NoWheelCheckBoxComboBox();
            this.checkNamesComboBox = new NoWheelCheckBoxComboBox();
            this.btnRefresh = new System.Windows.Forms.Button();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.checkTypesComboBox = new NoWheelCheckBoxComboBox();
            this.lbDate = new System.Windows.Forms.Label();
            this.cbDate = new System.Windows.Forms.ComboBox();
            this.cbComputer = new NoWheelCheckBoxComboBox();
            this.mainPanel = new System.Windows.Forms.Panel();
            this.dtPicker = new System.Windows.Forms.MonthCalendar();
            this.dataGridView = new System.Windows.Forms.DataGridView();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.AnonymizeLabel = new System.Windows.Forms.Label();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.computersBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.anonimizationTimer = new System.Windows.Forms.Timer(this.components);
            this.bottomPanel.SuspendLayout();
            this.topPanel.SuspendLayout();
            this.mainPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.computersBindingSource)).BeginInit();
            this.SuspendLayout();
            // 
            // bottomPanel
            // 
            this.bottomPanel.Controls.Add(this.refreshInfoLabel);
            this.bottomPanel.Controls.Add(this.progressBar);
            this.bottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.bottomPanel.Location = new System.Drawing.Point(0, 279);
            this.bottomPanel.Name = "bottomPanel";
            this.bottomPanel.Size = new System.Drawing.Size(1192, 21);
            this.bottomPanel.TabIndex = 0;
            // 
            // refreshInfoLabel
            // 
            this.refreshInfoLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.refreshInfoLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.refreshInfoLabel.Location = new System.Drawing.Point(0, 5);
            this.refreshInfoLabel.Name = "refreshInfoLabel";
            this.refreshInfoLabel.Size = new System.Drawing.Size(1192, 16);
            this.refreshInfoLabel.TabIndex = 27;
            this.refreshInfoLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // progressBar
            // 
            this.progressBar.Dock = System.Windows.Forms.DockStyle.Top;
            this.progressBar.Location = new System.Drawing.Point(0, 0);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(1192, 5);
            this.progressBar.TabIndex = 1;
            // 
            // topPanel
            // 
            this.topPanel.Controls.Add(this.btnViewEvents);
            this.topPanel.Controls.Add(this.osSpecificBoxComboBox);
            this.topPanel.Controls.Add(this.checkNamesComboBox);
            this.topPanel.Controls.Add(this.btnRefresh);
            this.topPanel.Controls.Add(this.checkTypesComboBox);
            this.topPanel.Controls.Add(this.lbDate);
            this.topPanel.Controls.Add(this.cbDate);
            this.topPanel.Controls.Add(this.cbComputer);
            this.topPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.topPanel.Location = new System.Drawing.Point(0, 0);
            this.topPanel.Name = "topPanel";
            this.topPanel.Padding = new System.Windows.Forms.Padding(2);
            this.topPanel.Size = new System.Drawing.Size(1192, 29);
            this.topPanel.TabIndex = 1;
            // 
            // btnViewEvents
            // 
            this.btnViewEvents.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnViewEvents.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnViewEvents.Location = new System.Drawing.Point(1082, 3);
            this.btnViewEvents.Name = "btnViewEvents";
            this.btnViewEvents.Size = new System.Drawing.Size(75, 23);
            this.btnViewEvents.TabIndex = 29;
            this.btnViewEvents.Text = "View events";
            this.btnViewEvents.UseVisualStyleBackColor = true;
            // 
            // osSpecificBoxComboBox
            // 
            this.osSpecificBoxComboBox.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Append;
            this.osSpecificBoxComboBox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            checkBoxProperties1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.osSpecificBoxComboBox.CheckBoxProperties = checkBoxProperties1;
            this.osSpecificBoxComboBox.DisplayMemberSingleItem = "";
            this.osSpecificBoxComboBox.FormattingEnabled = true;
            this.osSpecificBoxComboBox.Location = new System.Drawing.Point(5, 4);
            this.osSpecificBoxComboBox.Name = "osSpecificBoxComboBox";
            this.osSpecificBoxComboBox.Size = new System.Drawing.Size(160, 21);
            this.osSpecificBoxComboBox.TabIndex = 28;
            // 
            // checkNamesComboBox
            // 
            this.checkNamesComboBox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            checkBoxProperties2.ForeColor = System.Drawing.SystemColors.ControlText;
            this.checkNamesComboBox.CheckBoxProperties = checkBoxProperties2;
            this.checkNamesComboBox.DisplayMemberSingleItem = "";
            this.checkNamesComboBox.FormattingEnabled = true;
            this.checkNamesComboBox.Location = new System.Drawing.Point(332, 4);
            this.checkNamesComboBox.Name = "checkNamesComboBox";
            this.checkNamesComboBox.Size = new System.Drawing.Size(160, 21);
            this.checkNamesComboBox.TabIndex = 27;
            // 
            // btnRefresh
            // 
            this.btnRefresh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRefresh.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.btnRefresh.FlatAppearance.BorderSize = 0;
            this.btnRefresh.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.btnRefresh.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this.btnRefresh.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnRefresh.ForeColor = System.Drawing.Color.Transparent;
            this.btnRefresh.ImageKey = "StopRefresh";
            this.btnRefresh.ImageList = this.imageList;
            this.btnRefresh.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnRefresh.Location = new System.Drawing.Point(1163, 5);
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Size = new System.Drawing.Size(19, 19);
            this.btnRefresh.TabIndex = 26;
            this.btnRefresh.Tag = "refresh";
            this.btnRefresh.UseVisualStyleBackColor = false;
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "StartRefresh");
            this.imageList.Images.SetKeyName(1, "StopRefresh");
            // 
            // checkTypesComboBox
            // 
            this.checkTypesComboBox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            checkBoxProperties3.ForeColor = System.Drawing.SystemColors.ControlText;
            this.checkTypesComboBox.CheckBoxProperties = checkBoxProperties3;
            this.checkTypesComboBox.DisplayMemberSingleItem = "";
            this.checkTypesComboBox.FormattingEnabled = true;
            this.checkTypesComboBox.Location = new System.Drawing.Point(496, 4);
            this.checkTypesComboBox.Name = "checkTypesComboBox";
            this.checkTypesComboBox.Size = new System.Drawing.Size(160, 21);
            this.checkTypesComboBox.TabIndex = 20;
            // 
            // lbDate
            // 
            this.lbDate.AutoSize = true;
            this.lbDate.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lbDate.Location = new System.Drawing.Point(759, 7);
            this.lbDate.Name = "lbDate";
            this.lbDate.Size = new System.Drawing.Size(35, 13);
            this.lbDate.TabIndex = 19;
            this.lbDate.Text = "label1";
            this.lbDate.Visible = false;
            // 
            // cbDate
            // 
            this.cbDate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbDate.FormattingEnabled = true;
            this.cbDate.Items.AddRange(new object[] {
            "Last 24 hours",
            "Last 7 days",
            "Specific date"});
            this.cbDate.Location = new System.Drawing.Point(662, 4);
            this.cbDate.Name = "cbDate";
            this.cbDate.Size = new System.Drawing.Size(91, 21);
            this.cbDate.TabIndex = 18;
            // 
            // cbComputer
            // 
            this.cbComputer.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Append;
            this.cbComputer.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            checkBoxProperties4.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cbComputer.CheckBoxProperties = checkBoxProperties4;
            this.cbComputer.DisplayMemberSingleItem = "";
            this.cbComputer.FormattingEnabled = true;
            this.cbComputer.Location = new System.Drawing.Point(169, 4);
            this.cbComputer.Name = "cbComputer";
            this.cbComputer.Size = new System.Drawing.Size(160, 21);
            this.cbComputer.TabIndex = 16;
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.dtPicker);
            this.mainPanel.Controls.Add(this.dataGridView);
            this.mainPanel.Controls.Add(this.AnonymizeLabel);
            this.mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainPanel.Location = new System.Drawing.Point(0, 29);
            this.mainPanel.Name = "mainPanel";
            this.mainPanel.Size = new System.Drawing.Size(1192, 250);
            this.mainPanel.TabIndex = 2;
            // 
            // dtPicker
            // 
            this.dtPicker.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.dtPicker.Location = new System.Drawing.Point(662, 2);
            this.dtPicker.Name = "dtPicker";
            this.dtPicker.TabIndex = 18;
            this.dtPicker.Visible = false;
            // 
            // dataGridView
            // 
            this.dataGridView.BackgroundColor = System.Drawing.SystemColors.ControlLightLight;
            this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1});
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle1.Format = "d";
            dataGridViewCellStyle1.NullValue = null;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridView.DefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridView.Location = new System.Drawing.Point(0, 0);
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.Size = new System.Drawing.Size(369, 250);
            this.dataGridView.TabIndex = 0;
            // 
            // Column1
            // 
            this.Column1.HeaderText = "Column1";
            this.Column1.Name = "Column1";
            this.Column1.Width = 500;
            // 
            // AnonymizeLabel
            // 
            this.AnonymizeLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.AnonymizeLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.AnonymizeLabel.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.AnonymizeLabel.Location = new System.Drawing.Point(0, 0);
            this.AnonymizeLabel.Name = "AnonymizeLabel";
            this.AnonymizeLabel.Size = new System.Drawing.Size(1192, 250);
            this.AnonymizeLabel.TabIndex = 19;
            this.AnonymizeLabel.Text = "Graph disabled while anonymization is active";
            this.AnonymizeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // NSMDashboard
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mainPanel);
            this.Controls.Add(this.topPanel);
            this.Controls.Add(this.bottomPanel);
            this.Name = "NSMDashboard";
            this.Size = new System.Drawing.Size(1192, 300);
            this.bottomPanel.ResumeLayout(false);
            this.topPanel.ResumeLayout(false);
            this.topPanel.PerformLayout();
            this.mainPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.computersBindingSource)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel bottomPanel;
        private System.Windows.Forms.Panel topPanel;
        private System.Windows.Forms.Panel mainPanel;
        private System.Windows.Forms.DataGridView dataGridView;
        private System.Windows.Forms.ProgressBar progressBar;
        private NoWheelCheckBoxComboBox cbComputer;
        private System.Windows.Forms.ComboBox cbDate;
        private System.Windows.Forms.Label lbDate;
        private System.Windows.Forms.MonthCalendar dtPicker;
        private System.Windows.Forms.Timer timer;
        private System.Windows.Forms.BindingSource computersBindingSource;
        private NoWheelCheckBoxComboBox checkTypesComboBox;
        private System.Windows.Forms.Button btnRefresh;
        private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.Label refreshInfoLabel;
        private NoWheelCheckBoxComboBox checkNamesComboBox;
        private NoWheelCheckBoxComboBox osSpecificBoxComboBox;
        private System.Windows.Forms.Button btnViewEvents;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
        private System.Windows.Forms.Label AnonymizeLabel;
        private System.Windows.Forms.Timer anonimizationTimer;
    }
}
