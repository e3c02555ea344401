namespace PriveLix.VS.Interface
{
    public class LineData
    {
        public readonly string Text;
        public readonly EolType EolType;

        public LineData( string text, EolType eolType )
        {
            this.Text = text;
            this.EolType = eolType;
        }

    }
}
