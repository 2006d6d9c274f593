/*
 * A CheckBoxComboBox that swallows every key-down message and passes all other messages to normal
 * preprocessing.
 */
using PresentationControls;
namespace landetro.NSM.WinForms.UIs
{
	public class NoWheelCheckBoxComboBox : CheckBoxComboBox
	{
		const int WM_KEYDOWN = 0x0100;

		public override bool PreProcessMessage(ref System.Windows.Forms.Message msg)
		{
			if (msg.Msg == WM_KEYDOWN)
			{
				return true;
			}
			else
			{
				return base.PreProcessMessage(ref msg);
			}
		}
	}
}
