/*
 * Converts raw database values into nullable CLR types, and turns CLR values back into a form for
 * writing. For each target type, the object overload does the work: null and DBNull both become
 * null, a ColumnValue is unwrapped by recursing on its Value, and anything else goes through a
 * Convert call, a cast or special decoding. The ColumnValue and DbDataReader extension overloads
 * only check their arguments and pass the raw value on to that object overload. GetDbValue works
 * in the other direction and encodes Guid and TimeSpan the way GetGuid and GetTimeSpan decode
 * them, so those two types round-trip.
 */
using System;
using System.Data.Common;

namespace Lormevex.Core
{
    public static class DbValue
    {
        #region String

        /// <summary>
        /// Both null and DBNull give null, so callers cannot tell a missing value from a SQL NULL.
        /// Other values go through Convert.ToString, which formats numbers and dates with the
        /// current culture, so 3.5 may come back as "3,5".
        /// </summary>
        public static string GetString(object dbValue)
        {
            if (dbValue == null)
            {
                return null;
            }
            if (dbValue == DBNull.Value)
            {
                return null;
            }

            // The as-cast yields null for anything that is not a ColumnValue, so only wrappers
            // take the recursive path. Because the recursion repeats the same checks, nested
            // wrappers are unwrapped until a plain value or null remains.
            ColumnValue columnValue = dbValue as ColumnValue;
            if (columnValue != null)
            {
                return GetString(columnValue.Value);
            }
            return Convert.ToString(dbValue);
        }

        /// <summary>
        /// Unlike the object overload, a null receiver throws instead of returning null. A null
        /// wrapper is a caller error, while a wrapper holding null is a normal empty value.
        /// </summary>
        public static string GetString(this ColumnValue columnValue)
        {
            if (columnValue == null)
            {
                throw new ArgumentNullException("columnValue");
            }
            return GetString(columnValue.Value);
        }

        public static string GetString(this DbDataReader reader, string parameterName)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
            if (parameterName == null)
            {
                throw new ArgumentNullException("parameterName");
            }
            // The reader's indexer looks the column up by name and returns DBNull for a SQL NULL,
            // which the object overload maps to null. Whatever the provider's indexer throws for
            // an unknown name propagates unchanged.
            return GetString(reader[parameterName]);
        }

        #endregion

        #region Integer

        public static int? GetInteger(object dbValue)
        {
            if(dbValue == null)
            {
                return null;
            }
            if (dbValue == DBNull.Value)
            {
                return null;
            }

            ColumnValue columnValue = dbValue as ColumnValue;
            if (columnValue != null)
            {
                return GetInteger(columnValue.Value);
            }
            // Convert.ToInt32 accepts other numeric types and numeric strings. A long of
            // 3000000000 throws OverflowException, and a decimal is rounded to even: 2.5 becomes 2
            // and 3.5 becomes 4.
            return Convert.ToInt32(dbValue);
        }

        public static int? GetInteger(this ColumnValue columnValue)
        {
            if (columnValue == null)
            {
                throw new ArgumentNullException("columnValue");
            }
            return GetInteger(columnValue.Value);
        }

