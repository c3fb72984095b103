/*
 * Server address and credentials the add-in reads, plus per-user passwords stored and read by
 * distinguished name.
 */
namespace Tallerel
{
    public interface IApplicationSettings
    {
        string SiteUrl { get; }
        string ServerUserName { get; }
        string ServerPassword { get; }
        string ServerDomain { get; }
        string GetPasswordForDistinguishedName(string distinguishedName);
        void SetPasswordForDistinguishedName(string distinguishedName, string password);
    }
}
