namespace TaxDeed.Domain.Entities
{
    /// <summary>
    /// Null-safe string helpers used across the program; a null string reads as "".
    /// </summary>
    public static class StringExtensions
    {
        public static string NullSafeTrim(this string value)
        {
            return value == null ? "" : value.Trim();
        }

        public static string NullSafeTrimToLower(this string value)
        {
            return value.NullSafeTrim().ToLower();
        }

        public static string NullSafeTrimToUpper(this string value)
        {
            return value.NullSafeTrim().ToUpper();
        }

        /// <summary>
        /// The form used for comparing codes: trimmed and lower case.
        /// </summary>
        public static string CompareValue(this string value)
        {
            return value.NullSafeTrimToLower();
        }

        public static bool IsEmpty(this string value)
        {
            return value.NullSafeTrim().Length == 0;
        }

        public static bool IsNotEmpty(this string value)
        {
            return !value.IsEmpty();
        }

        /// <summary>
        /// Up to length characters from the start; a shorter string is returned whole.
        /// </summary>
        public static string Left(this string value, int length)
        {
            value = value ?? "";
            return value.Length <= length ? value : value.Substring(0, length);
        }

        public static string Right(this string value, int length)
        {
            value = value ?? "";
            return value.Length <= length ? value : value.Substring(value.Length - length);
        }
    }
}
