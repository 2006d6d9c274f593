/*
 * Wraps a parameterless or one-argument delegate as a command object whose caption, texts, image,
 * shortcut and visible/enabled flags raise PropertyChanged when they change, so WinForms controls
 * can bind to it through its own BindingSource. Both constructors store the delegate and call
 * Init. Init makes the command the BindingSource's data source and subscribes a handler that
 * resets its bindings on every property change. Execute runs the delegate only while the command
 * is both enabled and visible. RaisePropertyChanged calls each subscriber separately, so a handler
 * that throws is logged and does not stop the rest.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace landetro.NSM.WinForms.Commands
{
    /// <summary> Basic command. 
    /// </summary>
    public class BindableCommand : Disposable, INotifyPropertyChanged
    {
        bool _isVisible, _isEnable;
        System.Drawing.Color _imageTransparentColor = System.Drawing.Color.Transparent;
        string _caption, _description, _toolTip;
        /// <summary>
        /// Holds either an Action or an Action&lt;object&gt;. Execute picks the call form by
        /// testing the type at run time, and CleanUp sets it to null.
        /// </summary>
        object _executeAction;
        System.Windows.Forms.Keys _shortcutKeys;
        System.Drawing.Image _image;

        /// <summary>
        /// Backing delegate for the explicit PropertyChanged accessors; RaisePropertyChanged walks
        /// its invocation list directly instead of invoking it as a whole.
        /// </summary>
        PropertyChangedEventHandler _propertyChangedhandler;

        System.Windows.Forms.BindingSource _commandBindingSource;

        public BindableCommand(Guid id, Action executeAction)
        {
            _executeAction = executeAction;
            Init(id);
        }
        public BindableCommand(Guid id, Action<object> executeAction)
        {
            _executeAction = executeAction;
            Init(id);
        }

        void Init(Guid id)
        {
            // The data source is assigned and the reset handler subscribed before the flags are
            // set, so the first IsEnable and IsVisible changes already reset the bindings.
            CommandBindingSource.DataSource = this;
            // Mono's BindingSource does not pass PropertyChanged on to the bound controls: they
            // read the command again.
            PropertyChanged += (sender, e) => CommandBindingSource.ResetBindings(false);
            ID = id;
            // The bool fields start false, so these assignments pass the equality check and raise
            // PropertyChanged for both flags; every new command starts enabled and visible.
            IsEnable = true;
            IsVisible = true;
        }

        /// <summary> Command ID </summary>
        public Guid ID { get; private set; }

        [Bindable(BindableSupport.Yes)]
        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                // The setter returns early when the value is unchanged, so bound controls are
                // reset only on real changes; every bindable property in this class follows the
                // same pattern.
                if (_isVisible == value)
                    return;
                _isVisible = value;
                RaisePropertyChanged(() => IsVisible);
            }
        }

        [Bindable(BindableSupport.Yes)]
        public bool IsEnable
        {
            get { return _isEnable; }
            set
            {
                if (_isEnable == value)
                    return;
                _isEnable = value;
                RaisePropertyChanged(() => IsEnable);
            }
        }
        [Bindable(BindableSupport.Yes)]
        public string Caption
        {
            get { return _caption; }
            set
            {
                if (_caption == value)
                    return;
                _caption = value;
                RaisePropertyChanged(() => Caption);
            }
        }

        [Bindable(BindableSupport.Yes)]
        public string Description
        {
            get { return _description; }
            set
            {
                if (_description == value)
                    return;
                _description = value;
                RaisePropertyChanged(() => Description);
            }
        }

        [Bindable(BindableSupport.Yes)]
        public string ToolTip
        {
            get { return _toolTip; }
            set
            {
                if (_toolTip == value)
                    return;
                _toolTip = value;
                RaisePropertyChanged(() => ToolTip);
            }
        }

        public System.Windows.Forms.BindingSource CommandBindingSource
        {
            get
            {
                // Created on first access; Init reads this property first, so the source exists
                // from construction on.
                if (_commandBindingSource == null)
                    _commandBindingSource = new System.Windows.Forms.BindingSource();
                return _commandBindingSource;
            }
        }


        object ExecuteAction { get { return _executeAction; } }
        public virtual void Execute(object args)
        {
            // A hidden or disabled command does nothing even when Execute is called directly, and
            // the caller gets no sign that it was skipped.
            if (!IsEnable)
                return;
            if (!IsVisible)
                return;

            if (ExecuteAction == null)
                return;
            // Action is tried first, and in that case args is ignored; only an Action<object>
            // receives it.
            var action = ExecuteAction as Action;
            if (action != null)
            {
                action();
            }
            else
            {
                var actionWithArgs = ExecuteAction as Action<object>;
                if (actionWithArgs != null)
                    actionWithArgs(args);
            }
        }
        [Bindable(BindableSupport.Yes)]
        public System.Windows.Forms.Keys ShortcutKeys
        {
            get { return _shortcutKeys; }
            set
            {
                if (_shortcutKeys == value)
                    return;
                _shortcutKeys = value;
                RaisePropertyChanged(() => ShortcutKeys);
            }
        }
        [Bindable(BindableSupport.Yes)]
        public System.Drawing.Image Image
        {
            get { return _image; }
            set
            {
                if (_image == value)
                    return;
                _image = value;
                RaisePropertyChanged(() => Image);
            }
        }
        [Bindable(BindableSupport.Yes)]
        public System.Drawing.Color ImageTransparentColor
        {
            get { return _imageTransparentColor; }
            set
            {
                if (_imageTransparentColor == value)
                    return;
                _imageTransparentColor = value;
                RaisePropertyChanged(() => ImageTransparentColor);
            }
        }

        protected override void CleanUp()
        {
            // Once the action is cleared, Execute returns at the null check, so the command stays
            // bound but does nothing.
            _executeAction = null;
        }
        #region INotifyPropertyChanged Members

        /// <summary> Provides INotifyPropertyChanged implementation. 
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChangedhandler += value; }
            remove { _propertyChangedhandler -= value; }
        }
        /// <summary> Provides notification on property change. 
        /// </summary>
        void RaisePropertyChanged(Expression<Func<object>> propertySelector)
        {
            // The name passed in the event args is the result of Ex.N on the selector lambda,
            // computed before the subscriber check even when nobody listens.
            var propertyName = Ex.N(propertySelector);

            if (_propertyChangedhandler == null)
                return;
            // Each subscriber gets its own event args object and its own try/catch, so an
            // exception in one handler is logged through LANDETROLog and the remaining handlers
            // still run.
            foreach (var item in _propertyChangedhandler.GetInvocationList())
            {
                try
                {
                    var e = new PropertyChangedEventArgs(propertyName);
                    var eventItem = item as PropertyChangedEventHandler;
                    eventItem(this, e);
                }
                catch (Exception ex)
                {
                    LANDETROLog.LogException(ex);
                }
            }
        }

        #endregion
    }
}
