/*
 * Copies a file asynchronously in 1 MiB chunks and reports the running byte total through an
 * optional callback after each chunk. CopyAsync opens both files and hands the streams to the
 * CopyToAsync extension, checking for cancellation between steps.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace ManicTime.Client.Win.Migrator.Infrastructure
{
    public static class FileHelper
    {
        public static async Task CopyAsync(
            string sourceFileName,
            string destinationFileName,
            bool overwrite,
            Action<long> progress,
            CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            // ReadWrite sharing lets the copy read a file that another handle still has open for
            // writing.
            using (var source = new FileStream(sourceFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                cancellationToken.ThrowIfCancellationRequested();
                // Without overwrite, CreateNew throws if the destination exists. With overwrite,
                // Create truncates an existing file.
                using (var destination = new FileStream(destinationFileName, overwrite ? FileMode.Create : FileMode.CreateNew))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    await source.CopyToAsync(destination, progress, cancellationToken);
                }
            }
        }
        
        public static async Task CopyToAsync(
            this Stream source,
            Stream destination,
            Action<long> progress,
            CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            // For a 2.5 MiB file, the reads are 1 MiB, 1 MiB and 0.5 MiB. Progress reports
            // 1048576, 2097152 and 2621440.
            var buffer = new byte[1024 * 1024];
            int bytesRead;
            long totalCopied = 0;
            // A read of 0 bytes marks the end of the stream.
            while ((bytesRead = await source.ReadAsync(buffer, 0, buffer.Length, cancellationToken)
                .ConfigureAwait(false)) > 0)
            {
                await destination.WriteAsync(buffer, 0, bytesRead, cancellationToken).ConfigureAwait(false);

                totalCopied += bytesRead;

                // The callback is optional and receives the total copied so far, not the size of
                // the latest chunk.
                if (progress != null)
                {
                    progress(totalCopied);
                }
            }
        }
    }
}
