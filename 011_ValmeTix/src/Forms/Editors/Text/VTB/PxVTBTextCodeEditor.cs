/*
 * Code editor control whose inner editor is a PxVTBTextEditor, made by the factory the base
 * constructor calls; SelectCode and UpdateBookmarks are empty hooks.
 */
namespace ValmeTix.Forms.Editors.Text.VTB
{
	public partial class PxVTBTextCodeEditor : ValmeTixBaseTextCodeEditor
	{
		#region Constructors

		public PxVTBTextCodeEditor()
		{
			InitializeComponent();
		}

		#endregion

		protected override ValmeTixBaseTextEditor CreateTextEditor()
		{
			return new PxVTBTextEditor();
		}

		public virtual void SelectCode(int line, string token)
		{
		}

		public virtual void UpdateBookmarks()
		{
		}
	}
}
