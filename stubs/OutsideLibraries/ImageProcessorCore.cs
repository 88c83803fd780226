// Stand-in for the ImageProcessorCore library: the members ResizeLogoUseCase calls, handing the
// work on to SixLabors.ImageSharp and keeping the image's own format.
using System.IO;
using SixLabors.ImageSharp.Formats;
using SixLabors.ImageSharp.Processing;

namespace ImageProcessorCore
{
    public struct Size
    {
        public Size(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }
    }

    public class Image
    {
        private readonly SixLabors.ImageSharp.Image _image;
        private readonly IImageFormat _format;

        public Image(Stream stream)
        {
            stream.Position = 0;
            _image = SixLabors.ImageSharp.Image.Load(stream, out _format);
        }

        public int Width => _image.Width;
        public int Height => _image.Height;

        public Image Resize(int width, int height)
        {
            _image.Mutate(context => context.Resize(width, height));
            return this;
        }

        public void Save(Stream stream)
        {
            SixLabors.ImageSharp.ImageExtensions.Save(_image, stream, _format);
        }
    }
}
