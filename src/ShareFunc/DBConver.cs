/*
 * Lenient converters: text is parsed with invariant culture, and bad input yields 0 or null
 * instead of throwing.
 */
using System;
using System.Globalization;

namespace ShareFunc
{
    /// <summary>
    /// 資料型別轉換：無法轉換時給 0 或 null
    /// </summary>
    public static class DBConver
    {
        public static decimal ToDecimal(object value)
        {
            decimal d;
            // NumberStyles.Number allows thousands separators: "1,234.5" gives 1234.5; null or
            // "abc" gives 0.
            return decimal.TryParse(Convert.ToString(value), NumberStyles.Number, CultureInfo.InvariantCulture, out d) ? d : 0;
        }

        /// <summary>
        /// The cast truncates, so 3.9 becomes 3; values beyond int range throw OverflowException.
        /// </summary>
        public static int ToInt(object value) { return (int)ToDecimal(value); }

        public static short ToShort(object value) { return (short)ToDecimal(value); }

        public static DateTime? ToDate(object value)
        {
            DateTime d;
            return DateTime.TryParse(Convert.ToString(value), CultureInfo.InvariantCulture, DateTimeStyles.None, out d) ? d : (DateTime?)null;
        }

        /// <summary>
        /// 1234.5 gives "1,234.5" and 1234 gives "1,234".
        /// </summary>
        public static string ToMoney(decimal value) { return value.ToString("#,0.##", CultureInfo.InvariantCulture); }
    }
}
