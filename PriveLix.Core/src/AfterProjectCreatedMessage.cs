/*
 * Message holding a created project's file name, file list and type GUID, set only through the
 * constructor.
 */
using System;

namespace PriveLix.Core {
	public class AfterProjectCreatedMessage : IMessage {
		public string ProjectFileName;
		public string[] ProjectFiles;
		public Guid ProjectType;

		public AfterProjectCreatedMessage(string projectFileName, string[] projectFiles, Guid projectType) {
			ProjectFileName = projectFileName;
			// Stores the caller's array itself, so later edits to it show here.
			ProjectFiles = projectFiles;
			ProjectType = projectType;
		}
	}
}
