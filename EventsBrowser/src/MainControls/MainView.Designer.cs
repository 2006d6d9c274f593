namespace EventsBrowser.MainControls
{
    partial class MainView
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
            this.pnlTop = new System.Windows.Forms.Panel();
            this.eventsMainView = new EventsMainView();
            this.customizeGeneralSettings = new CustomizeGeneralSettings();
            this.pnlTop.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlTop
            // 
            this.pnlTop.BackColor = System.Drawing.Color.White;
            this.pnlTop.Controls.Add(this.customizeGeneralSettings);
            this.pnlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTop.Location = new System.Drawing.Point(0, 0);
            this.pnlTop.Name = "pnlTop";
            this.pnlTop.Padding = new System.Windows.Forms.Padding(0, 0, 0, 10);
            this.pnlTop.Size = new System.Drawing.Size(640, 151);
            this.pnlTop.TabIndex = 2;
            this.pnlTop.Visible = false;
            // 
            // eventsMainView
            // 
            this.eventsMainView.ColorCache = null;
            this.eventsMainView.ColumnSortSelected = null;
            this.eventsMainView.CurrentColumnMap = null;
            this.eventsMainView.Data = null;
            this.eventsMainView.DescriptionFieldClicked = false;
            this.eventsMainView.DescriptionPosition = EventsBrowser.Data.DescriptionPositions.Right;
            this.eventsMainView.DescriptionType = EventsBrowser.Data.DescriptionType.General;
            this.eventsMainView.DescriptionValueClicked = false;
            this.eventsMainView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.eventsMainView.ListUtils = null;
            this.eventsMainView.Location = new System.Drawing.Point(0, 151);
            this.eventsMainView.Name = "eventsMainView";
            this.eventsMainView.SelectedColumn = null;
            this.eventsMainView.SelectedDescColumn = "";
            this.eventsMainView.SelectedDescValue = "";
            this.eventsMainView.Size = new System.Drawing.Size(640, 295);
            this.eventsMainView.TabIndex = 0;
            this.eventsMainView.FindRule += new System.EventHandler(this.eventsMainView_FindRule);
            this.eventsMainView.AddColumn += new System.EventHandler(this.eventsMainView_AddColumn);
            this.eventsMainView.CreateRule += new System.EventHandler(this.eventsMainView_CreateRule);
            this.eventsMainView.SelectionChanged += new EventsMainView.SelectionChangedDelegate(this.eventsMainView_SelectionChanged);
            this.eventsMainView.ColumnSort += new EventsMainView.ColumnSortDelegate(this.eventsMainView_ColumnSort);
            this.eventsMainView.CreateQueryClicked += new System.EventHandler(this.eventsMainView_CreateQueryClicked);
            this.eventsMainView.RefreshListData += new System.EventHandler(this.eventsMainView_RefreshListData);
            this.eventsMainView.FindEventsClicked += new System.EventHandler(this.eventsMainView_FindEventsClicked);
            // 
            // customizeGeneralSettings
            // 
            this.customizeGeneralSettings.BackColor = System.Drawing.SystemColors.Control;
            this.customizeGeneralSettings.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.customizeGeneralSettings.Columns = null;
            this.customizeGeneralSettings.DescriptionPosition = EventsBrowser.Data.DescriptionPositions.Right;
            this.customizeGeneralSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.customizeGeneralSettings.Location = new System.Drawing.Point(0, 0);
            this.customizeGeneralSettings.MappedColumns = null;
            this.customizeGeneralSettings.Margin = new System.Windows.Forms.Padding(0);
            this.customizeGeneralSettings.Name = "customizeGeneralSettings";
            this.customizeGeneralSettings.Size = new System.Drawing.Size(640, 141);
            this.customizeGeneralSettings.TabIndex = 0;
            this.customizeGeneralSettings.ColorsChanged += new System.EventHandler(this.customizeGeneralSettings_ColorsChanged);
            this.customizeGeneralSettings.DescriptionChanged += new System.EventHandler(this.customizeGeneralSettings_DescriptionChanged);
            this.customizeGeneralSettings.Close += new System.EventHandler(this.customizeGeneralSettings_Close);
            // 
            // MainView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.eventsMainView);
            this.Controls.Add(this.pnlTop);
            this.Name = "MainView";
            this.Size = new System.Drawing.Size(640, 446);
            this.pnlTop.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private EventsMainView eventsMainView;
        private System.Windows.Forms.Panel pnlTop;
        private CustomizeGeneralSettings customizeGeneralSettings;
    }
}
