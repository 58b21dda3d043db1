using System;
using System.IO;
using Android.App;
using Android.Database;
using Android.Graphics;
using Android.Provider;

namespace EldaVio.Helpers
{
	/// <summary>
	/// Photo helpers: decoding a photo no larger than the screen needs, JPEG bytes, scaling, and
	/// the file behind a gallery URI.
	/// </summary>
	public static class ImageHelper
	{
		public static byte[] BitmapToByte(Bitmap bitmap)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				bitmap.Compress(Bitmap.CompressFormat.Jpeg, 90, stream);
				return stream.ToArray();
			}
		}

		/// <summary>
		/// Reads the photo's size first, then decodes every Nth pixel, N a power of two that keeps
		/// the height at or above reqHeight.
		/// </summary>
		public static Bitmap DecodeSampledBitmapFromUri(string path, int reqHeight)
		{
			BitmapFactory.Options options = new BitmapFactory.Options();
			options.InJustDecodeBounds = true;
			BitmapFactory.DecodeFile(path, options);

			options.InSampleSize = CalculateInSampleSize(options.OutHeight, reqHeight);
			options.InJustDecodeBounds = false;
			return BitmapFactory.DecodeFile(path, options);
		}

		public static Bitmap DecodeSampledBitmapFromFile(Android.Net.Uri uri, int reqHeight)
		{
			return DecodeSampledBitmapFromUri(uri.Path, reqHeight);
		}

		/// <summary>
		/// The file of a content URI, from its "_data" column.
		/// </summary>
		public static string GetURIPath(Activity activity, Android.Net.Uri uri)
		{
			string[] projection = { MediaStore.Images.Media.InterfaceConsts.Data };
			using (ICursor cursor = activity.ContentResolver.Query(uri, projection, null, null, null))
			{
				int column = cursor.GetColumnIndexOrThrow(MediaStore.Images.Media.InterfaceConsts.Data);
				cursor.MoveToFirst();
				return cursor.GetString(column);
			}
		}

		/// <summary>
		/// Keeps the aspect ratio; the larger side becomes maxSize.
		/// </summary>
		public static Bitmap ScaleDown(Bitmap bitmap, int maxSize, bool filter)
		{
			float ratio = Math.Min((float)maxSize / bitmap.Width, (float)maxSize / bitmap.Height);
			int width = (int)Math.Round(ratio * bitmap.Width);
			int height = (int)Math.Round(ratio * bitmap.Height);
			return Bitmap.CreateScaledBitmap(bitmap, width, height, filter);
		}

		private static int CalculateInSampleSize(int height, int reqHeight)
		{
			int inSampleSize = 1;
			while (reqHeight > 0 && height / (inSampleSize * 2) >= reqHeight)
			{
				inSampleSize *= 2;
			}
			return inSampleSize;
		}
	}
}
