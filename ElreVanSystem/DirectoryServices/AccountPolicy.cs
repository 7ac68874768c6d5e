using System;
using System.Collections.Generic;   // Dictionary
using System.Threading;             // Lock
using System.Text;
using System.DirectoryServices;     // DirectoryEntry

using ElreVan.Utilities;
using ElreVan.DirectoryServices;

namespace ElreVan.ElreVanSystem.DirectoryServices
{
    /// <summary>
    /// Audit Policy, represents the LockoutDuration, LockoutThreshold, LockoutObservationWindow, MaxPasswordAge, etc.
    /// for either the Windows AD Domain or Windows AD Fine Grained Password Policy (FGPP) objects, in terms of Minutes, Days or Count
    /// </summary>
    public class AccountPolicy
    {
        /// <summary>
        /// cache for Account Policy indexed by either Domain DN or Fine Grained Password Policies DN.
        /// </summary>
        private static Dictionary<string, AccountPolicy> accountPolicyCache = new Dictionary<string, AccountPolicy>();  

        #region AccountPolicies, Minutes/Days/Count

        /// <summary>
        /// LockoutDuration Policy, Unit: Minutes
        /// </summary>
        private int? lockoutDuration = null;
        /// <summary>
        /// LockoutDuration Policy, Unit: Minutes
        /// </summary>
        public int? LockoutDuration
        {
            get { return lockoutDuration; }
            set { lockoutDuration = value; }
        }

        /// <summary>
        /// LockoutObservationWindow Policy, Unit: Minutes
        /// </summary>
        private int? lockoutObservationWindow = null;
        /// <summary>
        /// LockoutObservationWindow Policy, Unit: Minutes
        /// </summary>
        public int? LockoutObservationWindow
        {
            get { return lockoutObservationWindow ; }
            set { lockoutObservationWindow = value; }
        }

        /// <summary>
        /// LockoutThreshold Policy, Unit: Count (Integer)
        /// </summary>
        private int? lockoutThreshold = null;
        /// <summary>
        /// LockoutThreshold Policy, Unit: Count (Integer)
        /// </summary>
        public int? LockoutThreshold
        {
            get { return lockoutThreshold; }
            set { lockoutThreshold = value; }
        }

        /// <summary>
        /// MaxPasswordAge Policy, Unit: Days
        /// </summary>
        private int? maxPasswordAge = null;
        /// <summary>
        /// MaxPasswordAge Policy, Unit: Days
        /// </summary>
        public int? MaxPasswordAge
        {
            get { return maxPasswordAge; }
            set { maxPasswordAge = value; }
        }

        /// <summary>
        /// MinPasswordAge Policy, Unit: Days
        /// </summary>
        private int? minPasswordAge = null;
        /// <summary>
        /// MinPasswordAge Policy, Unit: Days
        /// </summary>
        public int? MinPasswordAge
        {
            get { return minPasswordAge; }
            set { minPasswordAge = value; }
        }

        /// <summary>
        /// MinPasswordLength Policy, Unit: Count (Integer)
        /// </summary>
        private int? minPasswordLength = null;
        /// <summary>
        /// MinPasswordLength Policy, Unit: Count (Integer)
        /// </summary>
        public int? MinPasswordLength
        {
            get { return minPasswordLength; }
            set { minPasswordLength = value; }
        }

        /// <summary>
        /// PasswordHistoryLength Policy, Unit: Count (Integer)
        /// </summary>
        private int? passwordHistoryLength = null;
        /// <summary>
        /// PasswordHistoryLength Policy, Unit: Count (Integer)
        /// </summary>
        public int? PasswordHistoryLength
        {
            get { return passwordHistoryLength; }
            set { passwordHistoryLength = value; }
        }
        #endregion

