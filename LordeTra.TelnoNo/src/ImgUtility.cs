/*
 * Image helpers behind the page upload: a SHA-1 hex digest, a WPF resize with an optional vertical
 * flip, and the converter that builds both upload payloads for one image file. ConvertImgFileV3LZ4
 * decodes the file and uses ResizeBitmap twice. The first call gives a flipped 2048-pixel raw
 * pixel buffer with a 12-byte header, compressed with LZ4. The second gives an unflipped JPEG
 * preview 500 pixels high.
 */
using System;
using System.Windows.Media.Imaging;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.IO;
using System.Windows.Media;
using LZ4Sharp;

namespace LordeTra.TelnoNo
{
    class ImgUtility
    {
        /// <summary>
        /// Returns the SHA-1 of the bytes as 40 lowercase hex characters, two per byte.
        /// </summary>
        public static string GetHash(byte[] raw)
        {
            byte[] HashValue;
            using (HashAlgorithm hashAlgorithm = new SHA1CryptoServiceProvider())
                HashValue = hashAlgorithm.ComputeHash(raw);
            StringBuilder Output = new StringBuilder();
            foreach (byte p in HashValue)
                Output.AppendFormat("{0:x2}", p);
            return Output.ToString();
        }
        /// <summary>
        /// Draws source stretched into a requiredWidth by requiredHeight rectangle and renders it
        /// at 96 DPI, so the pixel size equals the requested size. An odd height is raised by one
        /// first, so the output height is always even, and reverseY mirrors the image top to
        /// bottom.
        /// </summary>
        public static BitmapFrame ResizeBitmap(BitmapFrame source, int requiredWidth, int requiredHeight, bool reverseY)
        {
            if (requiredHeight % 2 != 0)
            {
                //把高修正為偶數
                requiredHeight++;
            }
            Rect rect = new Rect(0, 0, requiredWidth, requiredHeight);
            DrawingGroup dg = new DrawingGroup();
            if(reverseY)
                dg.Transform = new ScaleTransform(1, -1, 0, requiredHeight / 2);
            RenderOptions.SetBitmapScalingMode(dg, BitmapScalingMode.HighQuality);
            dg.Children.Add(new ImageDrawing(source, rect));
            DrawingVisual dv = new DrawingVisual();
            using (DrawingContext dc = dv.RenderOpen())
            {
                dc.DrawDrawing(dg);
            }
            RenderTargetBitmap bmp = new RenderTargetBitmap(requiredWidth, requiredHeight, 96, 96, PixelFormats.Default);
            bmp.Render(dv);
            return BitmapFrame.Create(bmp);
        }
        /// <summary>
        /// Unsupported extensions are logged to the console and return with both outputs null. The
        /// decoders use BitmapCacheOption.OnLoad, so the image is read fully at creation and
        /// callers can delete the file right after.
        /// </summary>
        public static void ConvertImgFileV3LZ4(string filename, out byte[] rgb_lz4_v3_bytes, out byte[] pic_bytes)
        {
            string ext_name = Path.GetExtension(filename).ToUpper();
            BitmapDecoder originDecoder = null;
            if (ext_name == ".JPEG" || ext_name == ".JPG")
                originDecoder = BitmapDecoder.Create(
                    new Uri(filename), BitmapCreateOptions.None, BitmapCacheOption.OnLoad) as JpegBitmapDecoder;
            else if (ext_name == ".PNG")
                originDecoder = BitmapDecoder.Create(
                    new Uri(filename), BitmapCreateOptions.None, BitmapCacheOption.OnLoad) as PngBitmapDecoder;
            else if (ext_name == ".BMP")
                originDecoder = BitmapDecoder.Create(
                    new Uri(filename), BitmapCreateOptions.None, BitmapCacheOption.OnLoad) as BmpBitmapDecoder;
            else if (ext_name == ".GIF")
                originDecoder = BitmapDecoder.Create(
                    new Uri(filename), BitmapCreateOptions.None, BitmapCacheOption.OnLoad) as GifBitmapDecoder;

            if (originDecoder == null)
            {
                Console.WriteLine("Error! FileName = {0} FileExt = {1}", filename, ext_name);
                rgb_lz4_v3_bytes = null;
                pic_bytes = null;
                return;
            }

            BitmapFrame origin = originDecoder.Frames[0];

            origin.Freeze();
            BitmapFrame fulldpiFrame = null;
            // The longer side is scaled to 2048 and the other in proportion, truncated: 3000 by
            // 2000 gives 2048 by 1365, which ResizeBitmap raises to 1366. A square image takes the
            // else branch.
            if (origin.PixelWidth > origin.PixelHeight)
            {
                double fulldpi_ratio = 2048.0 / origin.PixelWidth;
                fulldpiFrame = ResizeBitmap(origin, 2048, (int)(fulldpi_ratio * origin.PixelHeight), true);
            }
            else
            {
                double fulldpi_ratio = 2048.0 / origin.PixelHeight;
                fulldpiFrame = ResizeBitmap(origin, (int)(fulldpi_ratio * origin.PixelWidth), 2048, true);
            }
            // Layout before compression: a fixed 4-byte value, then the width and the height as
            // 4-byte integers in machine byte order, then width*height*4 pixel bytes copied from
            // offset 12 with a stride of width*4.
            rgb_lz4_v3_bytes = new byte[fulldpiFrame.PixelHeight * fulldpiFrame.PixelWidth * 4 + 12];
            Array.Copy(BitConverter.GetBytes(22019), 0, rgb_lz4_v3_bytes, 0, 4);
            Array.Copy(BitConverter.GetBytes(fulldpiFrame.PixelWidth), 0, rgb_lz4_v3_bytes, 4, 4);
            Array.Copy(BitConverter.GetBytes(fulldpiFrame.PixelHeight), 0, rgb_lz4_v3_bytes, 8, 4);
            fulldpiFrame.CopyPixels(rgb_lz4_v3_bytes, fulldpiFrame.PixelWidth * 4, 12);
            //Convert RGBA to BGRA
            var c = fulldpiFrame.PixelHeight * fulldpiFrame.PixelWidth * 4;
            // Swaps the first and third byte of every 4-byte pixel and leaves the other two;
            // starting at 12 skips the header.
            for (int i = 12; i < c + 12; i += 4)
            {
                byte tmp = rgb_lz4_v3_bytes[i + 2];
                rgb_lz4_v3_bytes[i + 2] = rgb_lz4_v3_bytes[i];
                rgb_lz4_v3_bytes[i] = tmp;
            }

            // The whole buffer, header included, is compressed.
            rgb_lz4_v3_bytes = new LZ4Compressor32().Compress(rgb_lz4_v3_bytes);

            // The preview is 500 high and takes its aspect ratio from the device-independent Width
            // and Height, without a flip; a 3000 by 2000 image at equal DPI gives 750 by 500,
            // JPEG-encoded into pic_bytes.
            var halfdpiFrame = ResizeBitmap(origin, (int)((origin.Width / origin.Height) * 500), 500, false);
            var jpegEncoder = new JpegBitmapEncoder();
            jpegEncoder.Frames.Add(halfdpiFrame);
            var jpgStream = new MemoryStream();
            jpegEncoder.Save(jpgStream);

            pic_bytes = jpgStream.ToArray();
        }
    }
}
