// Stand-in for the FFImageLoading (Xamarin.FFImageLoading.Forms, .Transformations, .Svg.Forms) packages:
// CachedImage is a plain Xamarin.Forms view that holds its settings as bindable properties; nothing
// is downloaded, cached or drawn.
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace FFImageLoading.Work
{
	/// <summary>
	/// A change applied to an image after loading.
	/// </summary>
	public interface ITransformation
	{
	}
}

namespace FFImageLoading.Transformations
{
	using FFImageLoading.Work;

	/// <summary>
	/// Cuts the image to a circle with an optional border.
	/// </summary>
	public class CircleTransformation : ITransformation
	{
		/// <summary>Border colour as a hex string.</summary>
		public string BorderHexColor { get; set; }
		/// <summary>Border width.</summary>
		public double BorderSize { get; set; }
	}
}

namespace FFImageLoading.Forms
{
	using FFImageLoading.Work;

	/// <summary>
	/// An image view whose settings XAML and code can set.
	/// </summary>
	public class CachedImage : View
	{
		/// <summary>Bindable property for Source.</summary>
		public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(CachedImage));
		/// <summary>Bindable property for Aspect.</summary>
		public static readonly BindableProperty AspectProperty = BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(CachedImage), Aspect.AspectFit);
		/// <summary>Bindable property for CacheDuration.</summary>
		public static readonly BindableProperty CacheDurationProperty = BindableProperty.Create(nameof(CacheDuration), typeof(TimeSpan?), typeof(CachedImage));
		/// <summary>Bindable property for DownsampleHeight.</summary>
		public static readonly BindableProperty DownsampleHeightProperty = BindableProperty.Create(nameof(DownsampleHeight), typeof(double), typeof(CachedImage), 0d);
		/// <summary>Bindable property for DownsampleToViewSize.</summary>
		public static readonly BindableProperty DownsampleToViewSizeProperty = BindableProperty.Create(nameof(DownsampleToViewSize), typeof(bool), typeof(CachedImage), false);
		/// <summary>Bindable property for BitmapOptimizations.</summary>
		public static readonly BindableProperty BitmapOptimizationsProperty = BindableProperty.Create(nameof(BitmapOptimizations), typeof(bool?), typeof(CachedImage));
		/// <summary>Bindable property for RetryCount.</summary>
		public static readonly BindableProperty RetryCountProperty = BindableProperty.Create(nameof(RetryCount), typeof(int), typeof(CachedImage), 0);
		/// <summary>Bindable property for RetryDelay.</summary>
		public static readonly BindableProperty RetryDelayProperty = BindableProperty.Create(nameof(RetryDelay), typeof(int), typeof(CachedImage), 250);
		/// <summary>Bindable property for Transformations.</summary>
		public static readonly BindableProperty TransformationsProperty = BindableProperty.Create(nameof(Transformations), typeof(List<ITransformation>), typeof(CachedImage), defaultValueCreator: b => new List<ITransformation>());

		/// <summary>The image to show.</summary>
		public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
		/// <summary>How the image fills the view.</summary>
		public Aspect Aspect { get => (Aspect)GetValue(AspectProperty); set => SetValue(AspectProperty, value); }
		/// <summary>How long a downloaded image stays cached.</summary>
		public TimeSpan? CacheDuration { get => (TimeSpan?)GetValue(CacheDurationProperty); set => SetValue(CacheDurationProperty, value); }
		/// <summary>Height the image is decoded at.</summary>
		public double DownsampleHeight { get => (double)GetValue(DownsampleHeightProperty); set => SetValue(DownsampleHeightProperty, value); }
		/// <summary>Whether the image is decoded at the view's size.</summary>
		public bool DownsampleToViewSize { get => (bool)GetValue(DownsampleToViewSizeProperty); set => SetValue(DownsampleToViewSizeProperty, value); }
		/// <summary>Whether smaller bitmap formats are used.</summary>
		public bool? BitmapOptimizations { get => (bool?)GetValue(BitmapOptimizationsProperty); set => SetValue(BitmapOptimizationsProperty, value); }
		/// <summary>How often a failed load is retried.</summary>
		public int RetryCount { get => (int)GetValue(RetryCountProperty); set => SetValue(RetryCountProperty, value); }
		/// <summary>Milliseconds between retries.</summary>
		public int RetryDelay { get => (int)GetValue(RetryDelayProperty); set => SetValue(RetryDelayProperty, value); }
		/// <summary>Changes applied after loading.</summary>
		public List<ITransformation> Transformations { get => (List<ITransformation>)GetValue(TransformationsProperty); set => SetValue(TransformationsProperty, value); }
	}
}

namespace FFImageLoading.Svg.Forms
{
	/// <summary>
	/// A CachedImage for SVG sources.
	/// </summary>
	public class SvgCachedImage : FFImageLoading.Forms.CachedImage
	{
	}
}
