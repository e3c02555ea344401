/*
 * Contract that gives both a glyph index and a status value for a file path.
 */
namespace PriveLix.VS
{
    public interface ISccStatusProvider
    {
        void GetSccGlyph(string path, out int glyph, out uint sccStatus);
    }
}
