/*
 * Keeps per-user option values in a table and stores the whole table in a stream with
 * BinaryFormatter. Loading replaces the table and always leaves a non-null one behind. Only the
 * types the binder accepts are read back.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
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
      // Returns null for an unknown name as well as for a missing table.
      if (hashtable == null)
        return null;
      return hashtable[(object)prop];
    }

    public void SetVariable(string prop, object value) {
      // A null value removes the entry rather than storing null.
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
      // An empty stream, as well as one whose root object is not a Hashtable, gives an empty
      // table.
      if (dataStream.Length > 0L) {
        BinaryFormatter formatter = new BinaryFormatter();
        formatter.Binder = new StoredTypesBinder();
        // Method may return null
        hashtable = formatter.Deserialize(dataStream) as Hashtable;
        if (hashtable == null) hashtable = new Hashtable();
      }
      else hashtable = new Hashtable();
    }

    public void BulkSave(IStream stream) {
      NativeMethods.DataStreamFromComStream dataStream = new NativeMethods.DataStreamFromComStream(stream);
      BinaryFormatter formatter = new BinaryFormatter();
      // Writes the whole table, values of any type included. When the stream is read back, the
      // binder rejects any type other than Hashtable, string or string[], so such values make the
      // load throw.
      formatter.Serialize(dataStream, hashtable);
    }

    // The user options file comes with the solution: only the types the bag stores (the table, its string
    // keys and the string arrays of WcURLStorage) are read from it.
    private class StoredTypesBinder : SerializationBinder {
      public override Type BindToType(string assemblyName, string typeName) {
        // Rebuilds the assembly-qualified name, for example "System.String, mscorlib", and
        // resolves it. A type that cannot be found comes back null, fails the check, and throws.
        Type type = Type.GetType(typeName + ", " + assemblyName);
        if (type == typeof(Hashtable) || type == typeof(string) || type == typeof(string[]))
          return type;
        throw new SerializationException("Unexpected type in the user options: " + typeName);
      }
    }
  }
}
