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
            Process current;
            Process owned = this.m_handle;
            int hasHandle;
            if (owned == null) {
                hasHandle = 0;
            } else {
                hasHandle = 1;
            }
            if ((((byte)(hasHandle)) != 0)) {
                current = owned;
                if (current != null) {
                    ((IDisposable)current).Dispose();
                }
            }
            GC.KeepAlive(this);
        }
        
        private bool valid()
        {
            int isValid;
            if ((this.m_handle == null)
                        == false) {
                isValid = 1;
            } else {
                isValid = 0;
            }
            return (((byte)(isValid)) != 0);
        }   
        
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
