/*
 * Builds the text of an iCalendar file that holds one timed event. The constructor stores the UTC
 * start and end, the time zone, the summary, the location and an optional description, and nothing
 * changes them afterwards. ToString then writes, in order, the VCALENDAR header, a VTIMEZONE block
 * whose offsets come from formatOffset, and a VEVENT whose start and end are converted from UTC
 * into that zone.
 */
using System;
using System.Text;

namespace Shared {
    public sealed class ICSFile
    {
        readonly private DateTime fromUTC;
        readonly private DateTime toUTC;
        readonly private TimeZoneInfo timeZoneInfo;
        readonly private string summary;
        readonly private string location;
        readonly private string? description;


        public static readonly string ProgId = "Outlook.File.ICalendar";

        public ICSFile(DateTime fromUTC, DateTime toUTC, TimeZoneInfo timeZoneInfo,  string summary, string location, string? description = default)
        {
            this.fromUTC = fromUTC;
            this.toUTC = toUTC;
            this.timeZoneInfo = timeZoneInfo;
            this.summary = summary;
            this.location = location;
            this.description = description;
        }


        /// <summary>
        /// Renders the zone's UTC offset at dt as a sign followed by four digits, so a -5 h offset
        /// gives -0500 and +5:30 gives +0530. The sign is added by hand because the hhmm TimeSpan
        /// format prints none.
        /// </summary>
        private string formatOffset(DateTime dt) {
            var offsetRead = timeZoneInfo.GetUtcOffset(dt);
            return ((offsetRead.TotalMinutes < 0) ? "-" : "+") +
                   offsetRead.ToString("hhmm");
        }

        public override string ToString()
        {
            var tr = new StringBuilder();
            // One clock reading feeds both UID and DTSTAMP. Seconds are written as a literal 00,
            // so a reading of 14:37:52 becomes T143700.
            var dt = DateTime.UtcNow;
            //# VCALENDAR/Metadata
            tr.AppendLine("BEGIN:VCALENDAR");
            tr.AppendLine("VERSION:2.0");
            tr.AppendLine("PRODID:"+ProgId);
            tr.AppendLine("CALSCALE:GREGORIAN");
            tr.AppendLine("METHOD:PUBLISH");

            //# VTIMEZONE
            tr.AppendLine("BEGIN:VTIMEZONE");
            tr.AppendLine("TZID:"+ timeZoneInfo.Id);
            tr.AppendLine("BEGIN:STANDARD");
            tr.AppendLine("TZOFFSETFROM:"+this.formatOffset(this.fromUTC));
            tr.AppendLine("TZOFFSETTO:"+this.formatOffset(this.toUTC));
            tr.AppendLine("END:STANDARD");
            tr.AppendLine("END:VTIMEZONE");

            //# VEVENTs
            tr.AppendLine("BEGIN:VEVENT");
            //-# UID: Guid followed by the DTSTAMP.
            tr.AppendLine("UID:"+Guid.NewGuid().ToString()+dt.ToString("yyyyMMddTHHmm00"));
            tr.AppendLine("DTSTAMP:"+dt.ToString("yyyyMMddTHHmm00")+"Z");
            // ConvertTimeFromUtc throws for a DateTime whose Kind is Local. The zone's local time
            // is written with a TZID parameter and no Z suffix.
            tr.AppendLine($"DTSTART;TZID={this.timeZoneInfo.Id}:{TimeZoneInfo.ConvertTimeFromUtc(this.fromUTC, this.timeZoneInfo):yyyyMMddTHHmm00}");
            tr.AppendLine($"DTEND;TZID={this.timeZoneInfo.Id}:{TimeZoneInfo.ConvertTimeFromUtc(this.toUTC, this.timeZoneInfo):yyyyMMddTHHmm00}");
            // Line breaks become spaces so that each value stays on one content line, and trailing
            // whitespace is dropped.
            tr.AppendLine("SUMMARY:"+summary.ReplaceLineEndings(" ").TrimEnd());
            tr.AppendLine("LOCATION:"+location.ReplaceLineEndings(" ").TrimEnd());
            // A null, empty or whitespace-only description leaves the DESCRIPTION line out.
            if(!String.IsNullOrWhiteSpace(description)) {
                tr.AppendLine("DESCRIPTION:" + description.ReplaceLineEndings(" ").TrimEnd());
            }
            tr.AppendLine("PRIORITY:3");
            tr.AppendLine("END:VEVENT");
            tr.AppendLine("END:VCALENDAR");
          return tr.ToString();
        }
    }
}
