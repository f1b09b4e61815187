/*
 * Converts to int, falling back to 0; an object goes through Convert.ToString first, so a boxed
 * 1.5 becomes "1.5" and yields 0.
 */
using System;

namespace Commons
{
    /// <summary>类型转换，转换不了时取 0</summary>
    public static class TypeConverter
    {
        public static int StrToInt(string value)
        {
            int result;
            return int.TryParse(value, out result) ? result : 0;
        }

        public static int ObjectToInt(object value)
        {
            return value == null ? 0 : StrToInt(Convert.ToString(value));
        }
    }
}
