using System;
using System.Drawing;
using System.IO;
using OpenMcdf;

namespace RevitUtils
{
    /// <summary>
    /// Makes a thumbnail from the preview picture that an .rfa compound file keeps as a PNG image
    /// in its "RevitPreview4.0" stream, after a header. The Bitmap it returns is freed by Dispose.
    /// </summary>
    public class ThumbnailCreator : IDisposable
    {
        private static readonly byte[] PngSignature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
        private readonly int width;
        private readonly int height;
        private Bitmap thumbnail;

        public ThumbnailCreator(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public Bitmap GetThumbNail(string rfaFile)
        {
            byte[] preview;
            using (RootStorage root = RootStorage.OpenRead(rfaFile))
            using (CfbStream stream = root.OpenStream("RevitPreview4.0"))
            using (MemoryStream bytes = new MemoryStream())
            {
                stream.CopyTo(bytes);
                preview = bytes.ToArray();
            }
            int start = 0;
            while (start + PngSignature.Length <= preview.Length && !IsSignatureAt(preview, start))
                start++;
            if (start + PngSignature.Length > preview.Length)
                throw new InvalidDataException("The preview of " + rfaFile + " holds no PNG image.");
            using (MemoryStream png = new MemoryStream(preview, start, preview.Length - start))
            using (Image image = Image.FromStream(png))
            {
                Dispose();
                thumbnail = new Bitmap(image, width, height);
            }
            return thumbnail;
        }

        private static bool IsSignatureAt(byte[] data, int start)
        {
            for (int i = 0; i < PngSignature.Length; i++)
                if (data[start + i] != PngSignature[i])
                    return false;
            return true;
        }

        public void Dispose()
        {
            thumbnail?.Dispose();
            thumbnail = null;
        }
    }
}
