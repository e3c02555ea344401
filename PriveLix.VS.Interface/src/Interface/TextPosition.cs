/*
 * Mutable line and column pair that is compared by value, with both fields public.
 */
namespace PriveLix.VS.Interface
{
    public class TextPosition
    {
        public int Line;
        public int Column;

        public TextPosition( int line, int column )
        {
            Line = line;
            Column = column;
        }

        public override int GetHashCode()
        {
            // Column is weighted by 29 so that swapped coordinates usually differ: (2,3) hashes to
            // 89 but (3,2) to 61. Because the fields are mutable, changing one while the object
            // sits in a hash set breaks lookup.
            return Line + 29 * Column;
        }

        public override bool Equals(object obj)
        {
            if (this == obj)
            {
                return true;
            }
            TextPosition def = obj as TextPosition;
            if (def == null)
            {
                return false;
            }
            if (Line != def.Line)
            {
                return false;
            }
            if (Column != def.Column)
            {
                return false;
            }
            return true;
        }


    }
}
