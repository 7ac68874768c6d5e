/*
 * Compares strings for equality using a StringComparison mode, invariant culture ignoring case by
 * default, that the constructor or the public field can change. Equals delegates to
 * string.Compare, and hashing lowercases the string first.
 */
using System;
using System.Collections.Generic;

namespace ElreVan.Collections.Generic
{
    public class ElreVanIEqualityStringComparer : IEqualityComparer<string>
    {
        public StringComparison stringComparision;

        public ElreVanIEqualityStringComparer()
        {
            stringComparision = StringComparison.InvariantCultureIgnoreCase;
        }

        public ElreVanIEqualityStringComparer(StringComparison comparisonType)
        {
            stringComparision = comparisonType;
        }

        public  bool Equals(string x, string y)
        {
            if (string.Compare(x, y, stringComparision) == 0)
                return true;

            return false;
        }

        public int GetHashCode(string obj)
        {
            // A null obj throws NullReferenceException here, because ToLower is called on it. The
            // string is lowercased under the culture the comparison uses, so strings that compare
            // equal hash alike.
            return (stringComparision <= StringComparison.CurrentCultureIgnoreCase ? obj.ToLower() : obj.ToLowerInvariant()).GetHashCode();
        }
    }
}
