using System;

namespace VisualStudioIntegration
{
	/// <summary>
	/// Arguments to SolutionVariableChanged event.
	/// </summary>
	public class SolutionVariableChangedEventArgs: EventArgs
	{
		// name of the variable
		private string variableName;
		// old value of the variable
		private string oldValue;
		// new value of the variable
		private string newValue;

		/// <summary>
		/// Create event arguments.
		/// </summary>
		/// <param name="variableName">variable name</param>
		/// <param name="oldValue">old value</param>
		/// <param name="newValue">new value</param>
		public SolutionVariableChangedEventArgs(string variableName, string oldValue, string newValue)
		{
			this.variableName = variableName;
			this.oldValue = oldValue;
			this.newValue = newValue;
		}

		/// <summary>
		/// name of the variable
		/// </summary>
		public string VariableName
		{
			get { return variableName; }
		}

		/// <summary>
		/// old value of the variable
		/// </summary>
		public string OldValue
		{
			get { return oldValue; }
		}

		/// <summary>
		/// new value of the variable
		/// </summary>
		public string NewValue
		{
			get { return newValue; }
		}
	}
}
