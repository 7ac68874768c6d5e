using System;
using System.DirectoryServices;     // DirectoryEntry

namespace ElreVan.DirectoryServices
{
    /// <summary>
    /// Reads single-valued attributes of a DirectoryEntry. A missing attribute gives null.
    /// </summary>
    public static class DirectoryEntryExtensions
    {
        public static string GetString(this DirectoryEntry entry, string name)
        {
            object value = entry.Properties[name].Value;
            return value == null ? null : value.ToString();
        }

        public static int? GetInteger(this DirectoryEntry entry, string name)
        {
            object value = entry.Properties[name].Value;
            return value == null ? (int?)null : Convert.ToInt32(value);
        }

        /// <summary>
        /// Active Directory stores an interval as a negative count of 100 ns units (Integer8).
        /// Through Windows' ADSI the value is a large-integer object with HighPart and LowPart;
        /// through Mono it is text.
        /// </summary>
        public static TimeSpan? GetTimeSpanFromInteger8(this DirectoryEntry entry, string name)
        {
            object value = entry.Properties[name].Value;
            if (value == null)
                return null;

            long ticks;
            if (value is string || value is long)
                ticks = Convert.ToInt64(value);
            else
            {
                Type type = value.GetType();
                long highPart = Convert.ToInt64(type.InvokeMember("HighPart", System.Reflection.BindingFlags.GetProperty, null, value, null));
                long lowPart = Convert.ToInt64(type.InvokeMember("LowPart", System.Reflection.BindingFlags.GetProperty, null, value, null));
                ticks = (highPart << 32) | (uint)lowPart;
            }
            return TimeSpan.FromTicks(-ticks);
        }

        /// <summary>
        /// Whole minutes of the interval, or null when there is none.
        /// </summary>
        public static int? ConvertTimeSpanToMinutes(this TimeSpan? timeSpan)
        {
            return timeSpan.HasValue ? (int?)timeSpan.Value.TotalMinutes : null;
        }
    }
}
