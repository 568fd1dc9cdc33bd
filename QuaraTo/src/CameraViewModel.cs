/*
 * Drives a modal page where the user takes a front-camera photo or picks one from the gallery,
 * previews it and confirms it. TakePictureCommand and SelectPictureCommand both run
 * GetPictureAsync, which checks device support and permissions, captures or picks a photo capped
 * at 400 pixels and enables the Use button. When FixOrientation is set, it also redraws the image
 * upright with SkiaSharp into ImageSource. UsePictureCommand then completes TaskCompletionSource
 * with the file and the orientation flag, so whoever opens the page must assign that source first.
 * Video picking runs a separate path that only reports the file size in VideoInfo.
 */
using QuaraTo.Base;
using Plugin.Media.Abstractions;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.IO;
using Plugin.Permissions.Abstractions;
using Plugin.Media;
using SkiaSharp;

namespace QuaraTo
{
    [ViewType(typeof(CameraPage))]
    public class CameraViewModel : ViewModel
    {
        readonly TaskScheduler _scheduler = TaskScheduler.FromCurrentSynchronizationContext();
        /// <summary>
        /// Completed only by ExecuteUsePictureCommand through TrySetResult, so a second tap on Use
        /// leaves the first result in place instead of throwing.
        /// </summary>
        public TaskCompletionSource<AvatarFromDevice> TaskCompletionSource { get; set; }

        /// <summary>
        /// Most recent file returned by the camera, gallery or video picker; FixPictureOrientation
        /// reads it, and SelectVideo also overwrites it.
        /// </summary>
        MediaFile _selectedFile;
        /// <summary>
        /// The photo handed back to the caller; assigned only after GetPictureAsync receives a
        /// non-null file.
        /// </summary>
        public MediaFile PictureMediaFile { get; set; }

        /// <summary>
        /// Kept between calls so the previous image can be disposed before a new one replaces it.
        /// </summary>
        SKImage _rotatedImage;

        public CameraViewModel()
        {
        }

        /// <summary>
        /// CanUsePicture and CanUsePictureOpacity change together: false with 0.3 while no picture
        /// is ready, true with 1 once one is.
        /// </summary>
        bool _canUsePicture;
        public bool CanUsePicture {
            get => _canUsePicture;
            set => SetProperty(ref _canUsePicture, value);
        }

        double _canUsePictureOpacity;
        public double CanUsePictureOpacity
        {
            get => _canUsePictureOpacity;
            set => SetProperty(ref _canUsePictureOpacity, value);
        }

        ImageSource _imageSource;
        public ImageSource ImageSource
        {
            get => _imageSource;
            set => SetProperty(ref _imageSource, value);
        }

        string _videoInfo;
        public string VideoInfo
        {
            get => _videoInfo;
            set => SetProperty(ref _videoInfo, value);
        }

        Command _takePictureCommand;
        /// <summary>
        /// Each command is built on first read and cached in its field; every can-execute delegate
        /// returns true, so none of the buttons is disabled through its command.
        /// </summary>
        public Command TakePictureCommand => _takePictureCommand ?? (_takePictureCommand = new Command(
                                                 async () => await TakePicture(), () => true));

        Command _selectPictureCommand;
        public Command SelectVideoCommand => _selectVideoCommand ?? (_selectVideoCommand = new Command(
                                                 async () => await SelectVideo(), () => true));

        Command _selectVideoCommand;
        public Command SelectPictureCommand => _selectPictureCommand ?? (_selectPictureCommand = new Command(
                                                 async () => await SelectPicture(), () => true));

        Command _cancelCommand;
        public Command CancelCommand => _cancelCommand ?? (_cancelCommand = new Command(
                                                 async () => await Navigation.PopModalAsync(true), () => true));

        Command _usePictureCommand;
        public Command UsePictureCommand => _usePictureCommand ?? (_usePictureCommand = new Command(
                                                async () => await ExecuteUsePictureCommand(), () => true));

        /// <summary>
        /// Set in GetPictureAsync and later decides whether the result carries
        /// AvatarOrientation.Fix or AvatarOrientation.None.
        /// </summary>
        bool _fixOrientation;
        public bool FixOrientation
        {
            get => _fixOrientation;
            set => SetProperty(ref _fixOrientation, value);
        }

        string _status;
        public string Status
        {
            get => _status;
            // Messages from the photo flow land here; the video flow reports through VideoInfo
            // instead.
            private set => SetProperty(ref _status, value);
        }

        /// <summary>
        /// Runs on every appearance, so Use starts disabled and dimmed until a new photo arrives,
        /// even if PictureMediaFile still holds one from an earlier visit.
        /// </summary>
        public override void OnViewAppearing()
        {
            base.OnViewAppearing();
            CanUsePicture = false;
            CanUsePictureOpacity = 0.3;
            FixOrientation = false;
        }

