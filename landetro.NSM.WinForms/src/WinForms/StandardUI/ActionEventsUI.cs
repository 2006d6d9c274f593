/*
 * Edits an action-events model. The constructor replaces the designer captions and hooks up the
 * two links. Bind ties each control to a property of the helper's model and decides whether the
 * inherit row is shown. A PropertyChanged handler keeps the main panel disabled while the model
 * inherits from its parent. Both link handlers and the property handler unhook themselves while
 * they run and rehook in a finally block.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq.Expressions;
using System.Windows.Forms;
using landetro.NSM.BLL.Monitoring;
using landetro.NSM.Interfaces;
using landetro.NSM.Properties;
using landetro.NSM.UIElements;
using landetro.NSM.WinForms.Helpers;
using System.Linq;
using landetro.NSM.WinForms._MainPage;

namespace landetro.NSM.WinForms.StandardUI
{
    public partial class ActionEventsUI : StandardBaseUI
    {
        public ActionEventsUI(  )
        {
            InitializeComponent(  );
            // These assignments must follow InitializeComponent, which sets placeholder texts such
            // as "label1" and "xxxxx minutes as" that would otherwise overwrite them.
            PageHeader.Image = Images._event;
            PageHeader.Title = "Action events".Translate();
            generateLabel.Text = "Generate an audit event from this machine/device when the check".Translate();
            minutesLabel.Text = "minutes".Translate();
            messagesLabel.Text = "messages".Translate();
            inheritLabel.Text = "Inherit from parent:".Translate();
            generateAuditEventsLabel.Text = "When the check switch state, generate an audit event from this machine/device";
            seeDefaultProcessingLinkLabel.Text = "Click here to see the default processing rules and actions associated these events".Translate();
            failedSeverityLabel.Text = "Failed severity:".Translate();
            successSeverityLabel.Text = "Success severity:".Translate();
            clickHereToLoadSample.Text = "click here to load defaults".Translate();
            
         seeDefaultProcessingLinkLabel.LinkClicked += seeDefaultProcessingLinkLabel_LinkClicked;

         clickHereToLoadSample.Click += clickHereToLoadSample_Click;
        }
        /// <summary>
        /// While it runs, this handler is detached, so a further LinkClicked on the same label does
        /// not start it again. The finally block reattaches it on every exit, including the early
        /// return when the user answers No.
        /// </summary>
        private void seeDefaultProcessingLinkLabel_LinkClicked( object sender, LinkLabelLinkClickedEventArgs e )
        {
            LinkLabel LinkLabel1 =  sender as LinkLabel;
            try
            {
                LinkLabel1.LinkClicked -= seeDefaultProcessingLinkLabel_LinkClicked;

                if ( DialogResult.No == MessageBox.Show( "The data will be lost. Continue?".Translate() ,"",MessageBoxButtons.YesNo) )
                    return;

                // Passes a request to the main page's framework app, then closes the form hosting
                // this control, if there is one.
                var framework = MonitoringMainPageNew.FrameworkApp;
                framework.SendRequest( "idMonitoring", "idProfiles", "select", true, null );
                var form = FindForm(  );
                if ( form != null )
                    form.Close(  );
                
            }
            finally
            {
                LinkLabel1.LinkClicked += seeDefaultProcessingLinkLabel_LinkClicked;
            }
        }

        /// <summary>
        /// Uses the same detach-and-reattach pattern as the handler above. Defaults are loaded only
        /// when the model is a BaseClass; any other model is left unchanged.
        /// </summary>
        private void clickHereToLoadSample_Click( object sender, EventArgs e )
        {
            LinkLabel LinkLabel1 = sender as LinkLabel;
            try
            {
                LinkLabel1.Click -= clickHereToLoadSample_Click;
                var bcmodel = ObjectModel as BaseClass;
                if ( bcmodel != null ) bcmodel.LoadDefaultvalues(false);
            }
            finally
            {
                LinkLabel1.Click += clickHereToLoadSample_Click;
            }
        }


        protected override void Bind( UIHelper uiHelper )
        {
            // The base call runs first, so Helper and its ObjectModel are set before the mappings
            // below use them. Each lambda names the model property that its control is tied to.
            base.Bind( uiHelper );
            var model = Helper.ObjectModel as ActionEvents;
            var actionEventsHelper = uiHelper as ActionEventsUIHelper;

            WFEx.MapControl( uiHelper, triggerTypeEnumToComboControl, typeof( GenerateTriggerTypes ), () => ( object )actionEventsHelper.Model.GenerateTriggerType );
            WFEx.MapControl<CheckBox>(uiHelper, generateAuditEventsCheckBox, () => (object)actionEventsHelper.Model.GenerateAuditEventAfterRecoverState);
            // For the placeholder, MapControl<TextBox> returns a TextBox, and its numbers are then
            // right-aligned.
            WFEx.MapControl<TextBox>(uiHelper, everyMinutesTextBox, () => (object)actionEventsHelper.Model.RunEveryMinutes).TextAlign = HorizontalAlignment.Right;
            WFEx.MapControl<TextBox>(uiHelper, everyMessagesTextBox, () => (object)actionEventsHelper.Model.RunEveryMessages).TextAlign = HorizontalAlignment.Right;
            WFEx.MapControl(uiHelper, failedSeverityCombo, typeof(Severity), () => (object)actionEventsHelper.Model.FailedSeverity);
            WFEx.MapControl(uiHelper, successSeverityCombo, typeof(Severity), () => (object)actionEventsHelper.Model.SuccessSeverity);
            WFEx.MapControl(uiHelper, WhenCheckFailsRunEveryEToR, typeof(ActionEventsRunEvery), () => (object)actionEventsHelper.Model.RunEvery);
            // The inherit row is hidden only when the parent is a FolderAllProperties that is the
            // root folder. A missing parent or any other parent type keeps the row visible.
            var showInheritButton = true;
            var parentFolder = ((IChild)model).Parent as FolderAllProperties;
            if (parentFolder != null)
            {
                showInheritButton = (!parentFolder.IsRootFolder);
            }
            // With the checkbox hidden, a true InheritFromParent would leave mainPanel disabled
            // with no way to change it, so the flag is cleared.
            if (!showInheritButton)
                if (model.InheritFromParent)
                    model.InheritFromParent = false;
            inheritCheckBox.Enabled = true ;
            inheritPanel.Visible = showInheritButton ;               
            WFEx.BindChecked( inheritCheckBox, () => (object)model.InheritFromParent, uiHelper.ModelBindingSource);

            ((INotifyPropertyChanged)model).PropertyChanged += ActionEventsUI_PropertyChanged;
            // This sets the initial state. Later changes reach mainPanel through
            // ActionEventsUI_PropertyChanged.
            mainPanel.Enabled = !model.InheritFromParent;
        }

        /// <summary>
        /// Only a change to InheritFromParent updates mainPanel. For example, ticking
        /// inheritCheckBox sets the flag to true through the binding, and mainPanel becomes
        /// disabled. Any other property name is ignored.
        /// </summary>
        private void ActionEventsUI_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var msender = sender as INotifyPropertyChanged;
            var model = Helper.ObjectModel as ActionEvents;
            try
            {
                msender.PropertyChanged -= ActionEventsUI_PropertyChanged;
                if (e.PropertyName.OR(() => model.InheritFromParent))
                {
                    mainPanel.Enabled = !model.InheritFromParent;
                }
            }
            finally
            {
                msender.PropertyChanged += ActionEventsUI_PropertyChanged;
            }
        }

        private void everyMinutesTextBox_Load(object sender, EventArgs e)
        {

        }
        


    }
}
