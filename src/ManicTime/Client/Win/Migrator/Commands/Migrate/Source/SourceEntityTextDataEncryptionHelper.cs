namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source
{
    /// <summary>
    /// Encrypted activity text data: a base64 blob of the text data's XML, encrypted with
    /// <see cref="TripleDesCipher"/>.
    /// </summary>
    public static class SourceEntityTextDataEncryptionHelper
    {
        public static string DecryptFromBase64EncodedBlob(string blob)
        {
            return TripleDesCipher.Decrypt(blob);
        }
    }
}