        /// <summary>
        /// When takePicture is true the camera path runs, and when it is false the gallery path
        /// runs; every early exit and any exception end with a message in Status rather than a
        /// thrown error.
        /// </summary>
        async Task GetPictureAsync(bool takePicture)
        {
            try
            {
                await CrossMedia.Current.Initialize();

                // Clearing the preview first means a cancelled or failed attempt shows no image
                // rather than the previous one.
                ImageSource = null;

                if (!CrossMedia.Current.IsCameraAvailable && takePicture)
                {
                    Status = "No camera available";
                    return;
                }

                if (!CrossMedia.Current.IsPickPhotoSupported && !takePicture)
                {
                    Status = "Unable to pick photos";
                    return;
                }

                if (takePicture)
                {
                    // Camera permission is needed for taking a photo and photo-library permission
                    // for picking one; storage is checked for both below. On any denial the
                    // settings app is opened and the method returns, so the user has to tap again
                    // after granting.
                    var permisionResult = await PermissionExtensions.RequestIfNeeded(Permission.Camera);
                    if(permisionResult != PermissionStatus.Granted)
                    {
                        Status = "Camera permission is required to add a photo. Please grant the permission.";
                        await PermissionExtensions.OpenSettingsApp(Permission.Camera);
                        return;
                    }
                }
                else
                {
                    var permisionResult = await PermissionExtensions.RequestIfNeeded(Permission.Photos);
                    if (permisionResult != PermissionStatus.Granted)
                    {
                        Status = "Photo permission is required to add a photo. Please grant the permission.";
                        await PermissionExtensions.OpenSettingsApp(Permission.Photos);
                        return;
                    }
                }

                var permisionStorageResult = await PermissionExtensions.RequestIfNeeded(Permission.Storage);
                if(permisionStorageResult != PermissionStatus.Granted)
                {
                    Status = "Storage permission is required to add a photo. Please grant the permission.";
                    await PermissionExtensions.OpenSettingsApp(Permission.Storage);
                    return;
                }

                if (takePicture)
                {
                    // The plugin scales the photo so its larger side is at most 400 pixels, at
                    // compression quality 80; the gallery path below uses the same limits.
                    var mediaOptions = new StoreCameraMediaOptions
                    {
                        DefaultCamera = CameraDevice.Front,
                        MaxWidthHeight = 400,
                        PhotoSize = PhotoSize.MaxWidthHeight,
                        CompressionQuality = 80
                    };

                    // Take a photo
                    _selectedFile = await CrossMedia.Current.TakePhotoAsync(mediaOptions);
                }
                else
                {
                    var pickSettings = new PickMediaOptions
                    {
                        MaxWidthHeight = 400,
                        PhotoSize = PhotoSize.MaxWidthHeight,
                        CompressionQuality = 80
                    };

                    _selectedFile = await CrossMedia.Current.PickPhotoAsync(pickSettings);
                }

                // A null file means the user backed out of the camera or picker.
                if (_selectedFile == null)
                {
                    Status = "Cancelled";
                    return;
                }

                await Task.Delay(1000);

                CanUsePicture = true;
                CanUsePictureOpacity = 1;
                PictureMediaFile = _selectedFile;
                // Camera shots are always redrawn; picked photos only on iOS. Example: a gallery
                // pick on Android leaves FixOrientation false, so no preview is drawn here and
                // ImageSource stays null from the start of the method.
                if (takePicture)
                {
                    FixOrientation = true;
                }
                else
                {
                    FixOrientation = Device.RuntimePlatform == Device.iOS;
                }

                if (FixOrientation)
                {
                    // Runs synchronously before the method returns; a SkiaSharp exception inside
                    // it is caught below and shown in Status.
                    FixPictureOrientation();
                }

            }
            catch (System.Exception ex)
            {
                Status = ex.Message;
            }
        }

        Task TakePicture()
        {
            return GetPictureAsync(true);
        }

        Task SelectPicture()
        {
            return GetPictureAsync(false);
        }

        /// <summary>
        /// Reports everything through VideoInfo. It requires a camera and take-video support even
        /// though it picks an existing video, and asks only for camera permission.
        /// </summary>
        async Task SelectVideo()
        {
            try
            {
                await CrossMedia.Current.Initialize();

                VideoInfo = "Selecting video";

                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakeVideoSupported)
                {
                    VideoInfo = "No camera available or unable to take videos";
                    return;
                }

                var permisionResult = await PermissionExtensions.RequestIfNeeded(Permission.Camera);
                if (permisionResult != PermissionStatus.Granted)
                {
                    VideoInfo = "Camera permission is required to add a video. Please grant the permission.";
                    await PermissionExtensions.OpenSettingsApp(Permission.Camera);
                    return;
                }

                var selectedFile = await CrossMedia.Current.PickVideoAsync();

                if (selectedFile == null)
                {
                    VideoInfo = "No video was selected";
                    return;
                }

                double size;
                using (var videoStream = selectedFile.GetStream())
                {
                    // The stream is opened only to read its length and is disposed right away.
                    // Example: 5,242,880 bytes gives 5 MB.
                    size = ConvertBytesToMegabytes(videoStream.Length);
                }

                VideoInfo = $"Your video size is {size} MB";

                // This replaces any photo in _selectedFile but leaves PictureMediaFile and the Use
                // button as they were.
                _selectedFile = selectedFile;
            }
            catch (Exception ex)
            {
                VideoInfo = ex.Message;
            }
        }

