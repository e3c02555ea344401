/*
 * Logs each file-operation message instead of acting on it. The message's type name is followed by
 * each public instance field as name=value, so new message classes are described without changes
 * here. Strings, nodes and node pairs are shown as paths quoted relative to the working-copy root,
 * and arrays are shown element by element.
 */
using System;
using System.Reflection;
using System.Text;
using PriveLix.Utils;

namespace PriveLix.Core
{
    /// <summary>
    /// Writes each file operation message that Visual Studio raises to the Output pane: its kind
    /// and its fields, paths shown relative to the working-copy root.
    /// </summary>
    public class FileOpLoggerProxy : IFileOperationsController
    {
        private readonly IWcRootControl wcRootControl;
        private readonly ILogger logger;

        public FileOpLoggerProxy(IWcRootControl wcRootControl, ILogger logger)
        {
            this.wcRootControl = wcRootControl;
            this.logger = logger;
        }

        public void ProcessMessage(IMessage message)
        {
            try
            {
                this.logger.LogOutput(Describe(message));
            }
            catch (Exception ex)
            {
                // A failure while describing or logging is reported and swallowed, so it does not
                // propagate to the caller.
                Log.ReportException(ex);
            }
        }

        private string Describe(IMessage message)
        {
            string wcroot = this.wcRootControl.GetWCRootDirectory();
            StringBuilder text = new StringBuilder(message.GetType().Name);
            foreach (FieldInfo field in message.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                // For a CreateProjectMessage this gives the type name, then ProjectFileName as a
                // quoted path, then IsNotInSolutionExplorer=False or True.
                text.AppendFormat(" {0}={1}", field.Name, DescribeValue(field.GetValue(message), wcroot));
            }
            return text.ToString();
        }

        private static string DescribeValue(object value, string wcroot)
        {
            if (value is string path)
            {
                return FileOpCodeRecorderProxy.QuotePath(path, wcroot);
            }
            if (value is Node node)
            {
                // A folder gets a trailing slash.
                return FileOpCodeRecorderProxy.QuotePath(node.Path, wcroot) + (node.IsDir ? "/" : "");
            }
            if (value is NodePair pair)
            {
                return FileOpCodeRecorderProxy.QuotePath(pair.Source, wcroot) + "->" + FileOpCodeRecorderProxy.QuotePath(pair.Destination, wcroot);
            }
            if (value is Array array)
            {
                StringBuilder text = new StringBuilder("[");
                foreach (object item in array)
                {
                    // The length check puts a separator before every item but the first: two paths
                    // give [a, b], and an empty array gives [].
                    text.Append(text.Length > 1 ? ", " : "").Append(DescribeValue(item, wcroot));
                }
                return text.Append("]").ToString();
            }
            return value == null ? "null" : value.ToString();
        }
    }
}
