using System;
using System.Linq;
using System.Web.UI;

namespace EvbeDex.HyperControls
{
	/// <summary>
	/// Renders an image as specified by the current TotalSpriteControl if it has been built
	/// </summary>
	public class SpriteImage : Control
	{
		/// <summary>
        /// Gets or sets the name of the image to render from the TotalSpriteControl
		/// </summary>
		public string ImageName { get; set; }
		
		protected override void Render(HtmlTextWriter writer)
		{
			// ImageName must not be null. A name such as "Mail_Open.gif" becomes the class
			// "icon-mail-open".
			string name = ImageName.ToLowerInvariant();

			int gif = name.IndexOfInvariant(".gif");
			// Underscores become dashes only when the name has a .gif extension. Other names are
			// used lowercased but otherwise as given.
			if (gif != -1)
				name = name.Substring(0, gif).Replace("_", "-");

			writer.Write("<span class='icon icon-{0}'></span>", name);
		}
	}
}
