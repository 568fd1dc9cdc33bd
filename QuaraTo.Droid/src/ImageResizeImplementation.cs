/*
 * ResizeImage builds a chain of Skia objects, each released by its using block once the JPEG bytes
 * are copied out: the raw data, the codec, the decoded bitmap, an upright copy, then the resized
 * bitmap, the image and the encoded data. Orient is called only from ResizeImage. It draws the
 * decoded bitmap onto a new canvas that is rotated to match the codec's encoded origin.
 */
using System;
using SkiaSharp;

namespace QuaraTo.Droid
{
    /// <summary>
    /// Shrinks pictures with SkiaSharp.
    /// </summary>
    public class ImageResizeImplementation : IImageResize
    {
        /// <summary>
        /// Decodes imageData (or, when it is null, the file at imagePath), turns it upright from
        /// its EXIF orientation when fixOrientation is set, scales it down to fit width by height
        /// keeping its proportions, and returns it as JPEG.
        /// </summary>
        public byte[] ResizeImage(byte[] imageData, string imagePath, bool fixOrientation, int width, int height)
        {
            using (var data = imageData != null ? SKData.CreateCopy(imageData) : SKData.Create(imagePath))
            using (var codec = SKCodec.Create(data))
            using (var original = SKBitmap.Decode(codec))
            using (var upright = fixOrientation ? Orient(original, codec.EncodedOrigin) : original.Copy())
            {
                // Capping the scale at 1.0 keeps a small picture from being enlarged. For example,
                // 4000x3000 fitted to 1000x1000 gives min(0.25, 0.333) = 0.25, which yields
                // 1000x750.
                var scale = Math.Min(1.0, Math.Min((double)width / upright.Width, (double)height / upright.Height));
                // Math.Max keeps each side at one pixel or more when truncating a very thin
                // picture would give zero.
                var info = new SKImageInfo(Math.Max(1, (int)(upright.Width * scale)), Math.Max(1, (int)(upright.Height * scale)));
                using (var resized = upright.Resize(info, SKFilterQuality.High))
                using (var image = SKImage.FromBitmap(resized))
                using (var jpeg = image.Encode(SKEncodedImageFormat.Jpeg, 90))
                {
                    return jpeg.ToArray();
                }
            }
        }

        static SKBitmap Orient(SKBitmap bitmap, SKEncodedOrigin origin)
        {
            // RightTop and LeftBottom are the two quarter-turn cases, so the new bitmap swaps
            // width and height. Every other origin keeps its size, and origins the switch does not
            // list are drawn unrotated.
            var quarterTurn = origin == SKEncodedOrigin.RightTop || origin == SKEncodedOrigin.LeftBottom;
            var result = quarterTurn ? new SKBitmap(bitmap.Height, bitmap.Width) : new SKBitmap(bitmap.Width, bitmap.Height);
            using (var canvas = new SKCanvas(result))
            {
                switch (origin)
                {
                    case SKEncodedOrigin.BottomRight:
                        canvas.RotateDegrees(180, bitmap.Width / 2f, bitmap.Height / 2f);
                        break;
                    case SKEncodedOrigin.RightTop:
                        // Moving the origin to the result's right edge before the 90-degree turn
                        // brings the rotated picture back onto the canvas.
                        canvas.Translate(result.Width, 0);
                        canvas.RotateDegrees(90);
                        break;
                    case SKEncodedOrigin.LeftBottom:
                        canvas.Translate(0, result.Height);
                        canvas.RotateDegrees(270);
                        break;
                }
                canvas.DrawBitmap(bitmap, 0, 0);
            }
            return result;
        }
    }
}
