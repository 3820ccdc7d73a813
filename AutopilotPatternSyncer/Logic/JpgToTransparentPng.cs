using System;
using System.Drawing;
using System.Drawing.Imaging;
using static Hjg.Pngcs.ImageLine;

namespace AutopilotPatternSyncer.Logic
{
	/// <summary>
	/// Converts images to 8-bit grey plus alpha PNGs where the grey is always 0 and darkness
	/// becomes opacity, e.g. white gives alpha 0 and black gives 255.
	/// </summary>
	public class JpgToTransparentPng
	{
		//Creates a PNG with greylevel and alpha channels, where darker
		//source pixels become more opaque
		public unsafe static void Convert(string jpgPath, string outputPath)
		{
			//Load bitmap and create lockable format
            var jpg = new Bitmap(jpgPath);
			var rect = new System.Drawing.Rectangle(0, 0, jpg.Width, jpg.Height);
			// The clone may keep the source's pixel format, so the bits are locked as 32bpp ARGB
			// below: four bytes per pixel stored blue, green, red, alpha.
			var im = jpg.Clone(rect, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			jpg.Dispose();
			
			BitmapData imData = im.LockBits(rect, ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			// 8 bits per channel, with alpha, greyscale, not indexed.
			var imageInfo = new Hjg.Pngcs.ImageInfo(im.Width, im.Height, 8, true, true, false);
			Hjg.Pngcs.PngWriter writer = Hjg.Pngcs.FileHelper.CreatePngWriter(outputPath, imageInfo, true);

			//Bytes per 32 bit ARGB pixel
			int bytesPerPixel = 4;

			//Copy line by line to new PNG format
			for(int y = 0; y < imData.Height; y++)
			{
				var il = new Hjg.Pngcs.ImageLine(imageInfo, ESampleType.BYTE);
				// Stride can exceed Width * 4 because of row padding, so each row start is
				// computed from it.
				byte* startOfRow = (byte*)imData.Scan0 + (y * imData.Stride);

				for(int x = 0; x < imData.Width; x++)
				{
					var pos = x * bytesPerPixel;
					byte blue = startOfRow[pos++];
					byte green = startOfRow[pos++];
					byte red = startOfRow[pos];
					
					byte greyValue = GetGreyLevel(red, green, blue);
					SetPixelGreyscaleAlpha(il, x, 0, (byte)(255 - greyValue));
				}
				writer.WriteRow(il, y);
			}

			writer.End();
			im.UnlockBits(imData);
			im.Dispose();
		}

		public unsafe static void Convert(Bitmap bmp, string outputPath)
		{
			//Create lockable format
			var rect = new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height);
			// The passed bitmap is disposed here, so the caller must not use it afterwards.
			var im = bmp.Clone(rect, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			bmp.Dispose();

			BitmapData imData = im.LockBits(rect, ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			var imageInfo = new Hjg.Pngcs.ImageInfo(im.Width, im.Height, 8, true, true, false);
			Hjg.Pngcs.PngWriter writer = Hjg.Pngcs.FileHelper.CreatePngWriter(outputPath, imageInfo, true);

			//Bytes per 32 bit ARGB pixel
			int bytesPerPixel = 4;

			//Copy line by line to new PNG format
			for (int y = 0; y < imData.Height; y++)
			{
				var il = new Hjg.Pngcs.ImageLine(imageInfo, ESampleType.BYTE);
				byte* startOfRow = (byte*)imData.Scan0 + (y * imData.Stride);

				for (int x = 0; x < imData.Width; x++)
				{
					var pos = x * bytesPerPixel;
					byte blue = startOfRow[pos++];
					byte green = startOfRow[pos++];
					byte red = startOfRow[pos];

					byte greyValue = GetGreyLevel(red, green, blue);
					SetPixelGreyscaleAlpha(il, x, 0, (byte)(255 - greyValue));
				}
				writer.WriteRow(il, y);
			}

			writer.End();
			im.UnlockBits(imData);
			im.Dispose();
		}

		//Writes one grey/alpha pixel into the scanline buffer
		private static void SetPixelGreyscaleAlpha(Hjg.Pngcs.ImageLine line, int col, byte g, byte a)
		{
			// Each grey/alpha pixel takes two bytes in the scanline.
			int pos = col * 2;
			line.ScanlineB[pos++] = g;
			line.ScanlineB[pos++] = a;
		}

		private static byte GetGreyLevel(byte r, byte g, byte b)
		{
			// Standard luma weights; they sum to 1, so the result stays within 0 to 255.
			return (byte)(r * 0.299 + g * 0.587 + b * 0.114);
		}
	}
}
