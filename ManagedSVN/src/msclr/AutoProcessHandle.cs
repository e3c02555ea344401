/*
 * Wraps a Process so that disposing the wrapper disposes the process, while op_MemberSelection
 * hands the wrapped Process out without giving up ownership.
 */
namespace msclr {
    using System;
    using System.Diagnostics;
    
    internal class AutoProcessHandle : IDisposable {
        private Process m_handle;

        public AutoProcessHandle(Process _ptr) {
            m_handle = _ptr;
        }
        
        public Process op_MemberSelection() {
            return m_handle;
        }
        
        private void ReleaseHandle()
        {
            Process owned = this.m_handle;
            if (owned != null) {
                owned.Dispose();
            }
            GC.KeepAlive(this);
        }
        
        private bool valid()
        {
            return this.m_handle != null;
        }   
        
        /// <summary>
        /// Only a call with disposing set to true releases the Process, and a null handle is
        /// skipped.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing) {
                ReleaseHandle();
            }
        }
    
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }    
    }
}
