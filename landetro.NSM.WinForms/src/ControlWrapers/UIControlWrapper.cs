/*
 * Wraps one WinForms control of type T in a two-column, two-row table. The control sits at the top
 * left, a 20-pixel error marker sits at the top right, and a warning label appears below the
 * control when needed. The protected constructor stores the helper, the property name and the
 * model, then calls Init. Init builds the layout and runs the subclass CustomInit hook. For a
 * non-blank property name it also registers the wrapper in UIHelper.Controls and listens to the
 * model's PropertyChanged. Each change re-reads the model's error and warning text for
 * PropertyName, and marker visibility decides which cell gets the right-hand padding. Bind is a
 * separate call that connects TheControl to a data source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;
using landetro.NSM.Interface;
using System.ComponentModel;
using landetro.NSM.WinForms.Helpers;
using System.Drawing;
using landetro.NSM.WinForms.Misc;
using landetro.NSM.UIElements;
using landetro.NSM.Interfaces;

namespace landetro.NSM.ControlWrapers
{
    public abstract class UIControlWrapper<T> : DoubleBufferedTableLayoutPanel, IUIControlWrapper, IUIControl where T : Control, new()
    {
        private UIHelper _uiHelper;
        private Panel _errorPanel;

        /// <summary>
        /// Name of the TheControl property that Bind attaches to the model; a subclass returns an
        /// empty string to opt out of binding.
        /// </summary>
        public abstract string BindingPropertyName { get; }

        /// <summary>
        /// Created once; SetWarningText adds it to or removes it from row 1.
        /// </summary>
        private readonly Label label = new Label() { Margin = new Padding(0), Padding = new Padding(0), TextAlign = ContentAlignment.MiddleLeft };

        public abstract void CustomInit();

        private T _control = default(T);

        public UIControlWrapper() 
        {
            
        }

        public UIControlWrapper(UIHelper uiHelper, Expression<Func<object>> modelPropertyName) : this(uiHelper, Ex.N(modelPropertyName))
        {
        }

        /// <summary>
        /// The fields are assigned before Init because Init reads PropertyName, UIHelper and
        /// BaseClass. An empty name, as ButtonNotBinding passes, still builds the layout but skips
        /// registration and error tracking.
        /// </summary>
        protected UIControlWrapper(UIHelper uiHelper, string  modelPropertyName)
        {
            this._uiHelper = uiHelper;
            this.PropertyName = modelPropertyName;
            this.BaseClass = Ex.As<BaseClass>(uiHelper.ObjectModel);

            Init();
        }

        public UIHelper UIHelper
        {
            get
            {
                return _uiHelper;
            }
        }

        /// <summary>
        /// Formatting is off, and the model is updated on every property change of the control
        /// rather than on validation. A blank BindingPropertyName leaves the control unbound.
        /// </summary>
        public virtual void Bind(object bindingSource)
        {
            if (string.IsNullOrWhiteSpace(this.BindingPropertyName))
            {
                return;
            }
            
            this.TheControl.DataBindings.Add(BindingPropertyName, bindingSource, this.PropertyName, false, DataSourceUpdateMode.OnPropertyChanged);
        }

        /// <summary>
        /// No tooltip is set when the helper has no description for PropertyName.
        /// </summary>
        public virtual void AssignTooltip(ToolTip toolTip)
        {
            var msg = this.UIHelper.GetPropertyDescription(this.PropertyName);
            if (String.IsNullOrWhiteSpace(msg))
            {
                return;
            }
                
            toolTip.SetToolTip(this.TheControl, msg);
        }

        /// <summary>
        /// The wrapper itself, table and all, is the control a host places on a form.
        /// </summary>
        public Control BoxControl { get { return this; } }

        public string PropertyName
        {
            get;
            private set;
        }
        
        private void Page_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                Ex.As<IExNotifyPropertyChanged>(this.BaseClass).PropertyChanged -= Page_PropertyChanged;
                var isError = !string.IsNullOrWhiteSpace(Ex.As<IExDataErrorInfo>(this.BaseClass)[this.PropertyName]);
                if (this._errorPanel.Visible != isError)
                {
                    this._errorPanel.Visible = isError;
                    this._errorPanel.BackColor = Color.Red;
                    this._errorPanel.Width = 20;
                    this._errorPanel.Height = 20;
                }
            }
            catch
            { 
                Ex.As<IExNotifyPropertyChanged>(this.BaseClass).PropertyChanged += Page_PropertyChanged; 
            }
        }

        
        protected BaseClass BaseClass
        {
            get;
            private set;
        }
        private void Init()
        {
         
            this.Margin = new Padding(0);
            this.Padding = new Padding(0);
            
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.AutoScroll = false;

            // Column 0 holds the control and the warning label, and column 1 holds the error
            // marker. Row 1 auto-sizes, so it collapses while no label is present.
            this.ColumnCount = 2;
            this.ColumnStyles.Add(new ColumnStyle());
            this.ColumnStyles.Add(new ColumnStyle());

            this.RowCount = 2;
            this.RowStyles.Add(new RowStyle());
            this.RowStyles.Add(new RowStyle() { SizeType = SizeType.AutoSize});


            {
                // The marker starts hidden, transparent and 1 pixel high, so it takes no visible
                // space until page_PropertyChanged finds an error.
                this._errorPanel = new Panel();
                this._errorPanel.Visible = false;
                this._errorPanel.BackColor = System.Drawing.Color.Transparent;
                this._errorPanel.Margin = new Padding(0);
                this._errorPanel.Padding = new Padding(0);
                this._errorPanel.Size = new Size(20, 1);
                this._errorPanel.VisibleChanged -= this.errorPanel_VisibleChanged;

                this._errorPanel.VisibleChanged += this.errorPanel_VisibleChanged;
                this.TheControl.Margin = new Padding(0);
                this.TheControl.Padding = new Padding(0);
                {
                    // CustomInit runs after the marker is placed but before TheControl is added.
                    // TheControl was already created on first access above, so a subclass can
                    // configure it before it joins the layout.
                    this.Controls.Add(_errorPanel, 1, 0);

                    this.CustomInit();

                    this.Controls.Add(this.TheControl, 0, 0);

                    // Called directly once to apply the initial padding split; after that it runs
                    // on marker visibility changes and wrapper padding changes.
                    errorPanel_VisibleChanged(_errorPanel, EventArgs.Empty);
                    this.PaddingChanged -= errorPanel_VisibleChanged;
                    this.PaddingChanged += errorPanel_VisibleChanged;

                    if (!string.IsNullOrWhiteSpace(this.PropertyName))
                    {
                        // Registers this wrapper in the helper's control collection under its
                        // model property name.
                        this.UIHelper.Controls[this.PropertyName] = new UniversalControl(this);

                        Ex.As<IExNotifyPropertyChanged>(this.BaseClass).PropertyChanged -= Page_PropertyChanged;
                        Ex.As<IExNotifyPropertyChanged>(this.BaseClass).PropertyChanged += page_PropertyChanged;

                        // The handler ignores its arguments, so nulls are fine; this call sets the
                        // initial error and warning state.
                        this.page_PropertyChanged(null, null);
                    }
                }
            }
        }

        /// <summary>
        /// A blank message removes the label, which lets the auto-size row 1 collapse; otherwise
        /// the label is added once at column 0, row 1.
        /// </summary>
        public void SetWarningText(string msg)
        {
            this.label.Text = msg;
            if (string.IsNullOrWhiteSpace(msg))
            {
                this.Controls.Remove(this.label);                
                return;
            }

            if (!this.Controls.Contains(this.label))
            {
                this.Controls.Add(this.label, 0, 1);
            }
        }

        /// <summary>
        /// The handler detaches itself while reading, so a PropertyChanged raised during the
        /// lookups does not re-enter, and finally re-attaches it even if a lookup throws. Non-blank
        /// error text for PropertyName shows the marker as a 20×20 red square. Size and colour are
        /// set only when visibility actually flips, which in turn fires errorPanel_VisibleChanged.
        /// </summary>
        private void page_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {

                Ex.As<IExNotifyPropertyChanged>(this.BaseClass).PropertyChanged -= page_PropertyChanged;
                var isError = !string.IsNullOrWhiteSpace(Ex.As<IExDataErrorInfo>(this.BaseClass)[this.PropertyName]);
                if (this._errorPanel.Visible != isError)
                {
                    this._errorPanel.Visible = isError;
                    this._errorPanel.BackColor = Color.Red;
                    this._errorPanel.Width = 20;
                    this._errorPanel.Height = 20;
                }

                // Warning text is refreshed on every change, whatever the error state.
                var warningMessage = Ex.As<IExDataWarningInfo>(this.BaseClass)[this.PropertyName];
                this.SetWarningText(warningMessage);
            }
            finally
            {
                Ex.As<IExNotifyPropertyChanged>(this.BaseClass).PropertyChanged += page_PropertyChanged;
            }
        }

        /// <summary>
        /// Splits the cell padding between control and marker: left, top and bottom always go to
        /// the control, and right goes to the marker when it is shown, otherwise to the control.
        /// With a cell padding of (4, 2, 6, 2) and the marker visible, the control gets (4, 2, 0,
        /// 2) and the marker (0, 0, 6, 0); hidden, the control gets (4, 2, 6, 2) and the marker
        /// zero. Both handlers are detached during the update and re-attached in finally.
        /// </summary>
        private void errorPanel_VisibleChanged(object sender, EventArgs e)
        {
            try
            {
                this.PaddingChanged -= this.errorPanel_VisibleChanged;
                this._errorPanel.VisibleChanged -= this.errorPanel_VisibleChanged;

                // The padding is read from UIHelper.Context under the cell padding key, with the
                // wrapper's own Padding also passed in.
                var globalPadding = WFEx.GetValue<Padding>(this.UIHelper.Context, landetro.NSM.WinForms.Constants.CELL_PADDING_CTX_ID, this.Padding, false);                
                Padding controlPadding = new Padding(globalPadding.Left, globalPadding.Top, 0, globalPadding.Bottom);
                Padding errorPanelPadding = new Padding(0, 0, 0, 0);
                if (this._errorPanel.Visible)
                {
                    errorPanelPadding.Right = globalPadding.Right;
                }
                else
                { 
                    controlPadding.Right = globalPadding.Right; 
                }

                TheControl.Padding = controlPadding;
                this._errorPanel.Padding = errorPanelPadding;
            }
            finally
            {
                this.PaddingChanged += errorPanel_VisibleChanged;
                this._errorPanel.VisibleChanged += errorPanel_VisibleChanged;
            }
        }

        Control IUIControl.TheControl { get { return this.TheControl; } }

        /// <summary>
        /// Created on first access through T's parameterless constructor, and the same instance is
        /// returned afterwards unless a subclass overrides this property.
        /// </summary>
        public virtual T TheControl
        {
            get
            {
                if (_control == null)
                { 
                    _control = new T(); 
                }
                return _control;
            }
        }

        /// <summary>
        /// Pass-throughs to TheControl's size; the wrapper itself auto-sizes around the control.
        /// </summary>
        public int ControlWidth
        {
            get 
            {
                return TheControl.Width; 
            }
            set
            {
                TheControl.Width = value;
            }
        }

        public int ControlHeight
        { 
            get 
            { 
                return TheControl.Height; 
            }
            set
            {   
                TheControl.Height = value;
            }
        }
    }
}
