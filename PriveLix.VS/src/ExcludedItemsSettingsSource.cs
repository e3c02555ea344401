/*
 * Exposes a fixed array of excluded item names as one setting under the ExcludedItems key.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.Workspace.Settings;


namespace PriveLix.VS
{
    internal class ExcludedItemsSettingsSource : IWorkspaceSettingsSource
    {
        public ExcludedItemsSettingsSource(string[] excludedItems)
        {
            this.excludedItems = excludedItems;
        }

        public IEnumerable<string> GetKeys()
        {
            return new string[] { PropertyKeys.ExcludedItems };
        }

        public WorkspaceSettingsResult GetProperty<T>(string key, out T value, T defaultValue = default(T))
        {
            // The key is matched ignoring case, and T must be exactly string[]. For example,
            // GetProperty<string[]>("excludeditems", ...) returns Success, while
            // GetProperty<IEnumerable<string>> returns Error with the default value.
            if (String.Compare(key, PropertyKeys.ExcludedItems, StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (typeof(T) == this.excludedItems.GetType())
                {
                    // The stored array instance itself is handed out, not a copy.
                    value = (T)(object)this.excludedItems;
                    return WorkspaceSettingsResult.Success;
                }

                value = defaultValue;
                return WorkspaceSettingsResult.Error;

            }

            // Any other key yields Undefined along with the default value.
            value = defaultValue;
            return WorkspaceSettingsResult.Undefined;
        }


        private static class PropertyKeys
        {
            public const string ExcludedItems = "ExcludedItems";
        }


        private readonly string[] excludedItems;
    }
}
