/*
 * Turns a byte count into display text by dividing it by 1024 until it drops below 1024 or reaches
 * TB, the largest unit.
 */
using System.Globalization;

namespace Torrira.WebService.Tools.Common
{
    public static class FileTools
    {
        private static readonly string[] m_units = { "B", "KB", "MB", "GB", "TB" };

        /// <summary>
        /// Size for display, e.g. 512 gives "512 B" and 2048000 gives "1.95 MB".
        /// </summary>
        public static string ReturnSizeString(long _size)
        {
            double size = _size;
            int unit = 0;
            // The unit cap keeps very large sizes in TB; for example, 2^50 bytes shows as "1024
            // TB" instead of moving on to a missing unit.
            while (size >= 1024 && unit < m_units.Length - 1)
            {
                size /= 1024;
                unit++;
            }
            // Bytes show whole numbers, and larger units show at most two decimals with the
            // current culture's separator.
            return size.ToString(unit == 0 ? "0" : "0.##", CultureInfo.CurrentCulture) + " " + m_units[unit];
        }
    }
}
