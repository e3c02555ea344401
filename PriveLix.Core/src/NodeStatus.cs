/*
 * An immutable pair of a node's visual status and its raw Subversion status, compared by value on
 * both parts.
 */
namespace PriveLix.Core
{
    public struct NodeStatus
    {
        public readonly VisualStatus IntegralStatus;
        public readonly RawStatus RawStatus;

        public NodeStatus(VisualStatus integralStatus, RawStatus rawStatus)
        {
            this.IntegralStatus = integralStatus;
            this.RawStatus = rawStatus;
        }

        public override bool Equals(object obj)
        {
            if (obj is NodeStatus)
            {
                NodeStatus other = (NodeStatus)obj;
                // RawStatus == compares all of its fields, so this equality is field by field.
                return (this.IntegralStatus == other.IntegralStatus) && (this.RawStatus == other.RawStatus);
            }
            else
                return false;
        }

        public override int GetHashCode()
        {
            // The two hashes are summed, so values that are equal give equal hashes, as Equals
            // requires.
            return this.IntegralStatus.GetHashCode() + this.RawStatus.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format("[IntegralStatus: {0}, RawStatus: {1}]", this.IntegralStatus, this.RawStatus);
        }

        /// <summary>
        /// Shared value for a node whose status is not known, built from RawStatus.UnknownStatus.
        /// </summary>
        public static NodeStatus UnknownStatus = new NodeStatus(VisualStatus.Unknown, RawStatus.UnknownStatus);
    }
}
