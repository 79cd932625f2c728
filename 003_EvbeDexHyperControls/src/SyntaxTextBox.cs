/*
 * Defines a multi-line text setting for editing code or markup that spans two columns and is
 * followed by a new line. It also defines a property bag whose public fields default to html
 * keywords and Normal display.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Script.Serialization;
using EvbeDex.Common;
using EvbeDex.Common.XSS;

namespace EvbeDex.HyperControls
{
	/// <summary>
	/// Defaulte Properties For this Control
	/// </summary>
	public class SyntaxControlProperties
	{
		public SyntaxControlProperties()
		{

		}

		public string syntaxEditor;
		public string keywordType = "html";
		public string editorDisplay="Normal";
		public string hiddenFieldId;
	}

	#region Syntax TextBox

	public class SyntaxTextBox : TextSetting
	{
		public string DefaultText { get; set; }
		public bool ColorMatch { get; set; }
		public string Keywords { get; set; }
		
		public SyntaxTextBox()
			: base()
		{
			// Each instance starts with the same ID, so a container holding more than one must
			// give each a distinct ID.
			ID = "txaSyntax";
			TextMode = TextBoxMode.MultiLine;
			DefaultText = "";
			ColumnSpan = 2;
			AddNewLine = true;
		}
	}

	#endregion
}
