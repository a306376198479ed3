/*
 * Plain data for one row of a split filter grid: source file, address, check state, date range and
 * a name.
 */
using System;

namespace SyviZo.Models
{
    public class DateSplitFilter
    {
        public string EmailAddress { get; set; }
        public string FileName { get; set; }
        public string FilePath { get; set; }
        public bool IsChecked { get; internal set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string Name { get; set; }
    }
}
