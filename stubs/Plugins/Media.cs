// Stand-in for the Plugin.Media package: the phone's camera and gallery. A photo taken or picked is the
// picture file named by the QUARATO_PHOTO environment variable; when it is unset the user cancelled (null).
using System;
using System.IO;
using System.Threading.Tasks;

namespace Plugin.Media.Abstractions
{
	/// <summary>
	/// A photo or video handed back by the camera or the gallery.
	/// </summary>
	public class MediaFile
	{
		/// <summary>
		/// Wraps the file at path.
		/// </summary>
		public MediaFile(string path)
		{
			Path = path;
		}

		/// <summary>
		/// Full path of the file.
		/// </summary>
		public string Path { get; }

		/// <summary>
		/// Opens a new stream on the file.
		/// </summary>
		public Stream GetStream()
		{
			return File.OpenRead(Path);
		}
	}

	/// <summary>
	/// Which camera to open.
	/// </summary>
	public enum CameraDevice
	{
		/// <summary>The front camera.</summary>
		Front
	}

	/// <summary>
	/// How the photo is sized.
	/// </summary>
	public enum PhotoSize
	{
		/// <summary>Longest side at most MaxWidthHeight.</summary>
		MaxWidthHeight
	}

	/// <summary>
	/// Options for taking a photo.
	/// </summary>
	public class StoreCameraMediaOptions
	{
		/// <summary>Camera to open.</summary>
		public CameraDevice DefaultCamera { get; set; }
		/// <summary>Largest side in pixels.</summary>
		public int? MaxWidthHeight { get; set; }
		/// <summary>How the photo is sized.</summary>
		public PhotoSize PhotoSize { get; set; }
		/// <summary>JPEG quality, 0-100.</summary>
		public int CompressionQuality { get; set; } = 100;
	}

	/// <summary>
	/// Options for picking a photo.
	/// </summary>
	public class PickMediaOptions
	{
		/// <summary>Largest side in pixels.</summary>
		public int? MaxWidthHeight { get; set; }
		/// <summary>How the photo is sized.</summary>
		public PhotoSize PhotoSize { get; set; }
		/// <summary>JPEG quality, 0-100.</summary>
		public int CompressionQuality { get; set; } = 100;
	}
}

namespace Plugin.Media
{
	using Plugin.Media.Abstractions;

	/// <summary>
	/// Gives the media service.
	/// </summary>
	public static class CrossMedia
	{
		/// <summary>
		/// The one instance the app uses.
		/// </summary>
		public static MediaImplementation Current { get; } = new MediaImplementation();
	}

	/// <summary>
	/// The camera and gallery.
	/// </summary>
	public class MediaImplementation
	{
		/// <summary>Prepares the service.</summary>
		public Task<bool> Initialize()
		{
			return Task.FromResult(true);
		}

		/// <summary>Whether a camera is present.</summary>
		public bool IsCameraAvailable => true;

		/// <summary>Whether photos can be picked.</summary>
		public bool IsPickPhotoSupported => true;

		/// <summary>Whether videos can be taken.</summary>
		public bool IsTakeVideoSupported => true;

		/// <summary>Takes a photo: the QUARATO_PHOTO file, or null when cancelled.</summary>
		public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
		{
			return Task.FromResult(Photo());
		}

		/// <summary>Picks a photo: the QUARATO_PHOTO file, or null when cancelled.</summary>
		public Task<MediaFile> PickPhotoAsync(PickMediaOptions options)
		{
			return Task.FromResult(Photo());
		}

		/// <summary>Picks a video; none is ever chosen, so null (cancelled).</summary>
		public Task<MediaFile> PickVideoAsync()
		{
			return Task.FromResult<MediaFile>(null);
		}

		static MediaFile Photo()
		{
			var path = Environment.GetEnvironmentVariable("QUARATO_PHOTO");
			return string.IsNullOrEmpty(path) ? null : new MediaFile(System.IO.Path.GetFullPath(path));
		}
	}
}
