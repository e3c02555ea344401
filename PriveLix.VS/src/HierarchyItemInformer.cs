/*
 * Captures every __VSHPROPID property of one hierarchy item, both as an object value and as a
 * Guid, so it can be inspected. The constructor queries each enum value twice and keeps every
 * result with its HRESULT. Successful results are also copied into the separate present-only
 * lists, and all four lists are then sorted.
 */
using System;
using System.Collections;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

namespace PriveLix.VS
{
	public class HierarchyItemInformer
	{
		public readonly UInt32 ItemId;
		public readonly IVsHierarchy Hierarchy;

		public ArrayList Values = new ArrayList();
		public ArrayList PresentValues = new ArrayList();
		public ArrayList GuidValues = new ArrayList();
		public ArrayList PresentGuidValues = new ArrayList();

		public HierarchyItemInformer(UInt32 itemId, IVsHierarchy hierarchy)
		{
			ItemId = itemId;
			Hierarchy = hierarchy;

			object value; int hr; PropertyInfo property;
			foreach (__VSHPROPID propertyId in Enum.GetValues(typeof(__VSHPROPID)))
			{
				hr = hierarchy.GetProperty(itemId, (Int32)propertyId, out value);
				// A failed call still produces an entry, so Values and GuidValues hold one item
				// for every property tried.
				property = new PropertyInfo(propertyId, value, hr);					
				this.Values.Add(property);
				if (property.HResult == VSConstants.S_OK)
					this.PresentValues.Add(property);

				Guid guid;
				hr = hierarchy.GetGuidProperty(itemId, (Int32)propertyId, out guid);
				property = new PropertyInfo(propertyId, guid, hr);					
				this.GuidValues.Add(property);
				if (hr == VSConstants.S_OK)
					this.PresentGuidValues.Add(property);
			}


			// Sorting relies on PropertyInfo.CompareTo, so every list ends up ordered by enum
			// name.
			this.Values.Sort();
			this.PresentValues.Sort();
			this.GuidValues.Sort();
			this.PresentGuidValues.Sort();
		}

		private class PropertyInfo : IComparable
		{
			public __VSHPROPID Property;
			public object Value;
			public int HResult;

			public PropertyInfo(__VSHPROPID property, object value, int hResult)
			{
				Property = property;
				Value = value;
				HResult = hResult;
			}

			public int CompareTo(object obj)
			{
				PropertyInfo other = ((PropertyInfo)obj);
				// Compares the enum names, not their numeric ids, so VSHPROPID_Caption sorts
				// before VSHPROPID_Parent whatever their values are.
				return Property.ToString().CompareTo(other.Property.ToString());
			}
		}
	}
}
