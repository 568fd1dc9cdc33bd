/*
 * Camera page view based on BaseView whose constructor only builds its XAML layout.
 */
using QuaraTo.Base;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuaraTo
{
    public partial class CameraPage : BaseView
    {
        public CameraPage()
        {
            InitializeComponent();
        }
    }
}
