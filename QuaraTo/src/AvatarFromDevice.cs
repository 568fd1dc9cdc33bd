using Plugin.Media.Abstractions;

namespace QuaraTo
{
    /// <summary>
    /// The picture CameraPage hands back, and whether it was turned upright.
    /// </summary>
    public class AvatarFromDevice
    {
        /// <summary>
        /// Gets or sets whether the picture was turned upright (Fix) or left as it was (None).
        /// </summary>
        public AvatarOrientation AvatarOrientation { get; set; }

        /// <summary>
        /// Gets or sets the picture file.
        /// </summary>
        public MediaFile PictureMediaFileToSet { get; set; }
    }
}
