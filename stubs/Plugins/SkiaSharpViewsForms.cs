// Stand-in for the SkiaSharp.Views.Forms package: the shared code only imports its namespace, so it
// holds one empty canvas view.
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
	/// <summary>
	/// A view SkiaSharp would draw on; here it draws nothing.
	/// </summary>
	public class SKCanvasView : View
	{
	}
}
