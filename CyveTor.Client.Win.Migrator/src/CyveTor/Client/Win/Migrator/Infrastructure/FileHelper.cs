/*
 * Copies a file, or any stream, in 80 KB chunks while reporting the running byte count after each
 * chunk; CopyAsync opens both files and hands the streams to CopyToAsync.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace CyveTor.Client.Win.Migrator.Infrastructure
{
	public static class FileHelper
	{
		private const int CopyBufferSize = 81920;

		public static async Task CopyAsync(
			string sourceFileName,
			string destinationFileName,
			bool overwrite,
			Action<long> progress,
			CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();
			// Sharing read-write lets the copy open a source that another process still has open
			// for writing.
			using (var input = new FileStream(sourceFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				cancellationToken.ThrowIfCancellationRequested();
				// Without overwrite, CreateNew throws if the destination already exists.
				using (var output = new FileStream(destinationFileName, overwrite ? FileMode.Create : FileMode.CreateNew))
				{
					cancellationToken.ThrowIfCancellationRequested();
					await input.CopyToAsync(output, progress, cancellationToken);
				}
			}
		}
		
		public static async Task CopyToAsync(
			this Stream source,
			Stream destination,
			Action<long> progress,
			CancellationToken cancellationToken)
		{
			byte[] buffer = new byte[CopyBufferSize];
			long totalBytesRead = 0;
			int bytesRead;

			while ((bytesRead = await source.ReadAsync(buffer, 0, buffer.Length, cancellationToken).ConfigureAwait(false)) > 0)
			{
				await destination.WriteAsync(buffer, 0, bytesRead, cancellationToken).ConfigureAwait(false);
				totalBytesRead += bytesRead;
                // Reports the cumulative total, not the chunk size: a 200,000-byte file reports
                // 81920, 163840, then 200000.
                progress?.Invoke(totalBytesRead);
			}
		}
	}
}
