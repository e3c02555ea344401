using System;
using System.Reflection;
using Microsoft.VisualStudio.TextManager.Interop;
	
namespace PriveLix.VS10
{
	/// <summary>
	/// Allows to turn off track changes and selection margin settings from view.  
	/// </summary>
	/// <remarks>
	/// The idea is taken from VSSDK 8 samples (EncodingHwzMargin.cs) and adapted for VS2010.
	/// Storing internal editor field's values we implicitly assume that the TextViewAdapter 
	/// instance is unique for an opened file and remains constant during document's life cycle.
	/// </remarks>
	class SuppressViewSettingsAdoption
	{
		private readonly IVsTextView textViewAdapter;
		private bool isSuppressed;
		private readonly bool suppressSelectionMargin;

		// Normally (View).Options.IsChangeTrackingVisible 
		// and (View).Options.IsSelectionMarginVisible should be used to show or 
		// hide those UI elements supported by editor. But unfortunately in this scenario
		// we have to bypass the view level options - as soon as they are adopted from 
		// readonly buffer the options become read-only as well and could not be changed anymore.
		// The below code uses reflection to access and adjust the fields' values directly. 
		private readonly FieldInfo trackChangesField;
		private readonly FieldInfo selectionMarginField;

		// Storage for original field values to be able to restore them back.
		private bool savedCanChangeTrackChanges;
		private bool savedCanChangeSelectionMarginEnabled;
		

		public SuppressViewSettingsAdoption(IVsTextView textViewAdapter, bool suppressSelectionMargin)
		{
			Type type = textViewAdapter.GetType();
			if (type.FullName != "Microsoft.VisualStudio.Editor.Implementation.VsTextViewAdapter")
				throw new InvalidOperationException( string.Format("Unexpected IVsTextView adapter type '{0}'.", type.AssemblyQualifiedName));

			isSuppressed = false;
			this.textViewAdapter = textViewAdapter;
			this.suppressSelectionMargin = suppressSelectionMargin;
			this.trackChangesField = GetPrivateFieldInfo<bool>(type, "_canChangeTrackChanges");
			this.selectionMarginField = GetPrivateFieldInfo<bool>(type, "_canChangeSelectionMarginEnabled");
		}

		public void Suppress()
		{
			if (!isSuppressed)
			{
				this.savedCanChangeTrackChanges = (bool)this.trackChangesField.GetValue(this.textViewAdapter);
				this.trackChangesField.SetValue(this.textViewAdapter, false);

				if (suppressSelectionMargin)
				{
					this.savedCanChangeSelectionMarginEnabled = (bool)this.selectionMarginField.GetValue(this.textViewAdapter);
					this.selectionMarginField.SetValue(this.textViewAdapter, false);
				}
				this.isSuppressed = true;
			}
		}

		public void Unsuppress()
		{
			if (isSuppressed)
			{
				this.trackChangesField.SetValue(this.textViewAdapter, this.savedCanChangeTrackChanges);
				if (suppressSelectionMargin)
					this.selectionMarginField.SetValue(this.textViewAdapter, this.savedCanChangeSelectionMarginEnabled);

				this.isSuppressed = false;
			}
		}

		/// <summary>
		/// Returns a private field's FieldInfo with respect to base types lookup.
		/// </summary>
		private static FieldInfo GetPrivateFieldInfo<T>(Type type, string fieldName)
		{
			FieldInfo fieldInfo = null;
			for (Type lookup = type; fieldInfo == null && lookup != null; lookup = lookup.BaseType)
				fieldInfo = lookup.GetField(fieldName, BindingFlags.Instance | BindingFlags.NonPublic);

			if (fieldInfo == null)
				throw new InvalidOperationException(
					string.Format("Cannot find private field '{0}' within the type '{1}' and its base types.",
						fieldName, type.AssemblyQualifiedName));

			if (fieldInfo.FieldType != typeof(T) || fieldInfo.IsInitOnly)
				throw new InvalidOperationException( string.Format("Unexpected private field '{0}' in '{1}'.",
					fieldInfo, type.AssemblyQualifiedName));

			return fieldInfo;
		}
	}
}
