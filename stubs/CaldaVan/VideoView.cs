// Stand-in for the host program's CaldaVan.WinForms.VideoView: the view that holds a camera's
// video control.
using System;
using System.Windows.Forms;

namespace CaldaVan.WinForms.VideoView
{
	public class VideoControl : UserControl
	{
		/// <summary>
		/// Passes a hover over the camera's own control on as a hover over this view.
		/// </summary>
		public void OnMouseHover(object sender, EventArgs e)
		{
			base.OnMouseHover(e);
		}
	}
}
