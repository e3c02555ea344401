/*
 * Turns a file's base text into an array of LineData, one entry per line, each keeping its text
 * and the end-of-line sequence that ended it. Both public readers get a stream and hand it to
 * ReadFile. One stream comes from opening the pristine file the client names; the other comes from
 * the client's text base. ReadFile owns the stream and closes it through its StreamReader.
 */
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Threading;

using ManagedSVN;

using PriveLix.VS.Interface;
using SvnClient = PriveLix.Subversion.SvnClient;

namespace PriveLix.Core {

    public class FileContentProvider : IFileContentProvider {

        public LineData[] GetPristineContent(Client client, string fileName, Encoding encoding) {
            string pristineFileName = client.GetPristineFileName(fileName);
            // With no pristine file on disk, the result is an empty array rather than an
            // exception.
            if (!File.Exists(pristineFileName))
                return new LineData[] { };

            return ReadFile(File.OpenRead(pristineFileName), encoding);
        }

        /// <summary>
        /// The pristine content as the worker reads it (keywords not expanded, as in the pristine file).
        /// </summary>
        public static LineData[] GetTextBase(SvnClient client, string fileName, Encoding encoding, CancellationToken cancellationToken) {
            return ReadFile(client.GetTextBase(fileName, false, true, cancellationToken), encoding);
        }

        private static LineData[] ReadFile(Stream stream, Encoding encoding) {

            var lines = new List<LineData>();

            using (var reader = new StreamReader(stream, encoding)) {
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

                // Text after the last break becomes a final EOF line. A file ending in a break
                // gets no empty trailing entry, and an empty file gives an empty array.
                if (text.Length > 0)
                    lines.Add(new LineData(text.ToString(), EolType.EOF));
            }

            return lines.ToArray();
        }

    }

}
