/*
 * Carries a single flag to SelectionChangedEventHandler subscribers telling whether the selection
 * spans several items; the flag is fixed at construction.
 */
using System;

namespace VisualStudioIntegration
{
    public class SelectionChangedEventArgs : EventArgs
    {
        private readonly bool multiSelect;

        public SelectionChangedEventArgs(bool multiSelect)
        {
            this.multiSelect = multiSelect;
        }

        public bool MultiSelect
        {
            get { return this.multiSelect; }
        }
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
}
