/*
 * Abstract base that links a model object to its generated UI. The model is wrapped in
 * ModelBindingSource and the helper itself in HelperBindingSource, so controls can bind to either.
 * When the model raises PropertyChanged, the helper rebinds the model source and re-raises Title,
 * Description, Help and TabPageCaption on itself; after each such notification,
 * SetAllControlStatus lets a subclass adjust every registered control. The UI is built once, on
 * demand, by the subclass's CreateUI, and CleanUp unsubscribes from the model and disposes the
 * binding sources, the tooltip and the UI control.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using landetro.NSM.Interfaces;


namespace landetro.NSM.WinForms.Helpers
{
    public abstract class UIHelper : Disposable, INotifyPropertyChanged
    {
        #region fields
        private object _objectModel;
        private ContextDictionary _context;
        private Dictionary<string, IUniversalControl> _controls;
        private BindingSource _helperBindingSource;
        private BindingSource _modelBindingSource;
        private string _title;
        private string _tabPageCaption;
        private string _description;
        private string _help;
        private IUI _ui;
        private ToolTip _toolTip;
        #endregion 

        public UIHelper(object model)
        {
            // Subscribes to the model's notifications when it supports them and fills
            // ModelBindingSource; a null model leaves that source empty.
            ObjectModel = model;
            HelperBindingSource.DataSource = this;
        }

        public string GetPropertyDescription(string propertyName)
        {
            return string.Empty;
        }
        /// <summary>
        /// Empty hook; subclasses override it to add elements to the list.
        /// </summary>
        public virtual void CreateUIElements(List<WinForms.Initerfaces.IUIElement> list)
        {
        }

        protected override void CleanUp()
        {
            var notifyingModel = _objectModel as IExNotifyPropertyChanged;
            if (notifyingModel != null)
            {
                notifyingModel.PropertyChanged -= model_PropertyChanged;
                // Both handlers were added together by the ObjectModel setter and are removed as a
                // pair.
                notifyingModel.PropertyChanged -= ModelBindingSource_Reset;
            }
            if (_toolTip != null)
            {
                _toolTip.Dispose();
            }
            if (_helperBindingSource != null)
            {
                _helperBindingSource.Dispose();
            }
            if (_modelBindingSource != null)
            {
                _modelBindingSource.Dispose();
            }

            if (_ui == null)
            {
                return;
            }

            var control = _ui.UniversalControl as Control;
            // The UI reference is cleared only when this call disposes its control.
            if (control != null && !control.IsDisposed)
            {
                control.Dispose();
                this._ui = null;
            }
        }

        protected abstract IUI CreateUI();


        public object ObjectModel
        {
            get { return this._objectModel; }
            protected set
            {
                // For the same reference there is no resubscription, so handlers are never
                // attached twice.
                if (_objectModel == value)
                {
                    return;
                }

                if (_objectModel != null)
                {
                    // Unsubscribes while _objectModel still holds the old model.
                    var model = ObjectModel as IExNotifyPropertyChanged;
                    if (model != null)
                    {
                        model.PropertyChanged -= model_PropertyChanged;
                        model.PropertyChanged -= ModelBindingSource_Reset;
                    }
                }

                _objectModel = value;

                if (_objectModel != null)
                {
                    var model = ObjectModel as IExNotifyPropertyChanged;
                    if (model != null)
                    {
                        model.PropertyChanged += model_PropertyChanged;
                        model.PropertyChanged += ModelBindingSource_Reset;
                    }
                    // Only a non-null model is assigned; setting null leaves the previous model as
                    // the binding source's data.
                    ModelBindingSource.DataSource = ObjectModel;
                }

            }
        }

        /// <summary>
        /// Mono's BindingSource does not pass the model's PropertyChanged on to the bound controls:
        /// they read the model again.
        /// </summary>
        private void ModelBindingSource_Reset(object sender, PropertyChangedEventArgs e)
        {
            // The false argument means the schema is unchanged, so only the values are re-read.
            ModelBindingSource.ResetBindings(false);
        }

        /// <summary>
        /// Virtual hook, called by SetAllControlStatus once for each registered control.
        /// </summary>
        protected virtual void SetControlStatus(string name, IUniversalControl ctrl)
        {
            // do nothing
        }
        public void SetAllControlStatus()
        {
            foreach (var name in this.Controls.Keys)
            {
                SetControlStatus(name, this.Controls[name]);
            }
        }

        public ContextDictionary Context
        {
            get { return Ex.NotNull(ref _context); }
        }
        /// <summary>
        /// Keys are the names handed to SetControlStatus together with each control.
        /// </summary>
        public Dictionary<string, IUniversalControl> Controls
        {
            get { return Ex.NotNull(ref _controls); }
        }

        protected virtual void model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // These four properties are virtual, so overrides computed from model values are
            // refreshed on every model change.
            RaisePropertyChanged(() => Title);
            RaisePropertyChanged(() => Description);
            RaisePropertyChanged(() => Help);
            RaisePropertyChanged(() => TabPageCaption);
        }


        public BindingSource HelperBindingSource
        {
            get { return Ex.NotNull(ref _helperBindingSource); }
        }
        public BindingSource ModelBindingSource
        {
            get
            {
                if (_modelBindingSource == null)
                {
                    _modelBindingSource = new BindingSource();
                }
                return _modelBindingSource;
            }
        }
        #region interface methods
        /// <summary>
        /// Text set on the helper wins; otherwise the Description of the attribute of type T found
        /// on the model's type is used, or empty when none is found. For example, with _title null
        /// and the model class carrying such an attribute described as "Orders", Title returns
        /// "Orders".
        /// </summary>
        private string GetAttributeDescription<T>(string member) where T : System.ComponentModel.DescriptionAttribute
        {
            if (member != null)
            {
                return member;
            }

            if (ObjectModel == null)
            {
                return string.Empty;
            }

            var result = string.Empty;
            var type = ObjectModel.GetType();
            var attrib = Ex.FindFirstAttribute<T>(type, true);
            if (attrib != null)
            {
                result = attrib.Description;
            }

            return result;
        }
        public virtual string Title
        {
            get
            {
                return GetAttributeDescription<landetro.NSM.Attributes.CTAttribute>(this._title);
            }
        }
        public virtual string TabPageCaption
        {
            get
            {
                return GetAttributeDescription<landetro.NSM.Attributes.TPCAttribute>(this._tabPageCaption);
            }
        }
        public virtual string Description
        {
            get
            {
                return GetAttributeDescription<landetro.NSM.Attributes.CDAttribute>(this._description);
            }
        }
        public virtual string Help
        {
            get
            {
                return GetAttributeDescription<landetro.NSM.Attributes.CHAttribute>(this._help);
            }
        }

        public IUI GetUI()
        {
            if (_ui == null)
            {
                // Created once and kept; CreateUI must return a non-null UI because Init is called
                // on it straight away.
                _ui = CreateUI();
                _ui.Init(this);
            }
            return _ui;
        }

        public ToolTip ToolTip
        {
            get { return Ex.NotNull(ref _toolTip); }
        }
        #endregion 


        public virtual System.Drawing.Image ModelIcon
        {
            get
            {
                // Default icon; subclasses may override it.
                return Images.FlatFolder;
            }
        }

        #region INotifyPropertyChanged Members
        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Handlers are kept in a private delegate so RaisePropertyChanged can call them
                // one by one.
                _propertyChangedhandler += value;
            }
            remove
            {
                _propertyChangedhandler -= value;
            }
        }
        #endregion
        private PropertyChangedEventHandler _propertyChangedhandler;

        protected void RaisePropertyChanged(System.Linq.Expressions.Expression<Func<object>> propertySelector)
        {
            var name = Ex.N(propertySelector);
            try
            {
                if (_propertyChangedhandler == null)
                {
                    return;
                }

                // Each subscriber is called separately with its own args. An exception is logged
                // and rethrown, so later subscribers are skipped for that change.
                var invocations = _propertyChangedhandler.GetInvocationList();
                foreach (var invocation in invocations)
                {
                    try
                    {
                        var args = new PropertyChangedEventArgs(name);
                        var handler = invocation as PropertyChangedEventHandler;
                        handler(this, args);
                    }
                    catch (Exception ex)
                    {
                        NSMLog.LogException(ex);
                        throw;
                    }

                }
            }
            finally
            {
                // Placed in finally, so control status is refreshed even when there are no
                // subscribers or a handler throws.
                SetAllControlStatus();
            }
        }
    }
}
