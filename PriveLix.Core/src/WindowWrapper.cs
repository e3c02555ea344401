/*
 * Wraps a raw window handle as an IWin32Window so it can serve as a Windows Forms dialog owner.
 */
using System;
using System.Windows.Forms;

namespace PriveLix.Core {
	public class WindowWrapper : IWin32Window {
		private IntPtr handle;
		public WindowWrapper(IntPtr handle) {
			this.handle = handle;
		}
		public IntPtr Handle {
			get {
				return this.handle;
			}
		}
	}
}
