using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace PriveLix.Worker
{
    /// <summary>
    /// The pipe to the client, in the clients' binary format (WorkerProcess in ManagedSVN and
    /// PriveLix.Subversion): little-endian Int32 for codes, bools, lengths and counts; a string is a
    /// UTF-8 byte length and the bytes, -1 for null.
    /// </summary>
    static class Ipc
    {
        // Reply codes the clients read (ManagedSVN.IpcResponse).
        public const int Success = 0, Terminator = 1, Failure = 2, StatusItem = 3, TranslatedLine = 4,
            Notify = 5, AuthPrompt = 7, SslTrustPrompt = 8, AuthAccepted = 9;

        static BinaryReader reader;
        static BinaryWriter writer;

        /// <summary>True while serving a PriveLix.Subversion request: handles are Int64 and notifications carry a URL.</summary>
        public static bool P;

        public static void Open(Stream input, Stream output)
        {
            reader = new BinaryReader(input);
            writer = new BinaryWriter(new BufferedStream(output));
        }

        public static int Int() => reader.ReadInt32();
        public static bool Bool() => reader.ReadInt32() != 0;
        public static long Handle() => P ? reader.ReadInt64() : reader.ReadInt32();

        public static string Str()
        {
            int len = reader.ReadInt32();
            return len < 0 ? null : Encoding.UTF8.GetString(reader.ReadBytes(len));
        }

        public static string[] Strs()
        {
            int count = reader.ReadInt32();
            if (count < 0)
                return null;
            var values = new string[count];
            for (int i = 0; i < count; i++)
                values[i] = Str();
            return values;
        }

        public static Dictionary<string, string> Map()
        {
            int count = reader.ReadInt32();
            if (count < 0)
                return null;
            var map = new Dictionary<string, string>();
            for (int i = 0; i < count; i++)
                map[Str()] = Str();
            return map;
        }

        public static void Put(int val) => writer.Write(val);
        public static void Put(bool val) => writer.Write(val ? 1 : 0);
        public static void Put(byte[] data) { writer.Write(data.Length); writer.Write(data); }

        public static void Put(string val)
        {
            if (val == null)
                writer.Write(-1);
            else
                Put(Encoding.UTF8.GetBytes(val));
        }

        public static void Put(IList<string> vals)
        {
            writer.Write(vals == null ? -1 : vals.Count);
            if (vals != null)
                foreach (var v in vals)
                    Put(v);
        }

        public static void Put(IDictionary<string, string> map)
        {
            writer.Write(map == null ? -1 : map.Count);
            if (map != null)
                foreach (var pair in map)
                {
                    Put(pair.Key);
                    Put(pair.Value);
                }
        }

        public static void Flush() => writer.Flush();

        /// <summary>Ends a success reply whose code and payload are written: the terminator, then flush.</summary>
        public static void End()
        {
            Put(Terminator);
            Flush();
        }

        /// <summary>Writes an error chain, outermost entry first, each followed by a has-next flag.</summary>
        public static void PutErrors(IList<SvnError> chain)
        {
            for (int i = 0; i < chain.Count; i++)
            {
                Put(chain[i].Code);
                Put(chain[i].Message);
                Put(i + 1 < chain.Count);
            }
        }

        public static void Fail(IList<SvnError> chain)
        {
            Put(Failure);
            PutErrors(chain);
            Flush();
        }

        /// <summary>A notification (code 5) in the layout of the client being served.</summary>
        public static void SendNotify(string path, int action, int kind, int propState, int contentState, int revision)
        {
            Put(Notify);
            Put(path);
            if (P)
                Put((string)null);
            Put(action);
            Put(kind);
            Put(propState);
            Put(contentState);
            Put(revision);
            Put(false);
            Flush();
        }
    }

    /// <summary>One entry of an error chain: an svn error code and its message.</summary>
    class SvnError
    {
        public readonly int Code;
        public readonly string Message;

        public SvnError(int code, string message)
        {
            Code = code;
            Message = message;
        }
    }

    /// <summary>A failed request; the chain goes to the client as a failure reply.</summary>
    class SvnFailure : Exception
    {
        public readonly List<SvnError> Chain;

        public SvnFailure(List<SvnError> chain) : base(chain.Count > 0 ? chain[0].Message : "")
        {
            Chain = chain;
        }

        public SvnFailure(int code, string message) : this(new List<SvnError> { new SvnError(code, message) })
        {
        }

        public bool Has(params int[] codes) => Chain.Exists(e => Array.IndexOf(codes, e.Code) >= 0);
    }
}
