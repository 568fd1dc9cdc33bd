/*
 * User page view based on BaseView; its constructor only builds the XAML-defined layout.
 */
using System.Net.Http;
using QuaraTo.Base;
using FFImageLoading.Forms;
using Plugin.Media.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuaraTo
{
    public partial class QuaraToUserPage : BaseView
	{
        public QuaraToUserPage ()
		{
			InitializeComponent ();
		}
	}
}
