using System.Collections;
using Microsoft.VisualStudio.OLE.Interop;
using PriveLix.VS.Interface;
using PriveLix;
using Microsoft.VisualStudio.VSIP;
using System.Runtime.Serialization.Formatters.Binary;

namespace PriveLix.VS {
  internal class UserPropertyStorage : IUserPropertyBag, IUserPropertyStorage {
    private Hashtable hashtable;

    public UserPropertyStorage() {
      hashtable = new Hashtable();
    }

    public object GetVariable(string prop) {
      if (hashtable == null)
        return null;
      return hashtable[(object)prop];
    }

    public void SetVariable(string prop, object value) {
      if (value == null) {
        hashtable.Remove(prop);
        return;
      }
      hashtable[(object)prop] = value;
    }

    public void Clear() {
      hashtable.Clear();
    }

    public void BulkLoad(IStream stream) {
      NativeMethods.DataStreamFromComStream dataStream = new NativeMethods.DataStreamFromComStream(stream);
      if (dataStream.Length > 0L) {
        BinaryFormatter formatter = new BinaryFormatter();
        // Method may return null
        hashtable = formatter.Deserialize(dataStream) as Hashtable;
        if (hashtable == null) hashtable = new Hashtable();
      }
      else hashtable = new Hashtable();
    }

    public void BulkSave(IStream stream) {
      NativeMethods.DataStreamFromComStream dataStream = new NativeMethods.DataStreamFromComStream(stream);
      BinaryFormatter formatter = new BinaryFormatter();
      formatter.Serialize(dataStream, hashtable);
    }
  }
}
