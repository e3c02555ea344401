using System.IO;
using System.Text;
using System.Collections.Generic;

using ManagedSVN;

using PriveLix.VS.Interface;

namespace PriveLix.Core {

    public class FileContentProvider : IFileContentProvider {

        public LineData[] GetPristineContent(Client client, string fileName, Encoding encoding) {
            string pristineFileName = client.GetPristineFileName(fileName);
            if (!File.Exists(pristineFileName))
                return new LineData[] { };

            return ReadFile(pristineFileName, encoding);
        }

        private static LineData[] ReadFile(string fileName, Encoding encoding) {

            var lines = new List<LineData>();

            using (var reader = new StreamReader(fileName, encoding)) {
                var text = new StringBuilder(1024);
                while (true) {

                    int current = reader.Read();
                    if (current == -1)
                        break;

                    if (current != '\n' && current != '\r') {
                        text.Append((char)current);
                        continue;
                    }

                    EolType eolType;
                    if (current == '\n')
                        eolType = EolType.LF;
                    else if (reader.Peek() == '\n') {
                        reader.Read();
                        eolType = EolType.CRLF;
                    }
                    else
                        eolType = EolType.CR;

                    lines.Add(new LineData(text.ToString(), eolType));
                    text.Length = 0;

                }

                if (text.Length > 0)
                    lines.Add(new LineData(text.ToString(), EolType.EOF));
            }

            return lines.ToArray();
        }

    }

}