        /// <summary>
        /// Get Account Policy for a DirectoryEntry, whether it is a User or Group .
        /// 获取DirectoryEntry相关联的Account Policy, 可以是User或Group
        /// Not only LockoutDuration, LockoutObservationWindow, LockoutThreshold, MaxPasswordAge, MinPasswordAge,
        /// MinPasswordLength, PasswordHistoryLength can be retrieved,
        /// 不仅可以检索到LockoutDuration, LockoutObservationWindow, LockoutThreshold然而单位相对A系统有差异，
        /// 还可以检索到MaxPasswordAge, MinPasswordAge, MinPasswordLength, PasswordHistoryLength各FGPP值.
        /// other Active directory policies are avaiable too, since the FGPP config instance is just a normal AD Directory Entry
        /// (as with OU = Organizational Unit), with almost all the properties you can read with a regular DirectoryEntry,
        /// 可以获取几乎FGPP AD Directory Entry的所有属性参数，包括msDS-PasswordComplexityEnabled, msDS-PasswordReversibleEncryptionEnabled, msDS-PSOAppliesTo
        /// </summary>
        /// <param name="userDirectoryEntry">DirectoryEntry of a User or a Group</param>
        /// <returns>Account Policy object</returns>
        private static AccountPolicy ForDomain(DirectoryEntry userDirectoryEntry, bool useCache)
        {
            // The domain DN comes from the entry's own distinguishedName. This is the fallback
            // when no password settings object applies to the user.
            string domainDN = ActiveDirectoryUtility.GetDomainDNFromThisDN(userDirectoryEntry.GetString("distinguishedName"));
            return ReadAccountPolicyViaCache(domainDN, false, useCache);
        }

        public static AccountPolicy ForThisUser(DirectoryEntry userDirectoryEntry)
        {
            // Defaults to the cache, so values can stay stale until ResetCache runs or useCache is
            // false.
            return ForThisUser(userDirectoryEntry, true);
        }

        /// <summary>
        /// Get Account Policy for a DirectoryEntry, whether it is a User or Group .
        /// 获取DirectoryEntry相关联的Account Policy, 可以是User或Group
        /// Not only LockoutDuration, LockoutObservationWindow, LockoutThreshold, MaxPasswordAge, MinPasswordAge,
        /// MinPasswordLength, PasswordHistoryLength can be retrieved,
        /// 不仅可以检索到LockoutDuration, LockoutObservationWindow, LockoutThreshold然而单位相对A系统有差异，
        /// 还可以检索到MaxPasswordAge, MinPasswordAge, MinPasswordLength, PasswordHistoryLength各FGPP值.
        /// other Active directory policies are avaiable too, since the FGPP config instance is just a normal AD Directory Entry
        /// (as with OU = Organizational Unit), with almost all the properties you can read with a regular DirectoryEntry,
        /// 可以获取几乎FGPP AD Directory Entry的所有属性参数，包括msDS-PasswordComplexityEnabled, msDS-PasswordReversibleEncryptionEnabled, msDS-PSOAppliesTo
        /// </summary>
        /// <param name="userDirectoryEntry">DirectoryEntry of a User or a Group</param>
        /// <returns>Account Policy settings object</returns>
        public static AccountPolicy ForThisUser(DirectoryEntry userDirectoryEntry, bool useCache)
        {
            // msDS-ResultantPSO is a constructed attribute that an ordinary load does not return,
            // so it must be requested explicitly.
            userDirectoryEntry.RefreshCache(new string[] { "msDS-ResultantPSO" });  // Actually need refresh only if you refresh userDirectoryEntry, to let it pull any values it's yet to retrieve

            string strPsoDN = userDirectoryEntry.GetString("msDS-ResultantPSO");
            // An empty value means no fine grained policy applies, and the domain-wide policy is
            // used.
            if (!string.IsNullOrEmpty(strPsoDN))
            {
                return ReadAccountPolicyViaCache(strPsoDN, true, useCache);
            }
            else
                return ForDomain(userDirectoryEntry, useCache);
        }

