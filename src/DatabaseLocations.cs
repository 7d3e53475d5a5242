using System;

/// <summary>
/// Where the tracked-data database is kept when the user has not chosen a place: the user's
/// local application data folder.
/// </summary>
internal class DatabaseLocations
{
    public static DatabaseLocations Current { get; } = new DatabaseLocations();

    public string DefaultLocation { get; } = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
}
