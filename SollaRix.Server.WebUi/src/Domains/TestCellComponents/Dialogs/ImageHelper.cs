/*
 * Checks uploaded browser files against a list of image MIME types and a 5,000,000-byte limit, and
 * reads a file fully into Base64 text.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components.Forms;

namespace SollaRix.Server.WebUi.Domains.TestCellComponents.Dialogs
{
	public static class ImageHelper
	{
		public static readonly string SupportedImageTypes = "image/png,image/jpeg,image/gif,image/webp,image/bmp,image/x-icon,image/apng";

		public static bool IsSupportedImage(IBrowserFile file)
		{
			// The match is a case-insensitive prefix test, so "IMAGE/PNG" is accepted.
			if (!SupportedImageTypes.Split(',', StringSplitOptions.RemoveEmptyEntries)
				.Any(t => file.ContentType.StartsWith(t, StringComparison.OrdinalIgnoreCase)))
			{
				return false;
			}

			return file.Size <= 5_000_000; // 5 MB is the maximum image size
		}

		public static async Task<string> LoadAsBase64Async(IBrowserFile file)
		{
			// The read limit is the file's own size, so the 5 MB cap applies only where
			// IsSupportedImage was checked beforehand.
			await using var stream = file.OpenReadStream(maxAllowedSize: file.Size);
			await using var ms = new MemoryStream(new byte[stream.Length]);
			await stream.CopyToAsync(ms).ConfigureAwait(false);
			return Convert.ToBase64String(ms.ToArray());
		}

	}
}
