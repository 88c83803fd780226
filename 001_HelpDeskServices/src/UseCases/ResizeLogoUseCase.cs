/*
 * Shrinks logos to fit a 400 by 100 box while keeping their aspect ratio, and leaves images that
 * already fit untouched.
 */
using System.IO;
using ImageProcessorCore;
using HelpDesk.Services.Attributes;

namespace HelpDesk.Services.UseCases
{
	[UseCase]
	public class ResizeLogoUseCase
	{
		public Size? GetNewSize(int width, int height)
		{
			var widthFactor = width / 400f;
			var heightFactor = height / 100f;

			// The larger factor wins so that both sides fit. For example, 800x100 gives factors 2
			// and 1, so 2 and a new size of 400x50. 300x80 gives 0.75 and 0.8, so null.
			var resizeFactor = widthFactor > heightFactor ? widthFactor : heightFactor;
			if (resizeFactor > 1)
				return new Size((int) (width / resizeFactor), (int) (height / resizeFactor));
			return null;
		}

		public MemoryStream ResizeImage(MemoryStream file)
		{
			var image = new Image(file);
			var newSize = GetNewSize(image.Width, image.Height);
			// When resized, the input stream is disposed and a new stream is returned; otherwise
			// the caller gets the same open input stream back.
			if(newSize.HasValue)
				using (file)
				{
					var result = new MemoryStream();

					image.Resize(newSize.Value.Width, newSize.Value.Height)
						.Save(result);

					return result;
				}
			return file;
		}
	}
}
