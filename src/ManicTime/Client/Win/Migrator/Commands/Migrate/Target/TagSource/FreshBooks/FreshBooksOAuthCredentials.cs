using System;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.TagSource.FreshBooks
{
    /// <summary>
    /// The tokens the FreshBooks tag source signs in with, carried over unchanged.
    /// </summary>
    public class FreshBooksOAuthCredentials
    {
        public string AccessToken { get; set; }

        public string RefreshToken { get; set; }

        public DateTime? ExpiresUtc { get; set; }
    }
}
