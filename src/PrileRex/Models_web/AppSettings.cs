/*
 * Plain settings holder in which every property is a required string, so an object initializer
 * must assign all of them. Any numeric, size or on/off value must be parsed by the code that reads
 * it.
 */
namespace PrileRex.Models_web
{
    public class AppSettings
    {
        public required string EnableBrowserLink { get; set; }

        /// <summary>
        /// The A4-prefixed group holds page margins, row, cell count, padding and font size values,
        /// all kept as text.
        /// </summary>
        public required string A4MarginTop { get; set; }

        public required string A4MarginBottom { get; set; }

        public required string A4MarginLeft { get; set; }

        public required string A4MarginRight { get; set; }

        public required string A4EachRow { get; set; }

        public required string A4CellsCnt { get; set; }

        public required string A4CellPadding { get; set; }

        public required string A4FontSize { get; set; }


        /// <summary>
        /// The Thr-prefixed group holds row, cell count, cell size, padding, empty-line and font
        /// values, also as text.
        /// </summary>
        public required string ThrEachRow { get; set; }

        public required string ThrCellsCnt { get; set; }

        public required string ThrCellH { get; set; }

        public required string ThrCellW { get; set; }

        public required string ThrCellPadding { get; set; }

        public required string ThrEmptyLine { get; set; }

        public required string ThrFontH { get; set; }

        public required string ThrFontS { get; set; }

        public required string ThrFontS2 { get; set; }


        /// <summary>
        /// Application name, version and update info, database address and port, and UI toggles,
        /// each stored as an unparsed string.
        /// </summary>
        public required string AppVer { get; set; }

        public required string AppName { get; set; }

        public required string AppUpdate { get; set; }

        public required string DbIp { get; set; }

        public required string DbPort { get; set; }

        public required string PShowCounters { get; set; }

        public required string Round { get; set; }

        public required string ToolbarR { get; set; }

        public required string ToolbarItem { get; set; }

        public required string Online { get; set; }

    }
}