        public static int? GetInteger(this DbDataReader reader, string parameterName)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
            if (parameterName == null)
            {
                throw new ArgumentNullException("parameterName");
            }
            return GetInteger(reader[parameterName]);
        }

        #endregion

        #region Small Integer

        public static short? GetSmallInteger(object dbValue)
        {
            if (dbValue == null)
            {
                return null;
            }
            if (dbValue == DBNull.Value)
            {
                return null;
            }

            ColumnValue columnValue = dbValue as ColumnValue;
            if (columnValue != null)
            {
                return GetSmallInteger(columnValue.Value);
            }
            // A value outside the short range throws OverflowException; for example, an int of
            // 40000 fails because the maximum is 32767.
            return Convert.ToInt16(dbValue);
        }

        public static short? GetSmallInteger(this ColumnValue columnValue)
        {
            if (columnValue == null)
            {
                throw new ArgumentNullException("columnValue");
            }
            return GetSmallInteger(columnValue.Value);
        }

        public static short? GetSmallInteger(this DbDataReader reader, string parameterName)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
            if (parameterName == null)
            {
                throw new ArgumentNullException("parameterName");
            }
            return GetSmallInteger(reader[parameterName]);
        }

        #endregion

        #region Big Integer

        public static long? GetBigInteger(object dbValue)
        {
            if (dbValue == null)
            {
                return null;
            }
            if (dbValue == DBNull.Value)
            {
                return null;
            }

            ColumnValue columnValue = dbValue as ColumnValue;
            if (columnValue != null)
            {
                return GetBigInteger(columnValue.Value);
            }
            // Every integral type fits in a long except a ulong above long.MaxValue, which throws
            // OverflowException.
            return Convert.ToInt64(dbValue);
        }

        public static long? GetBigInteger(this ColumnValue columnValue)
        {
            if (columnValue == null)
            {
                throw new ArgumentNullException("columnValue");
            }
            return GetBigInteger(columnValue.Value);
        }

        public static long? GetBigInteger(this DbDataReader reader, string parameterName)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
            if (parameterName == null)
            {
                throw new ArgumentNullException("parameterName");
            }
            return GetBigInteger(reader[parameterName]);
        }

        #endregion

        #region Binary Array

        public static byte[] GetBinary(object dbValue)
        {
            if (dbValue == null)
            {
                return null;
            }
            if (dbValue == DBNull.Value)
            {
                return null;
            }

            ColumnValue columnValue = dbValue as ColumnValue;
            if (columnValue != null)
            {
                return GetBinary(columnValue.Value);
            }
            // This is a plain cast, not a conversion, so any non-array value throws
            // InvalidCastException. The caller receives the same array instance that was passed
            // in.
            return (byte[])dbValue;
        }

        public static byte[] GetBinary(this ColumnValue columnValue)
        {
            if (columnValue == null)
            {
                throw new ArgumentNullException("columnValue");
            }
            return GetBinary(columnValue.Value);
        }

        public static byte[] GetBinary(this DbDataReader reader, string parameterName)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
            if (parameterName == null)
            {
                throw new ArgumentNullException("parameterName");
            }
            return GetBinary(reader[parameterName]);
        }

        #endregion

        #region Boolean

        public static bool? GetBoolean(object dbValue)
        {
            if (dbValue == null)
            {
                return null;
            }
            if (dbValue == DBNull.Value)
            {
                return null;
            }

            ColumnValue columnValue = dbValue as ColumnValue;
            if (columnValue != null)
            {
                return GetBoolean(columnValue.Value);
            }
            // A short is tested before Convert.ToBoolean, so only exactly 1 gives true. A short of
            // 2 or -1 gives false, while an int of 2 skips this branch and Convert makes it true,
            // because Convert treats any non-zero number as true.
            if(dbValue is short)
            {
                return (short)dbValue == 1;
            }
            // Strings must read "True" or "False", ignoring case, or Convert.ToBoolean throws
            // FormatException.
            return Convert.ToBoolean(dbValue);
        }

        public static bool? GetBoolean(this ColumnValue columnValue)
        {
            if (columnValue == null)
            {
                throw new ArgumentNullException("columnValue");
            }
            return GetBoolean(columnValue.Value);
        }

        public static bool? GetBoolean(this DbDataReader reader, string parameterName)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
            if (parameterName == null)
            {
                throw new ArgumentNullException("parameterName");
            }
            return GetBoolean(reader[parameterName]);
        }

        #endregion

        #region DateTime

        public static DateTime? GetDateTime(object dbValue)
        {
            if (dbValue == null)
            {
                return null;
            }
            if (dbValue == DBNull.Value)
            {
                return null;
            }

            ColumnValue columnValue = dbValue as ColumnValue;
            if (columnValue != null)
            {
                return GetDateTime(columnValue.Value);
            }
            // A DateTime passes through unchanged, while a string is parsed with the current
            // culture, so the same text can give different dates on different machines.
            return Convert.ToDateTime(dbValue);
        }

        public static DateTime? GetDateTime(this ColumnValue columnValue)
        {
            if (columnValue == null)
            {
                throw new ArgumentNullException("columnValue");
            }
            return GetDateTime(columnValue.Value);
        }

        public static DateTime? GetDateTime(this DbDataReader reader, string parameterName)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
            if (parameterName == null)
            {
                throw new ArgumentNullException("parameterName");
            }
            return GetDateTime(reader[parameterName]);
        }

        #endregion

        #region Decimal

        public static decimal? GetDecimal(object dbValue)
        {
            if (dbValue == null)
            {
                return null;
            }
            if (dbValue == DBNull.Value)
            {
                return null;
            }

            ColumnValue columnValue = dbValue as ColumnValue;
            if (columnValue != null)
            {
                return GetDecimal(columnValue.Value);
            }
            // Convert.ToDecimal turns a double or float into a decimal; a value too large for
            // decimal, or NaN, throws OverflowException.
            return Convert.ToDecimal(dbValue);
        }

        public static decimal? GetDecimal(this ColumnValue columnValue)
        {
            if (columnValue == null)
            {
                throw new ArgumentNullException("columnValue");
            }
            return GetDecimal(columnValue.Value);
        }

        public static decimal? GetDecimal(this DbDataReader reader, string parameterName)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
            if (parameterName == null)
            {
                throw new ArgumentNullException("parameterName");
            }
            return GetDecimal(reader[parameterName]);
        }

        #endregion

        #region Guid

        public static Guid? GetGuid(object dbValue)
        {
            if (dbValue == null)
            {
                return null;
            }
            if (dbValue == DBNull.Value)
            {
                return null;
            }

            ColumnValue columnValue = dbValue as ColumnValue;
            if (columnValue != null)
            {
                return GetGuid(columnValue.Value);
            }

            // A byte array is read as the 16 bytes a Guid is built from, in the order
            // Guid.ToByteArray produces. That makes this branch the inverse of GetDbValue. An
            // array of any other length throws ArgumentException.
            byte[] bytes = dbValue as byte[];
            if (bytes != null)
            {
                return new Guid(bytes);
            }

            // An unboxing cast: a Guid held as text is not parsed and throws InvalidCastException.
            return (Guid)dbValue;
        }

        public static Guid? GetGuid(this ColumnValue columnValue)
        {
            if (columnValue == null)
            {
                throw new ArgumentNullException("columnValue");
            }
            return GetGuid(columnValue.Value);
        }

        public static Guid? GetGuid(this DbDataReader reader, string parameterName)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
            if (parameterName == null)
            {
                throw new ArgumentNullException("parameterName");
            }
            return GetGuid(reader[parameterName]);
        }

        #endregion

        #region TimeSpan

        public static TimeSpan? GetTimeSpan(object dbValue)
        {
            if (dbValue == null)
            {
                return null;
            }
            if (dbValue == DBNull.Value)
            {
                return null;
            }

            ColumnValue columnValue = dbValue as ColumnValue;
            if (columnValue != null)
            {
                return GetTimeSpan(columnValue.Value);
            }

            // A decimal or long is taken as a count of 100-nanosecond ticks. For example,
            // 600000000 ticks is 60 seconds, giving a TimeSpan of one minute. A decimal with a
            // fraction is rounded by Convert.ToInt64. Other numeric types such as int skip this
            // branch and reach the cast below.
            if (dbValue is decimal || dbValue is long)
            {
                return TimeSpan.FromTicks(Convert.ToInt64(dbValue));
            }
            // Only a boxed TimeSpan survives this unboxing cast; anything else throws
            // InvalidCastException.
            return (TimeSpan)dbValue;
        }

        public static TimeSpan? GetTimeSpan(this ColumnValue columnValue)
        {
            if (columnValue == null)
            {
                throw new ArgumentNullException("columnValue");
            }
            return GetTimeSpan(columnValue.Value);
        }

        public static TimeSpan? GetTimeSpan(this DbDataReader reader, string parameterName)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
            if (parameterName == null)
            {
                throw new ArgumentNullException("parameterName");
            }
            return GetTimeSpan(reader[parameterName]);
        }

        #endregion

        /// <summary>
        /// Prepares a CLR value for writing. Null becomes DBNull.Value, and Guid and TimeSpan are
        /// encoded into the shapes GetGuid and GetTimeSpan read back. All other values, including a
        /// ColumnValue, are returned unchanged.
        /// </summary>
        public static object GetDbValue(object dbValue)
        {
            if (dbValue == null)
            {
                return DBNull.Value;
            }

            if(dbValue is Guid)
            {
                // ToByteArray yields 16 bytes, which the byte-array branch of GetGuid turns back
                // into the same Guid.
                return ((Guid)dbValue).ToByteArray();
            }

            if (dbValue is TimeSpan)
            {
                // The tick count is a long, and GetTimeSpan's long branch rebuilds the same
                // TimeSpan from it; for example, 90 seconds is stored as 900000000.
                return ((TimeSpan)dbValue).Ticks;
            }

            return dbValue;
        }
    }
}