        /// <summary>
        /// Completes the waiting caller with PictureMediaFile; the two branches differ only in
        /// AvatarOrientation.
        /// </summary>
        async Task ExecuteUsePictureCommand()
        {
            if (FixOrientation)
            {
                TaskCompletionSource.TrySetResult(
                    new AvatarFromDevice {
                        AvatarOrientation = AvatarOrientation.Fix,
                        PictureMediaFileToSet = PictureMediaFile
                    });
            }
            else
            {
                TaskCompletionSource.TrySetResult(
                    new AvatarFromDevice
                    {
                        AvatarOrientation = AvatarOrientation.None,
                        PictureMediaFileToSet = PictureMediaFile
                    });
            }
        }

        /// <summary>
        /// Divides twice by 1024 in float arithmetic, so sizes keep their fraction: 1,572,864 bytes
        /// gives 1.5.
        /// </summary>
        static double ConvertBytesToMegabytes(long bytes)
        {
            return (bytes / 1024f) / 1024f;
        }

        void FixPictureOrientation()
        {
            /*
             * Unforunately Xamarin plugin.media does NOT take into account 
             * the orientation of a picture on iOS.
             * Therefore after taking the picture, we CreateFromBitmap and save the image.
             * The alternative is to write native code.
             */

            SKEncodedOrigin orientation;

            // Passing true makes the managed stream dispose the media file's stream along with it.
            // The codec is used only to read the encoded origin, and the pixels are decoded
            // separately from the file path below.
            using (var inputStream = new SKManagedStream(_selectedFile.GetStream(), true))
            {
                using (var codec = SKCodec.Create(inputStream))
                {
                    orientation = codec.EncodedOrigin;
                }
            }

            var bitmapPerfect = SKBitmap.Decode(_selectedFile.Path);

            // For BottomRight and any origin without a case, the returned bitmap is bitmapPerfect
            // itself.
            var bitmap = HandleOrientation(bitmapPerfect, orientation);
            _rotatedImage?.Dispose();
            _rotatedImage = SKImage.FromBitmap(bitmap);

            SKData d = _rotatedImage.Encode();

            // The assignment is posted to the main thread, and the factory hands out a fresh
            // stream over the encoded data d each time the image source is read.
            Device.BeginInvokeOnMainThread(() => {
                ImageSource = ImageSource.FromStream(() => d.AsStream());
            });

            bitmapPerfect.Dispose();
            bitmap.Dispose();
        }

        /// <summary>
        /// Turns a decoded bitmap upright from its encoded origin. BottomRight is turned 180
        /// degrees in place, and RightTop and LeftBottom are drawn into a new bitmap with width and
        /// height swapped. Every other origin, including the mirrored ones, comes back unchanged.
        /// </summary>
        SKBitmap HandleOrientation(SKBitmap bitmap, SKEncodedOrigin orientation)
        {
            switch (orientation)
            {
                case SKEncodedOrigin.BottomRight:
                    using (SKCanvas canvas = new SKCanvas(bitmap))
                    {
                        // The pivot is the centre, computed with integer division before the cast:
                        // a 401 by 300 bitmap turns about (200, 150). The canvas writes into the
                        // bitmap itself, so the source drawn onto it is a separate copy.
                        canvas.RotateDegrees(180, (float)(bitmap.Width / 2), (float)(bitmap.Height / 2));
                        using (var copy = bitmap.Copy())
                        {
                            canvas.DrawBitmap(copy, 0, 0);
                        }
                    }

                    return bitmap;
                case SKEncodedOrigin.RightTop:
                    // Width and height swap: a 400 by 300 source gives a 300 by 400 target.
                    var rotated = new SKBitmap(bitmap.Height, bitmap.Width);

                    using (var surface = new SKCanvas(rotated))
                    {
                        // Translating by the target width and then rotating 90 degrees maps source
                        // point (x, y) to (width - y, x); with a 400 by 300 source the top-left
                        // corner lands at (300, 0), the top-right of the target.
                        surface.Translate(rotated.Width, 0);
                        surface.RotateDegrees(90);
                        surface.DrawBitmap(bitmap, 0, 0);
                    }
                    return rotated;
                case SKEncodedOrigin.LeftBottom:
                    var rotated2 = new SKBitmap(bitmap.Height, bitmap.Width);

                    using (var surface2 = new SKCanvas(rotated2))
                    {
                        // Translating by the target height and then rotating 270 degrees maps (x,
                        // y) to (y, height - x); with a 400 by 300 source the top-left corner
                        // lands at (0, 400), the bottom-left of the target.
                        surface2.Translate(0, rotated2.Height);
                        surface2.RotateDegrees(270);
                        surface2.DrawBitmap(bitmap, 0, 0);
                    }

                    return rotated2;
                default:
                    return bitmap;
            }
        }
    }
}
