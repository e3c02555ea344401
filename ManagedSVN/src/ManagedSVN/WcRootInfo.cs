/*
 * Holds a working-copy root path and an upgrade flag, both set once in the constructor and
 * read-only afterwards.
 */
using System.Runtime.InteropServices;

namespace ManagedSVN
{
    public class WcRootInfo
    {
        private string m_RootPath;
        private bool m_RequiresUpgrade;

        public WcRootInfo(string rootPath, [MarshalAs(UnmanagedType.U1)] bool requiresUpgrade)
        {
            m_RootPath = rootPath;
            m_RequiresUpgrade = requiresUpgrade;
        }

        public string RootPath { get { return m_RootPath; } }
        /// <summary>
        /// The getter and the constructor both marshal the flag as one byte instead of the default
        /// four-byte BOOL.
        /// </summary>
        public bool RequiresUpgrade { [return: MarshalAs(UnmanagedType.U1)] get { return m_RequiresUpgrade; } }
    }
}
