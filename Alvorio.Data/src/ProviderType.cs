namespace Alvorio.Data
{
    /// <summary>The database kinds that DB opens (019 and 027 open SQLite files, 024 Access ones).</summary>
    public enum ProviderType
    {
        SQLite,
        Access
    }
}
