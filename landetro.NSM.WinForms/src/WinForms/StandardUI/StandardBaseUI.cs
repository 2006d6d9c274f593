using System;
using System.Windows.Forms;
using CommonUtils.PropertyPage;
using landetro.NSM.CustomProperties;
using landetro.NSM.ImageResources;
using landetro.NSM.Interfaces;

namespace landetro.NSM.WinForms.StandardUI
{
    /// <summary>
    /// The user interface of the base class of Standard Plugin
    /// </summary>
    public partial class StandardBaseUI : landetro.NSM.WinForms.Controls.BaseUI
    {
        /// <summary>
        /// Max width of the user interface
        /// </summary>
        public const int MAX_WIDTH = 355;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="StandardBaseUI"/> class.
        /// </summary>        
        public StandardBaseUI()
        {
            InitializeComponent();

            this.propertyPageHeader.Image = Images.large_folder;            
            // Zoom scales the header image to the picture box while keeping its aspect ratio.
            this.propertyPageHeader.SetPictureBoxSizeMode(PictureBoxSizeMode.Zoom);
        }

        private void clickHereToLoadSample_Click(object sender, EventArgs e)
        {
            LinkLabel linkLabel = (sender as LinkLabel);
            try
            {
                // Detached during loading so a click raised meanwhile cannot start a second load;
                // finally reattaches it even if loading throws.
                linkLabel.Click -= this.clickHereToLoadSample_Click;
                // When the model is not a BaseClass the result is null and the click does nothing.
                var baseClassModel = this.ObjectModel.As<BaseClass>();
                if (baseClassModel != null)
                {
                    baseClassModel.LoadDefaultvalues(false);
                }
            }
            finally
            {
                linkLabel.Click += this.clickHereToLoadSample_Click;
            }
        }


        /// <summary>
        /// The minimum size of the user interface
        /// </summary>
        public override System.Drawing.Size MinimumSize
        {
            // The setters ignore assignments, so the page stays 373 by 317 even though the
            // designer assigns 373 by 400.
            get { return new System.Drawing.Size(373, 317); }
            set { /* Nothing is done here to enforce anchor-in-style */ }
        }

        /// <summary>
        /// The maximum size of the user interface
        /// </summary>
        public override System.Drawing.Size MaximumSize
        {
            get { return this.MinimumSize; }
            set { /* Nothing is done here to enforce anchor-in-style */ }
        }

        /// <summary>
        /// Gets the Model Page Header.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public PropertyPageHeader PageHeader
        {
            get { return this.propertyPageHeader; }
        }
    }
}
