using System.Globalization;

namespace MudTool
{
    /// <summary>
    /// Parses config text. Text that is not a number gives 0.
    /// </summary>
    public static class MyConvert
    {
        /// <summary>
        /// A fractional value is truncated, so "2.5" gives 2.
        /// </summary>
        public static int StringToInt(string str)
        {
            int value;
            if (int.TryParse(str, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                return value;
            return (int)StringToFloat(str);
        }

        public static float StringToFloat(string str)
        {
            float value;
            float.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
            return value;
        }
    }
}
