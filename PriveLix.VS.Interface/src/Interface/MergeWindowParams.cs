/*
 * Plain settable bag of four file paths (theirs, mine, base and merged) and their four display
 * labels, all null until set.
 */
namespace PriveLix.VS.Interface
{
    public class MergeWindowParams
    {
        public string TheirsPath { get; set; }
        public string MinePath { get; set; }
        public string BasePath { get; set; }
        public string MergedPath { get; set; }
        public string TheirsLabel { get; set; }
        public string MineLabel { get; set; }
        public string BaseLabel { get; set; }
        public string MergedLabel { get; set; }
    }
}
