namespace Oblatix.ManicTime.Shared
{
    public class TempFileHandler
    {
        /// <summary>
        /// The name a file has while it is being written, before it takes its own name.
        /// </summary>
        public string GetTemporaryFilePath(string fileName)
        {
            return fileName + ".tmp";
        }
    }
}
