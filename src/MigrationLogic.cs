/// <summary>
/// Keeps secrets (server passwords) in a form only the current user can read back.
/// </summary>
internal interface MigrationLogic
{
    string Protect(string s);
}
