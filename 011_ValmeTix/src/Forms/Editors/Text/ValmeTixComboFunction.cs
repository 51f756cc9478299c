/*
 * Combo box locked to DropDownList, so items can only be chosen from the list, not typed.
 */
using System.Windows.Forms;

namespace ValmeTix.Forms.Editors.Text
{
	public class ValmeTixComboFunction : ComboBox
	{
		#region Constructors

		public ValmeTixComboFunction()
		{
			this.DropDownStyle = ComboBoxStyle.DropDownList;
		}
		#endregion
	}
}