        /// <summary>
        /// Read Account Policy settings from a AD instance, either a AD Domain (有些没有) or a AD Fine Grained Password Policies (FGPP) PSO CN=xxx
        /// </summary>
        /// <param name="domainOrFGPP">A AD Domain or FGPP PSO CN=xxx instance to read from</param>
        /// <param name="isFGPP">Is domainOrFGPP an FGPP instance ?</param>
        /// <returns>Account Policy obejct</returns>
        private static AccountPolicy ReadAccountPolicy(DirectoryEntry domainOrFGPP, bool isFGPP)
        {
            AccountPolicy ret = new AccountPolicy();

            // FGPP objects use the msDS- attribute names and the domain uses the plain ones. Ages
            // keep only whole days, e.g. 42 days 12 hours gives 42.
            TimeSpan? ts = domainOrFGPP.GetTimeSpanFromInteger8(isFGPP ? "msDS-MaximumPasswordAge" : "maxPwdAge");
            if (ts.HasValue) ret.MaxPasswordAge = ts.Value.Days;

            ts = domainOrFGPP.GetTimeSpanFromInteger8(isFGPP ? "msDS-MinimumPasswordAge" : "minPwdAge");
            if (ts.HasValue) ret.MinPasswordAge = ts.Value.Days;

            ts = domainOrFGPP.GetTimeSpanFromInteger8(isFGPP ? "msDS-LockoutDuration" : "lockoutDuration");
            // Lockout times are stored in minutes, while password ages are in days.
            if (ts.HasValue) ret.LockoutDuration = ts.ConvertTimeSpanToMinutes();

            ts = domainOrFGPP.GetTimeSpanFromInteger8(isFGPP ? "msDS-LockoutObservationWindow" : "lockoutObservationWindow");
            if (ts.HasValue)  ret.LockoutObservationWindow = ts.ConvertTimeSpanToMinutes();

            // Counts are assigned directly, without the HasValue check used for the intervals.
            ret.MinPasswordLength = domainOrFGPP.GetInteger(isFGPP ? "msDS-MinimumPasswordLength" : "minPwdLength");

            ret.PasswordHistoryLength = domainOrFGPP.GetInteger(isFGPP ? "msDS-PasswordHistoryLength" : "pwdHistoryLength");

            ret.LockoutThreshold = domainOrFGPP.GetInteger(isFGPP ? "msDS-LockoutThreshold" : "lockoutThreshold");

            return ret;
        }

        /// <summary>
        /// Read account policy via cache, either Domain or FGPP
        /// </summary>
        /// <param name="domainOrFGPPDN">Domain DN or FGPP DN</param>
        /// <param name="isFGPP">Is FGPP</param>
        /// <param name="useCache">Whether use cache wwhile reading</param>
        /// <returns></returns>
        private static AccountPolicy ReadAccountPolicyViaCache(string domainOrFGPPDN, bool isFGPP, bool useCache)
        {
            Tracer.LogEntrace(domainOrFGPPDN, useCache);
            // The key is lowercased so DNs that differ only in case share one cache entry, e.g.
            // "DC=X,DC=Y" and "dc=x,dc=y".
            string key = domainOrFGPPDN.ToLower();
            AccountPolicy policy;
            // The check, the read and the store happen under one lock, so two callers missing the
            // same key don't both add it.
            lock (typeof(AccountPolicy))
            {
                if (accountPolicyCache.ContainsKey(key))
                {
                    // With useCache false an existing entry is re-read and replaced. A key seen for
                    // the first time is read either way.
                    if (!useCache)
                        using (DirectoryEntry entry = new DirectoryEntry("LDAP://" + domainOrFGPPDN))
                            accountPolicyCache[key] = ReadAccountPolicy(entry, isFGPP);
                }
                else
                {
                    using (DirectoryEntry entry = new DirectoryEntry("LDAP://" + domainOrFGPPDN))
                        accountPolicyCache.Add(key, ReadAccountPolicy(entry, isFGPP));
                }
                policy = accountPolicyCache[key];
            }
            Tracer.LogExit();
            // Callers receive the stored instance itself, so setting its public properties changes
            // the cached policy for later callers.
            return policy;
        }

        /// <summary>
        /// Reset account policy cache
        /// </summary>
        public static void ResetCache()
        {
            // The dictionary is replaced rather than cleared, so instances already returned stay
            // with their callers.
            lock (typeof(AccountPolicy))
                accountPolicyCache = new Dictionary<string, AccountPolicy>();
        }

    }
}
