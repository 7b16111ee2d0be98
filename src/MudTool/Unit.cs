using System;
using System.Collections.Generic;

namespace MudTool
{
    public static class Unit
    {
        /// <summary>
        /// First day of a new game, and the epoch that saves count days and weeks from; it never
        /// changes.
        /// </summary>
        public static readonly DateTime StartTime = new DateTime(2018, 1, 1);
        public const string vision = "1.0.0";
        public const string channel_id = "local";
        /// <summary>
        /// Chinese numeral for each digit 0-9.
        /// </summary>
        public static readonly string[] NumUnit = { "零", "一", "二", "三", "四", "五", "六", "七", "八", "九" };
        /// <summary>
        /// Result of the last successful server login; null until then.
        /// </summary>
        public static Dictionary<string, object> loginData;
    }
}
