/*
 * Small records, keyed by a path and a directory flag, with value equality so they can be compared
 * and used as hash keys. Node and NodePair compare their strings with ==, which is ordinal and
 * case-sensitive. Each subclass's Equals accepts only its own type and also compares its extra
 * field. NodeWithResult and NodePairWithResult carry a mutable Result that is left out of their
 * hash, so changing it does not change the hash code.
 */
namespace PriveLix.Core
{
    public class Node
    {
        public readonly string Path;
        public readonly bool IsDir;

        public Node(string path, bool isDir)
        {
            Path = path;
            IsDir = isDir;
        }

        public override bool Equals(object obj)
        {
            return obj is Node && Equals((Node)obj);
        }

        private bool Equals(Node other)
        {
            return Path == other.Path && IsDir == other.IsDir;
        }

        public override int GetHashCode()
        {
            // A null path counts as 0. Node("a", true) hashes to "a".GetHashCode() plus 1, because
            // true hashes to 1 and false to 0.
            return (Path != null ? Path.GetHashCode() : 0) + IsDir.GetHashCode();
        }
    }

    public class NodeWithResult : Node
    {
        public bool Result;

        public NodeWithResult(string path, bool isDir)
            : base(path, isDir)
        {
            // Result starts as true for every new instance and changes only when a caller sets it.
            Result = true;
        }

        public override bool Equals(object obj)
        {
            return obj is NodeWithResult && Equals((NodeWithResult)obj);
        }

        private bool Equals(NodeWithResult other)
        {
            // Equality includes Result, so two nodes with the same path and kind but different
            // results are unequal even though their hashes match.
            return base.Equals(other) && Result == other.Result;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    public class NodeWithMember : Node
    {
        public readonly bool IsMember;

        public NodeWithMember(string path, bool isDir, bool isMember)
            : base(path, isDir)
        {
            IsMember = isMember;
        }

        public override bool Equals(object obj)
        {
            return obj is NodeWithMember && Equals((NodeWithMember)obj);
        }

        private bool Equals(NodeWithMember other)
        {
            return base.Equals(other) && IsMember == other.IsMember;
        }

        public override int GetHashCode()
        {
            // IsMember adds 1 to the base hash when true and 0 when false.
            return base.GetHashCode() + IsMember.GetHashCode();
        }
    }

    public class NodePair
    {
        public readonly string Source;
        public readonly string Destination;
        public readonly bool IsDir;

        public NodePair(string source, string destination, bool isDir)
        {
            Source = source;
            Destination = destination;
            IsDir = isDir;
        }

        public override bool Equals(object obj)
        {
            return obj is NodePair && Equals((NodePair)obj);
        }

        private bool Equals(NodePair other)
        {
            return Source == other.Source && Destination == other.Destination && IsDir == other.IsDir;
        }

        public override int GetHashCode()
        {
            // Null parts count as 0. Because the parts are added, swapping Source and Destination
            // gives the same hash, but Equals still tells the two apart.
            return (Source != null ? Source.GetHashCode() : 0) + (Destination != null ? Destination.GetHashCode() : 0) + IsDir.GetHashCode();
        }
    }

    public class NodePairWithResult : NodePair
    {
        public bool Result;

        public NodePairWithResult(string source, string destination, bool isDir)
            : base(source, destination, isDir)
        {
            Result = true;
        }

        public override bool Equals(object obj)
        {
            return obj is NodePairWithResult && Equals((NodePairWithResult)obj);
        }

        private bool Equals(NodePairWithResult other)
        {
            return base.Equals(other) && Result == other.Result;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
