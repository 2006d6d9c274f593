namespace EventsBrowser.MainControls
{
    partial class CustomizeGeneralSettings
    {
        ///<summary> 
        /// Required designer variable.
        ///</summary>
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
            this.btnColors = new System.Windows.Forms.RadioButton();
            this.btnDescription = new System.Windows.Forms.RadioButton();
            this.lblCustomizeView = new System.Windows.Forms.Label();
            this.overlappedControl = new CommonUtils.OverlappedControl();
            this.panelColors = new System.Windows.Forms.Panel();
            this.lblInfo = new System.Windows.Forms.Label();
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.panel5 = new System.Windows.Forms.Panel();
            this.colorBtn = new CommonUtils.ColorButton();
            this.label4 = new System.Windows.Forms.Label();
            this.lblClearColorFilters = new System.Windows.Forms.LinkLabel();
            this.pictureBox4 = new System.Windows.Forms.PictureBox();
            this.lblColorEvent = new System.Windows.Forms.Label();
            this.cbFieldOperator = new System.Windows.Forms.ComboBox();
            this.lblIn = new System.Windows.Forms.Label();
            this.lblAdvanced = new System.Windows.Forms.LinkLabel();
            this.multipleControl = new CommonUtils.MultipleControl();
            this.btnApply = new System.Windows.Forms.Button();
            this.cbColumn = new System.Windows.Forms.ComboBox();
            this.panelDescription = new System.Windows.Forms.Panel();
            this.radioDescriptionBottom = new System.Windows.Forms.RadioButton();
            this.radioDescriptionRight = new System.Windows.Forms.RadioButton();
            this.radioNoDescription = new System.Windows.Forms.RadioButton();
            this.label2 = new System.Windows.Forms.Label();
            this.btnCloseColorPanel = new System.Windows.Forms.RadioButton();
            this.overlappedControl.SuspendLayout();
            this.panelColors.SuspendLayout();
            this.tableLayoutPanel.SuspendLayout();
            this.panel5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).BeginInit();
            this.panelDescription.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnColors
            // 
            this.btnColors.Appearance = System.Windows.Forms.Appearance.Button;
            this.btnColors.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnColors.FlatAppearance.BorderColor = System.Drawing.SystemColors.ControlLightLight;
            this.btnColors.FlatAppearance.CheckedBackColor = System.Drawing.SystemColors.ControlLightLight;
            this.btnColors.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.Control;
            this.btnColors.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.Control;
            this.btnColors.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnColors.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Underline);
            this.btnColors.ForeColor = System.Drawing.Color.Black;
            this.btnColors.Image = global::EventsBrowser.Properties.Resources.Color;
            this.btnColors.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnColors.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnColors.Location = new System.Drawing.Point(0, 55);
            this.btnColors.Name = "btnColors";
            this.btnColors.Size = new System.Drawing.Size(98, 25);
            this.btnColors.TabIndex = 7;
            this.btnColors.Text = "Colors";
            this.btnColors.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnColors.UseVisualStyleBackColor = true;
            this.btnColors.CheckedChanged += new System.EventHandler(this.PartCheckedChanged);
            // 
            // btnDescription
            // 
            this.btnDescription.Appearance = System.Windows.Forms.Appearance.Button;
            this.btnDescription.BackColor = System.Drawing.SystemColors.Window;
            this.btnDescription.Checked = true;
            this.btnDescription.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnDescription.FlatAppearance.BorderColor = System.Drawing.SystemColors.ControlLightLight;
            this.btnDescription.FlatAppearance.CheckedBackColor = System.Drawing.SystemColors.ControlLightLight;
            this.btnDescription.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.Control;
            this.btnDescription.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.Control;
            this.btnDescription.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnDescription.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Underline);
            this.btnDescription.ForeColor = System.Drawing.Color.Black;
            this.btnDescription.Image = global::EventsBrowser.Properties.Resources.MonitorPanel4;
            this.btnDescription.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnDescription.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnDescription.Location = new System.Drawing.Point(0, 31);
            this.btnDescription.Name = "btnDescription";
            this.btnDescription.Size = new System.Drawing.Size(98, 25);
            this.btnDescription.TabIndex = 6;
            this.btnDescription.TabStop = true;
            this.btnDescription.Text = "Description";
            this.btnDescription.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnDescription.UseVisualStyleBackColor = false;
            this.btnDescription.CheckedChanged += new System.EventHandler(this.PartCheckedChanged);
            // 
            // lblCustomizeView
            // 
            this.lblCustomizeView.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.lblCustomizeView.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblCustomizeView.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblCustomizeView.Location = new System.Drawing.Point(3, 5);
            this.lblCustomizeView.Name = "lblCustomizeView";
            this.lblCustomizeView.Size = new System.Drawing.Size(116, 15);
            this.lblCustomizeView.TabIndex = 8;
            this.lblCustomizeView.Text = "Customize View";
            this.lblCustomizeView.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // overlappedControl
            // 
            this.overlappedControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.overlappedControl.Controls.Add(this.panelColors);
            this.overlappedControl.Controls.Add(this.panelDescription);
            this.overlappedControl.Location = new System.Drawing.Point(97, 31);
            this.overlappedControl.Name = "overlappedControl";
            this.overlappedControl.PanelIndex = -1;
            this.overlappedControl.Panels.AddRange(new System.Windows.Forms.Panel[] {
            this.panelColors,
            this.panelDescription});
            this.overlappedControl.Size = new System.Drawing.Size(711, 107);
            this.overlappedControl.TabIndex = 0;
            // 
            // panelColors
            // 
            this.panelColors.AutoScroll = true;
            this.panelColors.BackColor = System.Drawing.Color.White;
            this.panelColors.Controls.Add(this.lblInfo);
            this.panelColors.Controls.Add(this.tableLayoutPanel);
            this.panelColors.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelColors.Location = new System.Drawing.Point(0, 0);
            this.panelColors.Name = "panelColors";
            this.panelColors.Size = new System.Drawing.Size(711, 107);
            this.panelColors.TabIndex = 0;
            // 
            // lblInfo
            // 
            this.lblInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblInfo.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(122)))), ((int)(((byte)(150)))), ((int)(((byte)(223)))));
            this.lblInfo.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblInfo.Location = new System.Drawing.Point(4, 6);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(703, 24);
            this.lblInfo.TabIndex = 36;
            this.lblInfo.Text = "To view or edit your coloring, and for more advanced options, click on \"Advanced.." +
                ".\"";
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel.AutoSize = true;
            this.tableLayoutPanel.ColumnCount = 8;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 22F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 21.43539F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 17.40315F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 22.74719F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 12.94625F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25.46802F));
            this.tableLayoutPanel.Controls.Add(this.panel5, 6, 0);
            this.tableLayoutPanel.Controls.Add(this.lblClearColorFilters, 4, 1);
            this.tableLayoutPanel.Controls.Add(this.pictureBox4, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.lblColorEvent, 1, 0);
            this.tableLayoutPanel.Controls.Add(this.cbFieldOperator, 3, 0);
            this.tableLayoutPanel.Controls.Add(this.lblIn, 5, 0);
            this.tableLayoutPanel.Controls.Add(this.lblAdvanced, 7, 1);
            this.tableLayoutPanel.Controls.Add(this.multipleControl, 4, 0);
            this.tableLayoutPanel.Controls.Add(this.btnApply, 7, 0);
            this.tableLayoutPanel.Controls.Add(this.cbColumn, 2, 0);
            this.tableLayoutPanel.Location = new System.Drawing.Point(7, 24);
            this.tableLayoutPanel.MaximumSize = new System.Drawing.Size(700, 0);
            this.tableLayoutPanel.MinimumSize = new System.Drawing.Size(600, 0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 2;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel.Size = new System.Drawing.Size(700, 66);
            this.tableLayoutPanel.TabIndex = 35;
            // 
            // panel5
            // 
            this.panel5.BackColor = System.Drawing.SystemColors.Control;
            this.panel5.Controls.Add(this.colorBtn);
            this.panel5.Controls.Add(this.label4);
            this.panel5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel5.Location = new System.Drawing.Point(484, 3);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(67, 40);
            this.panel5.TabIndex = 4;
            // 
            // colorBtn
            // 
            this.colorBtn.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.colorBtn.Automatic = "Automatic";
            this.colorBtn.BackColor = System.Drawing.Color.Transparent;
            this.colorBtn.Color = System.Drawing.Color.Blue;
            this.colorBtn.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.colorBtn.Location = new System.Drawing.Point(0, 9);
            this.colorBtn.MoreColors = "More Colors...";
            this.colorBtn.Name = "colorBtn";
            this.colorBtn.Size = new System.Drawing.Size(67, 23);
            this.colorBtn.TabIndex = 0;
            this.colorBtn.UseVisualStyleBackColor = false;
            // 
            // label4
            // 
            this.label4.BackColor = System.Drawing.Color.White;
            this.label4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label4.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label4.Location = new System.Drawing.Point(0, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(67, 40);
            this.label4.TabIndex = 0;
            // 
            // lblClearColorFilters
            // 
            this.lblClearColorFilters.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.lblClearColorFilters.AutoSize = true;
            this.tableLayoutPanel.SetColumnSpan(this.lblClearColorFilters, 3);
            this.lblClearColorFilters.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblClearColorFilters.LinkColor = System.Drawing.Color.RoyalBlue;
            this.lblClearColorFilters.Location = new System.Drawing.Point(489, 49);
            this.lblClearColorFilters.Name = "lblClearColorFilters";
            this.lblClearColorFilters.Size = new System.Drawing.Size(62, 13);
            this.lblClearColorFilters.TabIndex = 6;
            this.lblClearColorFilters.TabStop = true;
            this.lblClearColorFilters.Text = "Clear colors";
            this.lblClearColorFilters.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblClearColorFilters.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblClearColorFilters_LinkClicked);
            // 
            // pictureBox4
            // 
            this.pictureBox4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBox4.Image = global::EventsBrowser.Properties.Resources.bullet;
            this.pictureBox4.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.pictureBox4.Location = new System.Drawing.Point(3, 3);
            this.pictureBox4.Name = "pictureBox4";
            this.pictureBox4.Size = new System.Drawing.Size(16, 40);
            this.pictureBox4.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictureBox4.TabIndex = 25;
            this.pictureBox4.TabStop = false;
            // 
            // lblColorEvent
            // 
            this.lblColorEvent.AutoSize = true;
            this.lblColorEvent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblColorEvent.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.lblColorEvent.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblColorEvent.Location = new System.Drawing.Point(25, 0);
            this.lblColorEvent.Name = "lblColorEvent";
            this.lblColorEvent.Size = new System.Drawing.Size(83, 46);
            this.lblColorEvent.TabIndex = 0;
            this.lblColorEvent.Text = "Color event if";
            this.lblColorEvent.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // cbFieldOperator
            // 
            this.cbFieldOperator.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.cbFieldOperator.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbFieldOperator.ItemHeight = 13;
            this.cbFieldOperator.Items.AddRange(new object[] {
            "Equal To",
            "Not Equal To",
            "Less Than",
            "Greater Than"});
            this.cbFieldOperator.Location = new System.Drawing.Point(235, 12);
            this.cbFieldOperator.Name = "cbFieldOperator";
            this.cbFieldOperator.Size = new System.Drawing.Size(92, 21);
            this.cbFieldOperator.TabIndex = 2;
            // 
            // lblIn
            // 
            this.lblIn.AutoSize = true;
            this.lblIn.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblIn.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.lblIn.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblIn.Location = new System.Drawing.Point(461, 0);
            this.lblIn.Name = "lblIn";
            this.lblIn.Size = new System.Drawing.Size(17, 46);
            this.lblIn.TabIndex = 29;
            this.lblIn.Text = "in";
            this.lblIn.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblAdvanced
            // 
            this.lblAdvanced.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblAdvanced.AutoSize = true;
            this.lblAdvanced.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblAdvanced.LinkColor = System.Drawing.Color.RoyalBlue;
            this.lblAdvanced.Location = new System.Drawing.Point(557, 49);
            this.lblAdvanced.Name = "lblAdvanced";
            this.lblAdvanced.Size = new System.Drawing.Size(65, 13);
            this.lblAdvanced.TabIndex = 7;
            this.lblAdvanced.TabStop = true;
            this.lblAdvanced.Text = "Advanced...";
            this.lblAdvanced.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblAdvanced.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblAdvanced_LinkClicked);
            // 
            // multipleControl
            // 
            this.multipleControl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.multipleControl.Location = new System.Drawing.Point(333, 12);
            this.multipleControl.Name = "multipleControl";
            this.multipleControl.SelectedControl = CommonUtils.ControlType.TextBox;
            this.multipleControl.SelectedIndex = -1;
            this.multipleControl.Size = new System.Drawing.Size(122, 21);
            this.multipleControl.TabIndex = 3;
            this.multipleControl.Value = "";
            // 
            // btnApply
            // 
            this.btnApply.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.btnApply.AutoSize = true;
            this.btnApply.BackColor = System.Drawing.Color.Transparent;
            this.btnApply.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnApply.Location = new System.Drawing.Point(557, 11);
            this.btnApply.Name = "btnApply";
            this.btnApply.Size = new System.Drawing.Size(74, 23);
            this.btnApply.TabIndex = 5;
            this.btnApply.Text = "A&pply Color";
            this.btnApply.UseVisualStyleBackColor = false;
            this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
            // 
            // cbColumn
            // 
            this.cbColumn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.cbColumn.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbColumn.ItemHeight = 13;
            this.cbColumn.Location = new System.Drawing.Point(114, 12);
            this.cbColumn.Name = "cbColumn";
            this.cbColumn.Size = new System.Drawing.Size(115, 21);
            this.cbColumn.TabIndex = 1;
            this.cbColumn.SelectedIndexChanged += new System.EventHandler(this.cbColumn_SelectedIndexChanged);
            // 
            // panelDescription
            // 
            this.panelDescription.AutoScroll = true;
            this.panelDescription.BackColor = System.Drawing.Color.White;
            this.panelDescription.Controls.Add(this.radioDescriptionBottom);
            this.panelDescription.Controls.Add(this.radioDescriptionRight);
            this.panelDescription.Controls.Add(this.radioNoDescription);
            this.panelDescription.Controls.Add(this.label2);
            this.panelDescription.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelDescription.Location = new System.Drawing.Point(0, 0);
            this.panelDescription.Name = "panelDescription";
            this.panelDescription.Size = new System.Drawing.Size(711, 107);
            this.panelDescription.TabIndex = 1;
            // 
            // radioDescriptionBottom
            // 
            this.radioDescriptionBottom.AutoSize = true;
            this.radioDescriptionBottom.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.radioDescriptionBottom.Location = new System.Drawing.Point(32, 52);
            this.radioDescriptionBottom.Name = "radioDescriptionBottom";
            this.radioDescriptionBottom.Size = new System.Drawing.Size(128, 17);
            this.radioDescriptionBottom.TabIndex = 40;
            this.radioDescriptionBottom.Text = "Description on bottom";
            this.radioDescriptionBottom.UseVisualStyleBackColor = true;
            this.radioDescriptionBottom.CheckedChanged += new System.EventHandler(this.DescriptionPositionChanged);
            // 
            // radioDescriptionRight
            // 
            this.radioDescriptionRight.AutoSize = true;
            this.radioDescriptionRight.Checked = true;
            this.radioDescriptionRight.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.radioDescriptionRight.Location = new System.Drawing.Point(32, 31);
            this.radioDescriptionRight.Name = "radioDescriptionRight";
            this.radioDescriptionRight.Size = new System.Drawing.Size(134, 17);
            this.radioDescriptionRight.TabIndex = 39;
            this.radioDescriptionRight.TabStop = true;
            this.radioDescriptionRight.Text = "Description on the right";
            this.radioDescriptionRight.UseVisualStyleBackColor = true;
            this.radioDescriptionRight.CheckedChanged += new System.EventHandler(this.DescriptionPositionChanged);
            // 
            // radioNoDescription
            // 
            this.radioNoDescription.AutoSize = true;
            this.radioNoDescription.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.radioNoDescription.Location = new System.Drawing.Point(32, 73);
            this.radioNoDescription.Name = "radioNoDescription";
            this.radioNoDescription.Size = new System.Drawing.Size(93, 17);
            this.radioNoDescription.TabIndex = 41;
            this.radioNoDescription.Text = "No description";
            this.radioNoDescription.UseVisualStyleBackColor = true;
            this.radioNoDescription.CheckedChanged += new System.EventHandler(this.DescriptionPositionChanged);
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.label2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(122)))), ((int)(((byte)(150)))), ((int)(((byte)(223)))));
            this.label2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label2.Location = new System.Drawing.Point(7, 5);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(673, 26);
            this.label2.TabIndex = 42;
            this.label2.Text = "Customize the way of viewing the description of an event.";
            // 
            // btnCloseColorPanel
            // 
            this.btnCloseColorPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCloseColorPanel.Appearance = System.Windows.Forms.Appearance.Button;
            this.btnCloseColorPanel.AutoCheck = false;
            this.btnCloseColorPanel.BackColor = System.Drawing.SystemColors.Control;
            this.btnCloseColorPanel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnCloseColorPanel.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(243)))), ((int)(((byte)(233)))));
            this.btnCloseColorPanel.FlatAppearance.CheckedBackColor = System.Drawing.SystemColors.Control;
            this.btnCloseColorPanel.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.Control;
            this.btnCloseColorPanel.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.ControlLight;
            this.btnCloseColorPanel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnCloseColorPanel.Image = global::EventsBrowser.Properties.Resources.Close;
            this.btnCloseColorPanel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnCloseColorPanel.Location = new System.Drawing.Point(785, 5);
            this.btnCloseColorPanel.Name = "btnCloseColorPanel";
            this.btnCloseColorPanel.Size = new System.Drawing.Size(21, 20);
            this.btnCloseColorPanel.TabIndex = 27;
            this.btnCloseColorPanel.UseVisualStyleBackColor = false;
            this.btnCloseColorPanel.Click += new System.EventHandler(this.btnCloseColorPanel_Click);
            // 
            // CustomizeGeneralSettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.btnCloseColorPanel);
            this.Controls.Add(this.lblCustomizeView);
            this.Controls.Add(this.btnColors);
            this.Controls.Add(this.btnDescription);
            this.Controls.Add(this.overlappedControl);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "CustomizeGeneralSettings";
            this.Size = new System.Drawing.Size(809, 136);
            this.Load += new System.EventHandler(this.CustomizeGeneralSettings_Load);
            this.overlappedControl.ResumeLayout(false);
            this.panelColors.ResumeLayout(false);
            this.panelColors.PerformLayout();
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            this.panel5.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).EndInit();
            this.panelDescription.ResumeLayout(false);
            this.panelDescription.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        private CommonUtils.OverlappedControl overlappedControl;
        private System.Windows.Forms.Panel panelDescription;
        private System.Windows.Forms.Panel panelColors;
        private System.Windows.Forms.RadioButton btnColors;
        private System.Windows.Forms.RadioButton btnDescription;
        private System.Windows.Forms.Label lblCustomizeView;
        private System.Windows.Forms.RadioButton radioDescriptionBottom;
        private System.Windows.Forms.RadioButton radioDescriptionRight;
        private System.Windows.Forms.RadioButton radioNoDescription;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        private System.Windows.Forms.Panel panel5;
        private CommonUtils.ColorButton colorBtn;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.LinkLabel lblClearColorFilters;
        private System.Windows.Forms.PictureBox pictureBox4;
        private System.Windows.Forms.Label lblColorEvent;
        private System.Windows.Forms.ComboBox cbFieldOperator;
        private System.Windows.Forms.Label lblIn;
        private System.Windows.Forms.LinkLabel lblAdvanced;
        private CommonUtils.MultipleControl multipleControl;
        private System.Windows.Forms.Button btnApply;
        private System.Windows.Forms.ComboBox cbColumn;
        private System.Windows.Forms.Label lblInfo;
        private System.Windows.Forms.RadioButton btnCloseColorPanel;
    }
}
