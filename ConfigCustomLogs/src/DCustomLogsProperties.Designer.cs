using CommonUtils.PropertyPage;

namespace ConfigCustomLogs
{
    partial class DCustomLogsProperties
    {
        System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DCustomLogsProperties));
            this.tabPageGeneral = new System.Windows.Forms.TabPage();
            this.lblEmptyList = new System.Windows.Forms.Label();
            this.btnRemove = new System.Windows.Forms.Button();
            this.btnEdit = new System.Windows.Forms.Button();
            this.btnAdd = new System.Windows.Forms.Button();
            this.lvLogs = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.propertyPageHeader1 = new CommonUtils.PropertyPage.PropertyPageHeader();
            this.tabProperties.SuspendLayout();
            this.tabPageGeneral.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabProperties
            // 
            this.tabProperties.Controls.Add(this.tabPageGeneral);
            // 
            // tabPageGeneral
            // 
            this.tabPageGeneral.Controls.Add(this.lblEmptyList);
            this.tabPageGeneral.Controls.Add(this.btnRemove);
            this.tabPageGeneral.Controls.Add(this.btnEdit);
            this.tabPageGeneral.Controls.Add(this.btnAdd);
            this.tabPageGeneral.Controls.Add(this.lvLogs);
            this.tabPageGeneral.Controls.Add(this.propertyPageHeader1);
            resources.ApplyResources(this.tabPageGeneral, "tabPageGeneral");
            this.tabPageGeneral.Name = "tabPageGeneral";
            this.tabPageGeneral.UseVisualStyleBackColor = true;
            // 
            // lblEmptyList
            // 
            resources.ApplyResources(this.lblEmptyList, "lblEmptyList");
            this.lblEmptyList.BackColor = System.Drawing.SystemColors.Window;
            this.lblEmptyList.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblEmptyList.Name = "lblEmptyList";
            // 
            // btnRemove
            // 
            resources.ApplyResources(this.btnRemove, "btnRemove");
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.UseVisualStyleBackColor = true;
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // btnEdit
            // 
            resources.ApplyResources(this.btnEdit, "btnEdit");
            this.btnEdit.Name = "btnEdit";
            this.btnEdit.UseVisualStyleBackColor = true;
            this.btnEdit.Click += new System.EventHandler(this.btnEdit_Click);
            // 
            // btnAdd
            // 
            resources.ApplyResources(this.btnAdd, "btnAdd");
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // lvLogs
            // 
            this.lvLogs.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.lvLogs.FullRowSelect = true;
            this.lvLogs.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.lvLogs.HideSelection = false;
            resources.ApplyResources(this.lvLogs, "lvLogs");
            this.lvLogs.Name = "lvLogs";
            this.lvLogs.SmallImageList = this.imageList;
            this.lvLogs.UseCompatibleStateImageBehavior = false;
            this.lvLogs.View = System.Windows.Forms.View.Details;
            this.lvLogs.DoubleClick += new System.EventHandler(this.lvLogs_DoubleClick);
            this.lvLogs.SelectedIndexChanged += new System.EventHandler(this.lvLogs_SelectedIndexChanged);
            this.lvLogs.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lvLogs_KeyDown);
            this.lvLogs.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.lvLogs_ItemSelectionChanged);
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "EventLog16.ico");
            // 
            // propertyPageHeader1
            // 
            resources.ApplyResources(this.propertyPageHeader1, "propertyPageHeader1");
            this.propertyPageHeader1.Image = global::ConfigCustomLogs.Properties.Resources.EventLog32;
            this.propertyPageHeader1.Name = "propertyPageHeader1";
            this.propertyPageHeader1.TabStop = false;
            // 
            // DCustomLogsProperties
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.btnCancel;
            this.Name = "DCustomLogsProperties";
            this.SaveData += new CommonUtils.PropertyPage.PropertyPageBase.SaveDataDelegate(this.DCustomLogsProperties_SaveData);
            this.ValidateData += new CommonUtils.PropertyPage.PropertyPageBase.ValidateDataDelegate(this.DCustomLogsProperties_ValidateData);
            this.Load += new System.EventHandler(this.DCustomLogsProperties_Load);
            this.tabProperties.ResumeLayout(false);
            this.tabPageGeneral.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TabPage tabPageGeneral;
        private PropertyPageHeader propertyPageHeader1;
        private System.Windows.Forms.Button btnRemove;
        private System.Windows.Forms.Button btnEdit;
        private System.Windows.Forms.Button btnAdd;
        private System.Windows.Forms.ListView lvLogs;
        private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.Label lblEmptyList;
        private System.Windows.Forms.ColumnHeader columnHeader1;
    }
}
