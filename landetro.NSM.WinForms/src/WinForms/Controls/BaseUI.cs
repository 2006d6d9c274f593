/*
 * Base user control that binds a view to a UIHelper and reports its own property changes. Init
 * stores the helper, runs the subclass Bind hook once, points the error provider at the helper's
 * model binding source and the local binding source at this control, then asks the helper to set
 * control status. When the current user lacks the Update right, binding also disables nested child
 * controls. UnBind clears the helper's binding sources and rearms binding, and Dispose calls it
 * before releasing the designer components.
 */
#region Usings

using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Linq.Expressions;
using System.Reflection;
using landetro.NSM.Helpers;
using landetro.NSM.Interfaces;
using landetro.NSM.WinForms.Helpers;
using landetro.NSM.WinForms.Misc;
using selmcrmi;
using Authentication = selmcrmi.Authentication;

#endregion

namespace landetro.NSM.WinForms.Controls
{
/// <summary>
/// base class for all ui controls. 
/// handles data binding.
/// </summary>
public class BaseUI : UserControl, IUI, INotifyPropertyChanged
{
	#region Fields

	/// <summary>
	/// True once Bind has run, so later Init calls skip rebinding until UnBind resets it.
	/// </summary>
	private bool _bind;
	private PropertyChangedEventHandler _propertyChangedhandler;
	private IContainer components;
	protected ErrorProvider ModelErrorProvider;
	protected BindingSource uiBindingSource;

	#endregion

	/// <summary>
	/// default ctor, usefull for designer.
	/// </summary>
	protected BaseUI()
	{
		this.InitializeComponent();

		// smoother painting.
		DoubleBuffered = true;
	}

	public virtual void Init( UIHelper uiHelper ) {
		this.Helper = uiHelper;

		// Bind runs before the error provider and binding source get their data sources.
		this.InternalBind( Helper );

		this.ModelErrorProvider.DataSource = Helper.ModelBindingSource;
		this.uiBindingSource.DataSource = this;

		Helper.SetAllControlStatus();
	}

	/// <summary>
	/// the UIHelper this control is bound to, there is no need to pass this one around,
	/// mainly usefull for ValidateChildren overloads.
	/// </summary>
	public UIHelper Helper { get; private set; }

	public object ObjectModel
	{
		get
		{
			// Null until Init has supplied a helper.
			return ( null == Helper )
				       ? null
				       : Helper.ObjectModel;
		}
	}

	private void InternalBind( UIHelper uiHelper )
	{
		if ( _bind )
			return;

		// bind the control to the object passed in.
		Bind( uiHelper );

		// mark binding as complete.
		_bind = true;

		SetReadOnly();

	}

	private void SetReadOnly(){
		Authentication.Rights userRight = _MainPage.MonitoringMainPageNew.UserRight;
        // Bit test: a rights value holding the Update flag, alone or with other flags, keeps every
        // control editable.
        bool updateRight = ( userRight & Authentication.Rights.Update ) == Authentication.Rights.Update;

        if ( updateRight )
            return;
		
		Control.ControlCollection controls = this.Controls;
		SetReadOnly(controls);
	}



	private static void SetReadOnly( Control.ControlCollection controls ) {
		foreach ( Control control in controls ) {
			// Recursion runs before the TabControl check, so controls inside a skipped TabControl
			// are still disabled.
			SetReadOnly( control.Controls );

			//We should NOT disable the MainTab, otherwise other User Controls will become read-only.
			if (control is TabControl) continue;

			var enabledProp = control.GetType().GetProperties().FirstOrDefault( p => p.Name == "Enabled" );
			if ( enabledProp != null )
				enabledProp.SetValue( control, false, null );
		}
	}


	/// <summary>
	/// perform custom binding.
	/// </summary>
	protected virtual void Bind( UIHelper uiHelper ) { }

	/// <summary>
	/// method to improve memory usage.
	/// </summary>
	public virtual void UnBind( UIHelper uiHelper ) {
		try {
			if ( null == uiHelper )
				return;
			if ( null != uiHelper.ModelBindingSource )
				WFEx.QuickClear( uiHelper.ModelBindingSource );
			if ( null != uiHelper.HelperBindingSource )
				WFEx.QuickClear(uiHelper.HelperBindingSource);
		}
		finally {
			// Reset in finally, so a null helper or a failed clear still lets the next Init bind
			// again.
			_bind = false;
		}
	}

	IUniversalControl IUI.UniversalControl
	{
		// A new wrapper is built on each access.
		get { return new UniversalControl( this ); }
	}

	protected virtual void AfterPropertyChanged()
	{
				
	}

	#region INotifyPropertyChanged Members

	public event PropertyChangedEventHandler PropertyChanged
	{
		add { _propertyChangedhandler += value; }
		remove { _propertyChangedhandler -= value; }
	}

	protected void RaisePropertyChanged( Expression<Func<object>> propertySelector )
	{
		string propertyName = propertySelector.N();

		var handlers = this._propertyChangedhandler;
		if ( handlers == null )
			return;

		// Each handler is invoked on its own so its exception can be logged, but the rethrow means
		// later handlers are not called.
		foreach ( Delegate singleCast in handlers.GetInvocationList() )
		{
			try
			{
				PropertyChangedEventArgs e = new PropertyChangedEventArgs( propertyName );

				var cast = ( singleCast as PropertyChangedEventHandler );

				cast( this, e );
			}
			catch ( Exception ex )
			{
				NSMLog.LogException( ex );
				throw;
			}
		}
	}

	#endregion

	protected override void Dispose( bool disposing )
	{
		if ( disposing && ( components != null ) )
		{
			// Unbind errors are swallowed so the components are still disposed.
			try
			{
				UnBind( Helper );
			}
			catch { }
			components.Dispose();
		}
		base.Dispose( disposing );
	}

	private void InitializeComponent()
	{
		this.components = new Container();
		this.ModelErrorProvider = new ErrorProvider( this.components );
		this.uiBindingSource = new BindingSource( this.components );
		( (ISupportInitialize)this.ModelErrorProvider ).BeginInit();
		( (ISupportInitialize)this.uiBindingSource ).BeginInit();
		this.SuspendLayout();
		// 
		// ModelErrorProvider
		// 
		this.ModelErrorProvider.BlinkStyle = ErrorBlinkStyle.NeverBlink;
		this.ModelErrorProvider.ContainerControl = this;
		// 
		// BaseUI
		// 
		this.AutoScaleDimensions = new SizeF( 6F, 13F );
		this.AutoScaleMode = AutoScaleMode.Font;
		this.BackColor = SystemColors.ControlLightLight;
		this.Name = "BaseUI";
		this.Size = new Size( 304, 213 );
		( (ISupportInitialize)this.ModelErrorProvider ).EndInit();
		( (ISupportInitialize)this.uiBindingSource ).EndInit();
		this.ResumeLayout( false );
	}
}
}
