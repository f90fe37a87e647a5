using System.Globalization;

namespace Architect.TableSources
{
    /// <summary>
    /// Sizes of the row header, where the grids show each row's number.
    /// </summary>
    public static class RowHeaderDefinitions
    {
        /// <summary>
        /// Width of one digit of the row number.
        /// </summary>
        public const double DigitWidth = 8;

        /// <summary>
        /// Room left around the row number.
        /// </summary>
        public const double Padding = 12;

        /// <summary>
        /// The header is wide enough for the number of the last row: 9 rows give one digit, 10 to
        /// 99 rows two digits, and so on.
        /// </summary>
        public static double GetRowHeaderWidth(int rowsCount)
        {
            return (rowsCount.ToString(CultureInfo.InvariantCulture).Length * DigitWidth) + Padding;
        }
    }
}
