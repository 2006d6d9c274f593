/*
 * Gathers extension and helper methods for the WinForms monitoring UI. They cover reading SQL CE
 * columns with null defaults, hooking Click and DoubleClick callbacks, creating data bindings,
 * mapping model properties onto placeholder controls, laying out rows of IUIElement entries,
 * showing modal dialogs, and converting enums and images. The helpers mostly work independently
 * and touch outside state such as MonitoringMainPageNew.__userRightsPolicy,
 * PropertiesRoot.Instance and a UIHelper's Controls map. Layout helpers pass along a
 * List<IUIElement> and a running row index. The file also declares the interfaces these helpers
 * work with, two context key constants and two delegate types.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Drawing;
using System.Timers;

using landetro.NSM.Attributes;
using landetro.NSM.Components;
using landetro.NSM.Properties;
using landetro.NSM.Properties.RuleProperties;
using landetro.NSM.UIElements;

using landetro.NSM.Threading;
using landetro.NSM.WinForms.Commands;
using landetro.NSM.WinForms.Controls;
using landetro.NSM.Permissions;
using landetro.NSM.WinForms.Helpers;
using landetro.NSM.WinForms.Initerfaces;
using selmcrmi.Common;
using landetro.NSM.WinForms.Models;
using landetro.NSM.WinForms._MainPage;
using SR = landetro.NSM.WinForms.Properties.Resources;
using System.Data.SqlServerCe;
using System.Runtime;
using landetro.NSM.ControlWrapers;
namespace landetro.NSM
{
	using Enums;
	using Interface;
    using System.Drawing.Imaging;
    using WinForms.Properties;
    using UpgradeHandlingTool;
    using Interfaces;

	public static class WFEx
	{
        /// <summary>
        /// The helper's context key of the padding of the rows that follow (AutoDesignUI).
        /// </summary>
        public const string AM_CTX_BODY_PADDING = landetro.NSM.WinForms.Constants.ROW_PADDING_CTX_ID;

        /// <summary>
        /// Reads the named column and turns a null or DBNull value into String.Empty when T is
        /// string, or into default(T) otherwise; a NULL int column, for example, yields 0. A
        /// non-null value is unboxed straight to T, so T must match the stored type exactly, and
        /// reading an Int32 column as long throws InvalidCastException.
        /// </summary>
        public static T Cast<T>(this SqlCeDataReader reader, String name)
        {
            Object value = reader[name];
            if(value == null || value == DBNull.Value)
            {
                if (typeof(T) == typeof(String))
                {
                    value = String.Empty;
                }
                else
                {
                    value = default(T);
                }
            }
            return (T)value;
        }

        /// <summary>
        /// Forma creere senzora cu functia de selectie a locatiei in arborele de sensori.
        /// </summary>
        /// <param name="framework"></param>
        public static void CreateNewCheckWithFolder(CalvaTro.IFramework framework, Action<Guid> afterAddCallback)
        {
            // The rights policy is a static field shared with the main page, filled lazily from
            // the framework's shared objects; the "as" cast leaves it null if the shared object
            // has another type.
            if (MonitoringMainPageNew.__userRightsPolicy == null)
                MonitoringMainPageNew.__userRightsPolicy = framework.GetSharedObject("loginUserRightsPolicy") as CommonUtils.UserRightsPolicy;

            var model = new NewCheckWizardModel();
            var ui = new NewCheckWizardUIHelper(model, null);
            // On Cancel nothing is changed and the callback is not called.
            if (DialogResult.OK == ui.ShowDialog())
            {
                Guid id = ui.WizardTreeSelectorUIHelper.Model.SelectedTreeNode;
                AllProperties parentCheckFolder = PropertiesRoot.Instance.Find(id);
                AllProperties checkType = ui.SelectedAllProperties;
                // The whole PropertiesRoot is saved only when a check type was chosen, but the
                // callback below still runs with the selected folder id when none was.
                if (checkType != null)
                {
                    parentCheckFolder.AddChildren(checkType);
                    PropertiesRoot.Instance.Save();
                }
                if (afterAddCallback == null)
                    return;
                afterAddCallback(id);
            }
        }

		public static void ShowMonitoringHelp(this Control ctrl)
		{
			// Failures while loading or launching help are only logged, so the caller never sees
			// an exception.
			try
			{
				List<string> helpTopicIds = UserManual.LoadHelpTopics("MonitoringChecksTopicId", false);

				UserManual.LaunchHelp(helpTopicIds);
			}
			catch(Exception x)
			{
                NSMLog.LogException(x);
			}
		}

		public static void AddSeparatorCW_OLD_UI(this UIHelper instance, string label, List<IUIElement> list, ref int screenRow)
		{
			// The row is advanced before adding, so the separator lands on the next row and the
			// caller's counter then points at it.
			screenRow = screenRow + 1;
			// Puts the label text, turned into a LabelCW by the Object[] overload, and a separator
			// built with 1600 into one element at column 0 spanning 3 columns.
			new object[] { label, new SeparatorCW(instance, 1600) }.AddListUIElements(instance, list, screenRow, 0).ColumnSpan = 3;
		}

		public static void AddSeparatorCW(this UIHelper instance, List<IUIElement> list, ref int screenRow)
		{
			screenRow = screenRow + 1;
            // Same row advance as above, but only the separator, built with 355, spanning 30
            // columns.
            new object[] { new SeparatorCW(instance, 355) }.AddListUIElements(instance, list, screenRow, 0).ColumnSpan = 30;
		}

        /// <summary>
        /// Hooks the item's Click event by reflection and calls the callback on each click; does
        /// nothing if the item or the callback is null.
        /// </summary>
        public static void BindClick(this ToolStripItem instance, Action callback)
        {
            if (instance == null)
                return;
            if (callback == null)
                return;

            Type myType = instance.GetType();
            //Get the EventInfo object that represents the Click event
            EventInfo eventInfo = myType.GetEvent("Click");

            EventHandler handler = null;
            handler = (sender, e) =>
            {
                // The handler detaches itself while the callback runs, so a Click raised from
                // inside the callback does not re-enter it. The finally block re-attaches it even
                // if the callback throws, and exceptions are logged instead of propagating.
                eventInfo.RemoveEventHandler(sender, handler);
                try
                {
                    callback();
                }
                catch (Exception x)
                {
                    NSMLog.LogException(x);
                }
                finally
                {
                    eventInfo.AddEventHandler(sender, handler);
                }
            };
            //Add our method to the handler(delegate)
            eventInfo.AddEventHandler(instance, handler);
        }

        /// <summary>
        /// Same detach, run, log and re-attach pattern as BindClick, applied to the control's
        /// DoubleClick event.
        /// </summary>
        public static void BindDoubleClick(this Control instance, Action callback)
        {
            if (instance == null)
                return;
            if (callback == null)
                return;

            Type myType = instance.GetType();
            //Get the EventInfo object that represents the DoubleClick event
            EventInfo eventInfo = myType.GetEvent("DoubleClick");

            EventHandler handler = null;
            handler = (sender, e) =>
            {
                eventInfo.RemoveEventHandler(sender, handler);
                try
                {
                    callback();
                }
                catch (Exception x)
                {
                    NSMLog.LogException(x);
                }
                finally
                {
                    eventInfo.AddEventHandler(sender, handler);
                }
            };
            //Add our method to the handler(delegate)
            eventInfo.AddEventHandler(instance, handler);
        }

		/// <summary>
		/// Control version of the ToolStripItem BindClick, with the same self-detaching handler so
		/// nested Click events are not handled while the callback runs.
		/// </summary>
		public static void BindClick(this Control instance, Action callback)
		{
			if (instance == null)
				return;
			if (callback == null)
				return;

			Type myType = instance.GetType();
			//Get the EventInfo object that represents the Click event
			EventInfo eventInfo = myType.GetEvent("Click");

			EventHandler handler = null;
			handler = (sender, e) =>
			{
				eventInfo.RemoveEventHandler(sender, handler);
				try
				{
					callback();
				}
				catch (Exception x)
				{
					NSMLog.LogException(x);
				}
				finally
				{
					eventInfo.AddEventHandler(sender, handler);
				}
			};
			//Add our method to the handler(delegate)
			eventInfo.AddEventHandler(instance, handler);
		}

        /// <summary>
        /// Shows a modal prompt with one text box. The ref value both fills the box at start and
        /// receives its text afterwards, on Cancel as well as OK, so callers must check the
        /// returned DialogResult.
        /// </summary>
        public static DialogResult InputBox(string title, string promptText, ref string value)
        {
            using (Form form = new Form())
            using (Label label = new Label())
            using (TextBox textBox = new TextBox())
            using (Button buttonOk = new Button())
            using (Button buttonCancel = new Button())
            {
                form.Text = title;
                label.Text = promptText;
                textBox.Text = value;

                buttonOk.Text = "OK";
                buttonCancel.Text = "Cancel";
                buttonOk.DialogResult = DialogResult.OK;
                buttonCancel.DialogResult = DialogResult.Cancel;

                label.SetBounds(9, 18, 372, 13);
                textBox.SetBounds(12, 36, 372, 20);
                buttonOk.SetBounds(228, 72, 75, 23);
                buttonCancel.SetBounds(309, 72, 75, 23);

                label.AutoSize = true;
                textBox.Anchor |= AnchorStyles.Right;
                buttonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
                buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

                form.ClientSize = new Size(396, 107);
                form.Controls.AddRange(new Control[] { label, textBox, buttonOk, buttonCancel });
                // The width is set again after the controls are added so the auto-sized label's
                // right edge counts: the form is max(300, label.Right + 10) wide, e.g. a label
                // ending at 250 gives 300 and one ending at 420 gives 430.
                form.ClientSize = new Size(Math.Max(300, label.Right + 10), form.ClientSize.Height);
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = FormStartPosition.CenterScreen;
                form.MinimizeBox = false;
                form.MaximizeBox = false;
                // Enter maps to OK and Escape to Cancel through these buttons' DialogResult
                // values.
                form.AcceptButton = buttonOk;
                form.CancelButton = buttonCancel;

                DialogResult dialogResult = form.ShowDialog();
                value = textBox.Text;
                return dialogResult;
            }
        }

        /// <summary>
        /// Clears the data bindings of every component bound through this source's CurrencyManager,
        /// walking the Bindings list from the end; any exception is logged with its message only.
        /// </summary>
        public static void QuickClear(this BindingSource bindingSource)
        {
            try
            {
                CurrencyManager currencyManager = bindingSource.CurrencyManager;
                for (int i = currencyManager.Bindings.Count - 1; i >= 0; i--)
                {
                    // Clearing one component's DataBindings can remove several entries from
                    // Bindings at once, so the index may already lie past the end and is skipped.
                    if (i >= currencyManager.Bindings.Count)
                        continue;
                    Binding binding = currencyManager.Bindings[i];
                    binding.BindableComponent.DataBindings.Clear();

                }
            }
            catch(Exception x)
            {
                NSMLog.LogError("WFEx.QuickClear: " + x.Message);
            }
        }

        /// <summary>
        /// Binds Checked to the model member named by the expression; BindText and BindEnabled
        /// below do the same for Text and Enabled.
        /// </summary>
        public static void BindChecked(this CheckBox ctrl, Expression<Func<object>> propertyExpression, BindingSource bindingSource)
        {
            ctrl.BindControl(() => ctrl.Checked, propertyExpression, bindingSource);
        }

        public static void BindText(this Control ctrl, Expression<Func<object>> propertyExpression, BindingSource bindingSource)
        {
            ctrl.BindControl(() => ctrl.Text, propertyExpression, bindingSource);
        }

        public static void BindEnabled(this Control ctrl, Expression<Func<object>> propertyExpression, BindingSource bindingSource)
        {
            ctrl.BindControl(() => ctrl.Enabled, propertyExpression, bindingSource);
        }

        

        public static DialogResult ShowDialog(this NewCheckWizardUIHelper wizardUI)
        {
            // The wizard's universal control instance is treated as a Form and shown modally; the
            // result tells the caller whether OK was pressed.
            var wizard = wizardUI.GetUI().UniversalControl.ControlInstance as Form;
            return wizard.ShowDialog();
        }

        /// <summary>
        /// Picks the control property to bind from the exact type T: Text for WatermarkTextBox and
        /// TextBox, SelectedValue for ComboBox and ListBox, Checked for CheckBox. Any other T,
        /// subclasses included, throws once a model expression is given.
        /// </summary>
        public static T MapControl<T>(this UIHelper helper, ControlPlaceHolder control, Expression<Func<Object>> modelProperty = null) where T : Control, new()
        {
            Type ctrlType = typeof(T);

            String ctrlControlPropName = String.Empty;

            bool isControlPropertyExpression = (modelProperty != null);

            if (isControlPropertyExpression)
            {
                if (ctrlType == typeof(WatermarkTextBox))
                {
                    ctrlControlPropName = "Text";
                }
                else if (ctrlType == typeof(TextBox))
                {
                    ctrlControlPropName = "Text";
                }
                else if (ctrlType == typeof(ComboBox))
                {
                    ctrlControlPropName = "SelectedValue";
                }
                else if (ctrlType == typeof(ListBox))
                {
                    ctrlControlPropName = "SelectedValue";
                }
                else if (ctrlType == typeof(CheckBox))
                {
                    ctrlControlPropName = "Checked";
                    // Check box placeholders are fixed at 16 by 16 before initialisation.
                    control.Size = new Size(16, 16);
                }
                else
                {
                    throw new Exception("Not implemneted exception");
                }

            }

            var byPropName = Ex.N(modelProperty);
            // The placeholder is stored in the helper's Controls map under the name Ex.N gives for
            // the model expression, replacing any control already mapped to that name; Init then
            // builds and returns the real control.
            helper.Controls[byPropName] = control;
            return control.Init<T>(helper, modelProperty, ctrlControlPropName);
        }

        public static EnumToComboControl MapControl(this UIHelper helper, EnumToComboControl control, Type enumType,
                                                    Expression<Func<Object>> modelProperty)
        {
            String byPropName = Ex.N(modelProperty);
            helper.Controls[byPropName] = control;
            // Registers the enum combo under the model member's name and initialises it with the
            // enum type. The model is passed only if it implements INotifyPropertyChanged,
            // otherwise null.
            control.Init(enumType, helper.ObjectModel as INotifyPropertyChanged, modelProperty);
            return control;
        }

        public static EnumToRadioControl MapControl(this UIHelper helper, EnumToRadioControl control, Type enumType,
                                                    Expression<Func<Object>> modelProperty)
        {
            String byPropName = Ex.N(modelProperty);
            helper.Controls[byPropName] = control;
            // Same registration and initialisation as the combo overload, for the radio button
            // control.
            control.Init(enumType, helper.ObjectModel as INotifyPropertyChanged, modelProperty);
            return control;
        }
        
        /// <summary>
        /// Adds one binding using the names taken from both expressions. Formatting is disabled,
        /// and OnPropertyChanged writes to the source as soon as the control property changes
        /// rather than on validation.
        /// </summary>
        private static void BindControl(this Control ctrl, Expression<Func<Object>> ctrlExpresion, Expression<Func<Object>> propertyExpression, BindingSource bindingSource)
        {
            string byPropName = Ex.N(propertyExpression);
            String ctrlProp = Ex.N(ctrlExpresion);
            ctrl.DataBindings.Add(ctrlProp, bindingSource, byPropName, false, DataSourceUpdateMode.OnPropertyChanged);
        }

		public static DialogResult ShowOKCancelForm(this UIHelper uiHelper, IWin32Window owner, int fixedWidth = 416, int fixedHeight = 436)
		{
			// GetUI's result is used only if it is a UserControl; otherwise null is passed to the
			// form.
			var ui = uiHelper.GetUI();
			var uiControl = ui as UserControl;
			
			// The form is disposed as soon as the modal loop ends, so callers read results from
			// the model, not from the form.
			using(OKCancelForm frm = new OKCancelForm(uiHelper, uiControl, new System.Drawing.Size(fixedWidth, fixedHeight)))
			{
				return frm.ShowDialog(owner);
			}
		}
		
		public static DialogResult ShowTabForm(this UIHelper uiHelper, string tabPageCaption, int fixedWidth = 416, int fixedHeight = 519, string formText = null)
		{
			var ui = uiHelper.GetUI();
			var icon = uiHelper.ModelIcon;
			var uiControl = ui as UserControl;

			// Unlike ShowOKCancelForm, this adds the helper's model icon and a tab caption and
			// shows the dialog without an owner window.
			using(OKCancelForm frm = new OKCancelForm(uiHelper, uiControl, icon, tabPageCaption, new System.Drawing.Size(fixedWidth, fixedHeight), formText))
			{
				return frm.ShowDialog();
			}
		}

		#region Other extension staff
		/// <summary>
		/// Looks up a key under a lock on the dictionary's SyncRoot, so callers sharing the
		/// dictionary must lock the same object. A stored value is cast to T and throws if its type
		/// differs. When the key is missing, defaultValue is returned, and also stored if
		/// addToResource is true.
		/// </summary>
		public static T GetValue<T>(this Dictionary<string, object> instance, string key, T defaultValue = default(T), bool addToResource = false)
		{
			lock (((ICollection)instance).SyncRoot)
			{
				if (instance.ContainsKey(key))
					return (T)instance[key];
				if (addToResource)
					instance[key] = defaultValue;
			}
			return defaultValue;
		}
		#endregion

		/// <summary>
		/// Creates the UI helper whose model type matches the type of the instance.
		/// </summary>
		/// <param name="instance"></param>
		/// <returns></returns>
        public static UIHelper GetUIHelper(this BaseClass instance)
		{
			if (instance == null)
				return null;
			var type = instance.GetType();
			//Universal and best way to register new UIDialogs.
			Assembly assembly = Assembly.GetExecutingAssembly();
			// Scans every type of this assembly on each call; the first concrete UIHelper subclass
			// whose direct base is generic with the instance's exact runtime type as first
			// argument wins.
			foreach (Type helperType in assembly.GetTypes())
			{
				if (helperType.IsAbstract)
					continue;
				if (!typeof(UIHelper).IsAssignableFrom(helperType))
					continue;
				var helperBaseType = helperType.BaseType;
				if (!helperBaseType.IsGenericType)
					continue;
				var helperModelType = helperBaseType.GetGenericArguments()[0];
				// The match is exact, so a helper for a base model type is not chosen for a
				// derived model.
				if (helperModelType != type)
					continue;
				// The helper is created through a constructor taking the model instance.
				return Activator.CreateInstance(helperType, instance) as UIHelper;
			}
            // Fallback when no typed helper matches: any model implementing ICheckAllProperties
            // gets the general check properties helper; other types give null.
            if (typeof(ICheckAllProperties).IsAssignableFrom(type))
            {
                return new landetro.NSM.WinForms.Helpers.CheckAllPropertiesUIHelper(instance.As<ICheckAllProperties>());
            }

            return null;
		}
        #region MyRegion
        /// <summary>
        /// Convert enum to EnumItems.
        /// </summary>
        /// <param name="enumType"></param>
        /// <returns></returns>
        public static EnumItem[] ToEnumItems(Type enumType)
        {
            // Returns null when the type is not an enum.
            Type etype = typeof(System.Enum);
            if (!etype.IsAssignableFrom(enumType))
                return null;
            
            List<EnumItem> list = new List<EnumItem>();
            foreach (FieldInfo fieldInfo in enumType.GetFields())
            {
                String enumName = fieldInfo.Name;
                // GetFields also returns the enum's hidden value field, which carries SpecialName
                // and is skipped so only declared members remain.
                Boolean isSpecialName = (fieldInfo.Attributes & FieldAttributes.SpecialName) == FieldAttributes.SpecialName;
                if (isSpecialName)
                    continue;
                // Values are converted to Int32, so the enum's underlying values must fit that
                // cast.
                Int32 value = (Int32)Enum.Parse(enumType, enumName);
                String enumDescription = enumName;
                FDAttribute fdAttribute = fieldInfo.FindFirstAttribute<FDAttribute>();
                if (fdAttribute != null)
                    enumDescription = fdAttribute.GetDescription(enumType, fieldInfo);
                Int32 order = value;
                var item = new EnumItem()
                {
                    Value = value,
                    Display = enumDescription,
                    Order = order,
                };
                // Items are inserted at the front, which reverses reflection order before the sort
                // below.
                list.Insert(0, item);
            }
            {
                // Without an OrderAttribute, items sort by value descending. For values A=0, B=1,
                // C=2 the default gives C, B, A, while ReverseSort false gives A, B, C. List.Sort
                // is not stable, so members sharing a value may appear in either order.
                bool reverseOrder = true;
                OrderAttribute orderAttribute = enumType.FindFirstAttribute<OrderAttribute>();
                if (orderAttribute != null)
                    reverseOrder = orderAttribute.ReverseSort;
                if (reverseOrder)
                {
                    Comparison<EnumItem> comparison = new Comparison<EnumItem>((x, y) => (x.Order == y.Order) ? 0 : (x.Order >= y.Order ? -1 : 1));

                    list.Sort(comparison);
                }
                else
                {
                    Comparison<EnumItem> comparison = new Comparison<EnumItem>((x, y) => (x.Order == y.Order) ? 0 : (x.Order >= y.Order ? 1 : -1));

                    list.Sort(comparison);
                }

                return list.ToArray();
            }
        }
        #endregion

        #region IUIElements affilation
        /// <summary>
        /// Returns one more than the largest Row, at least 1, so an empty list gives 1 and rows 0
        /// and 2 give 3; RowSpan is not counted. GetColumnCount does the same with Column.
        /// </summary>
        public static int GetRowCount(this List<IUIElement> instance)
        {
            int result = 1;
            foreach (IUIElement item in instance)
            {
                result = Math.Max(result, item.Row + 1);
            }
            return result;
        }

        public static int GetColumnCount(this List<IUIElement> instance)
        {
            int result = 1;
            foreach (IUIElement item in instance)
            {
                result = Math.Max(result, item.Column + 1);
            }
            return result;
        }

        #region object is IUIControl, string, Size
        /// <summary>
        /// Converts mixed items into controls: IUIControl items pass through, checked first, and
        /// strings become LabelCW labels. Any other type throws NotSupportedException naming it,
        /// and all the controls are then wrapped into one UIElement.
        /// </summary>
        public static IUIElement AddListUIElements(this Object[] instance, UIHelper uiHelper, List<IUIElement> list, int row, int column = 0)
        {
            List<IUIControl> ctrls = new List<IUIControl>();
            foreach (var item in instance)
            {
                {
                    var ctrlWrapper = item as IUIControl;
                    if (ctrlWrapper != null)
                    {
                        ctrls.Add(ctrlWrapper);
                        continue;
                    }
                }
                {
                    var text = item as string;
                    if (text != null)
                    {
                        var ctrlWrapper = new LabelCW(uiHelper, text);
                        ctrls.Add(ctrlWrapper);
                        continue;
                    }
                }
                Type type = item.GetType();
                throw new NotSupportedException(type.FullName);
            }
            return ctrls.ToArray().AddListUIElements(uiHelper, list, row, column);
        }
        #endregion
        #region IUIControl[], IUIControl, string
        public static IUIElement AddListUIElements(this IUIControl[] instance, UIHelper uiHelper, List<IUIElement> list, int row, int column = 0)
        {
            // Every overload ends here: one UIElement holding all the controls at the given row
            // and column is appended to the list and returned, so callers can set spans on it.
            IUIElement result = new WinForms.ControlWrapers.UIElement(uiHelper, instance, row, column);
            list.Add(result);
            return result;
        }

        public static IUIElement AddListUIElements(this IUIControl instance, UIHelper uiHelper, List<IUIElement> list, int row, int column = 0)
        {
            return new IUIControl[] { instance }.AddListUIElements(uiHelper, list, row, column);
        }
        
        public static IUIElement AddListUIElements(this String instance, UIHelper uiHelper, List<IUIElement> list, int row, int column = 0)
        {
            IUIControl ctrl = new LabelCW(uiHelper, instance);
            return ctrl.AddListUIElements(uiHelper, list, row, column);
        }

        // The same, called on the helper: this.AddListUIElements(item, list, row).
        public static IUIElement AddListUIElements(this UIHelper uiHelper, Object[] instance, List<IUIElement> list, int row, int column = 0)
        {
            return instance.AddListUIElements(uiHelper, list, row, column);
        }

        public static IUIElement AddListUIElements(this UIHelper uiHelper, IUIControl instance, List<IUIElement> list, int row, int column = 0)
        {
            return instance.AddListUIElements(uiHelper, list, row, column);
        }

        public static IUIElement AddListUIElements(this UIHelper uiHelper, String instance, List<IUIElement> list, int row, int column = 0)
        {
            return instance.AddListUIElements(uiHelper, list, row, column);
        }
        #endregion

        #endregion


        #region Image processing

        /// <summary>
        /// Copies the image into a new Bitmap and builds the icon from that bitmap's HICON.
        /// </summary>
        public static System.Drawing.Icon ToIcon(this Image instance)
        {
            Bitmap bitmapIcon = new Bitmap(instance);
            return System.Drawing.Icon.FromHandle(bitmapIcon.GetHicon());
        }

        public static Bitmap MakeGray(this Image image)
        {
            Bitmap bmp = new Bitmap(image);
            // Each output channel receives the same weighted sum 0.30R + 0.59G + 0.11B, so R, G
            // and B come out equal; pure red (255, 0, 0) becomes about 76 in all three. The
            // identity fourth row keeps alpha.
            float[][] colorMatrixElements = {
               new float[] {0.30f, 0.30f, 0.30f, 0, 0},
               new float[] {0.59f, 0.59f, 0.59f, 0, 0},
               new float[] {0.11f, 0.11f, 0.11f, 0, 0},
               new float[] {0,        0,        0,        1, 0},
               new float[] {0,        0,        0,        0, 1}
          };

            ColorMatrix colorMatrix = new ColorMatrix(colorMatrixElements);
            using (Graphics g = Graphics.FromImage(bmp))
            using (ImageAttributes attributes = new ImageAttributes())
            {
                attributes.SetColorMatrix(colorMatrix);
                // The original image is redrawn over the copy through the matrix, so the result
                // keeps the source size.
                g.DrawImage(image, new Rectangle(0, 0, image.Width, image.Height),
                            0, 0, image.Width, image.Height,
                            GraphicsUnit.Pixel, attributes);
            }
            return bmp;
        }

        /// <summary>Resize the bitmap</summary>
        /// <param name="instance">Bitmap that will be resized</param>
        /// <param name="nWidth">Width of resized bitmap</param>
        /// <param name="nHeight">Height of resized bitmap</param>
        /// <returns>Resized bitmap</returns>
        public static Bitmap ResizeBitmap(this Bitmap instance, int nWidth, int nHeight)
        {
            // The image is stretched to exactly nWidth by nHeight without keeping the aspect
            // ratio; the caller owns the returned bitmap and the source is left unchanged.
            Bitmap result = new Bitmap(nWidth, nHeight);
            using (Graphics destination = Graphics.FromImage(result))
            {
                destination.DrawImage(instance, 0, 0, nWidth, nHeight);
            }
            return result;
        }
        #endregion  Image processing

        #region PresentationControls.CheckBoxComboBox

        /// <summary>
        /// Builds a filter line from the checked items of the combo, starting at index 1 so item 0
        /// is never read.
        /// </summary>
        public static selmcrmi.FilteringConfig.FilterLine AddFilterLine(this PresentationControls.CheckBoxComboBox combo, string fieldName, List<selmcrmi.FilteringConfig.FilterLine> toList, 
            selmcrmi.FilteringConfig.FieldOperator fieldOperator = selmcrmi.FilteringConfig.FieldOperator.EqualTo)
        {
            selmcrmi.FilteringConfig.FilterLine filterLine = new selmcrmi.FilteringConfig.FilterLine();
            if (filterLine.ListValue == null)
            {
                filterLine.ListValue = new List<String>();
            }
            for (int j = 1; j < combo.CheckBoxItems.Count; j++)
            {
                PresentationControls.CheckBoxComboBoxItem checkComboItem = combo.CheckBoxItems[j];
                if (checkComboItem.Checked)
                {
                    filterLine.ListValue.Add(checkComboItem.Text);
                }
            }
            // With nothing checked, the bare line is returned without a field name and is not
            // added to toList.
            if (filterLine.ListValue.Count == 0) { return filterLine; }


            filterLine.FieldName = fieldName;
            filterLine.OpenedBracketsCount = 1;
            filterLine.ClosedBracketsCount = 1;
            filterLine.LineLinkOperator = selmcrmi.FilteringConfig.LineLinkOperator.And;
            // A single value uses the given operator, and Like adds "*" after it: checking "Disk"
            // with Like gives "Disk*". Several values switch to In and are kept only in ListValue.
            if (filterLine.ListValue.Count == 1)
            {
                filterLine.FieldOperator = fieldOperator;
                filterLine.StringValue = filterLine.ListValue[0];
                if (filterLine.FieldOperator == selmcrmi.FilteringConfig.FieldOperator.Like)
                    filterLine.StringValue = filterLine.StringValue + "*";
            }
            else
            {
                filterLine.FieldOperator = selmcrmi.FilteringConfig.FieldOperator.In;
            }
            // The line is added to toList only in this path, wrapped in one pair of brackets and
            // joined with And.
            toList.Add(filterLine);
            return filterLine;
        }
        #endregion PresentationControls.CheckBoxComboBox

    
    }
}
namespace landetro.NSM.WinForms.Helpers
{
    public delegate Object GetObjectHandler();
}


namespace landetro.NSM
{
    namespace WinForms
    {
        public static class Constants
        {
            /// <summary>
            /// Context key strings; the row key is also exposed as WFEx.AM_CTX_BODY_PADDING.
            /// </summary>
            public const string ROW_PADDING_CTX_ID = "3CFE67DD-5200-4E5B-B53D-F35A4E87834D";
            public const string CELL_PADDING_CTX_ID = "4BB41477-66F4-49E9-9421-3136C242BFE5";
        }
    }

    namespace WinForms
    {
        namespace Commands
        {
            public delegate void CommandEndCallbackHandler(bool performed, Object args);
        }
    }
}

namespace landetro.NSM.WinForms.Initerfaces
{
    using Interface;
	/// <summary>
	/// Describes one cell of the generated layout holding one or more controls. Row and Column
	/// drive GetRowCount and GetColumnCount, and ColumnSpan is set by the separator helpers.
	/// </summary>
	public interface IUIElement
    {
        IUIControl[] ControlsWrapper { get; }
        int Row { get; }
        int Column { get; }
		int ColumnSpan { get; set; }
        int RowSpan { get; set; }
        Control Control { get; }
        /// <summary>
        /// If bindingSource is null then BindingSource must be taken from UIHelper.ObjectModel
        /// </summary>
        void Bind(Object bindingSource);
        void AssignTooltip(System.Windows.Forms.ToolTip toolTip);
    }
}

namespace landetro.NSM.Interface
{
    using Helpers;
    using System;
    using System.Linq.Expressions;

    /// <summary>
    /// Wraps one control; AddListUIElements collects these, as labels or given controls, into
    /// IUIElement cells.
    /// </summary>
    public interface IUIControl
    {
        Control TheControl { get; }
        Control BoxControl { get; }
        String PropertyName { get; }
        String BindingPropertyName { get; }
        void AssignTooltip(ToolTip toolTip);
    }

    public interface IUIControlHolder : IUIControl
    {
        landetro.NSM.Interfaces.IUniversalControl Init(UIHelper uiHelper, Expression<Func<Object>> propertyExpression);
    }

    /// <summary>
    /// Adds Bind to IUIControl for wrappers that take a binding source.
    /// </summary>
    public interface IUIControlWrapper : IUIControl
    {
        /// <summary>
        /// To set a BindingSource
        /// </summary>
        /// <param name="bindingSource"></param>
        void Bind(Object bindingSource);
    }
}

namespace landetro.NSM.Interfaces
{
    using landetro.NSM.WinForms.Helpers;
    /// <summary>
    /// WFEx.ShowDialog reaches the wizard form through UniversalControl, and the dialog helpers
    /// call GetUI on UIHelper to get the UI they show.
    /// </summary>
    public interface IUI
    {
        UIHelper Helper { get; }
        Object ObjectModel { get; }
        void Init(UIHelper model);
        IUniversalControl UniversalControl { get; }
    }
}

namespace landetro.NSM.WinForms._MainPage
{
    /// <summary>
    /// Exposes the monitoring main page to whichever component implements it.
    /// </summary>
    public interface IMainPageProvider
    {
        MonitoringMainPageNew MainPage { get; }
    }
        
}
