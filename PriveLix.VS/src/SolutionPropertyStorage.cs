/*
 * Holds solution-level string properties in a table and copies them to and from a property bag.
 * Loading and saving walk only the names listed in propNames, and both clear the dirty flag.
 */
using System;
using Microsoft.VisualStudio.OLE.Interop;
using System.Collections;
using PriveLix.VS.Interface;
using PriveLix;

namespace PriveLix.VS {
  internal class SolutionPropertyStorage : ISolutionPropertyBag, ISolutionPropertyStorage {
    private readonly Hashtable properties;
    private bool isDirty;

    public SolutionPropertyStorage() {
      // Initial capacity
      properties = new Hashtable(propNames.Length);
      foreach (string prop in propNames)
        properties[prop] = null;
      isDirty = false;
    }

    public bool IsDirty {
      get {
        return isDirty;
      }
      set {
        isDirty = value;
      }
    }

    public void SetVariable(string prop, string value) {
      // A null value removes the name, so GetVariable returns null for it afterwards.
      if (value == null)
        properties.Remove(prop);
      else
        properties[prop] = value;
      IsDirty = true;
    }

    public string GetVariable(string prop) {
      return (string)properties[prop];
    }

    public void BulkLoad(IPropertyBag bag) {
      object val;
      foreach (string prop in propNames) {
        val = null;
        try {
          // A name missing from the bag leaves val null, so the stored entry becomes null.
          bag.Read(prop, out val, null, 0, null);
        }
        catch {
          // Variable not present in store
        }
        properties[prop] = val;
      }
      IsDirty = false;
    }

    public void BulkSave(IPropertyBag bag) {
      object val;
      foreach (string prop in propNames) {
        try {
          val = properties[prop];
          // We must not delete properties not exist at bag.
          if (val != null)
            bag.Write(prop, ref val);
        }
        catch (Exception e) {
          global::PriveLix.Utils.Log.ReportException(e);
        }
      }
      IsDirty = false;
    }

    private static readonly string[] propNames = new string[] { };
  }
}
