using System;
using System.Linq;

namespace ElreVan.DirectoryServices
{
    /// <summary>
    /// Helpers for Active Directory distinguished names.
    /// </summary>
    public class ActiveDirectoryUtility
    {
        /// <summary>
        /// The domain part of a distinguished name: its DC= components in their order, e.g.
        /// "CN=Ann,OU=Staff,DC=corp,DC=example" gives "DC=corp,DC=example".
        /// </summary>
        public static string GetDomainDNFromThisDN(string dn)
        {
            return string.Join(",", dn.Split(',').Where(part => part.Trim().StartsWith("DC=", StringComparison.OrdinalIgnoreCase)).Select(part => part.Trim()));
        }
    }
}
