/*
 * Combo box that shows and switches the working copy's root URL through the context's coordinator.
 * The list offers up to ten URLs stored for the repository root plus a switch item. Setting the
 * text opens the switch dialog. The box is enabled only for a versioned root.
 */
using System;
using PriveLix.UI;
using System.Windows.Forms;
using ManagedSVN;
using PriveLix.Utils;
using PriveLix.VS.Interface;
using System.Collections.Generic;

namespace PriveLix.Core
{

    public class WCRootComboCommand : IVisualStudioCombobox
    {
        private readonly CommandContext context;

        const int MAX_LIST_LEN = 10;
        const String MORE_ITEM_NAME = "Switсh to other branch...";

        public WCRootComboCommand(CommandContext context)
        {
            this.context = context;
        }

        public void SetText(String value)
        {
            // Picking the switch item starts the dialog from the current root URL with no URL
            // marked as selected; any other text is passed as an already selected URL.
            if (value == MORE_ITEM_NAME)
            {
                ShowDialog(context.Coordinator.WCRootURL, false);
            }
            else
            {
                ShowDialog(value, true);
            }
        }

        public String GetText()
        {
            return context.Coordinator.WCRootURL;
        }

        public String[] GetList()
        {
            String repoRoot = context.Coordinator.ReposRootURL;
            String[] urls   = WcURLStorage.Get(context.VisualStudio.UserPropertyBag, repoRoot);

            List<String> list = new List<String>(MAX_LIST_LEN + 1);
            // The loop stops at whichever limit comes first, so 3 stored URLs give 4 entries and
            // 14 give 11, with the switch item last.
            for (int i = 0; i < MAX_LIST_LEN && i < urls.Length; ++i)
            {
                list.Add(urls[i]);
            }
            list.Add(MORE_ITEM_NAME);
            return list.ToArray();
        }

        public CommandStatus GetStatus()
        {
            switch (context.Coordinator.WcRootPathState)
            {
                    case WcPathState.Versioned:
                        return CommandStatus.Enabled;
                    case WcPathState.Unversioned:
                    case WcPathState.UpgradeRequired:
                    case WcPathState.CleanupRequired:
                        return CommandStatus.Disabled;
                    // Any state not listed above throws rather than mapping to a status.
                    default:
                        throw new Exception("Unknown wc root path state");
            }
        }

        public bool IsLicensed()
        {
            return true;
        }

        private void ShowDialog(String initURL, Boolean isURLSelected)
        {
           // The switcher is bound to the dialog; the controller, operation dialog and dialog are
           // disposed in that order once Exec returns.
           using (var dialog = new SwitchDialog())
           {
               IThreadSwitcher switcher = new UIThreadSwitcher(dialog);
               using (var operationDialog = new OperationStatusDialog())
               {
                   using (SwitchController controller = new SwitchController(initURL, isURLSelected, dialog, operationDialog, context, switcher))
                   {
                       controller.Exec();
                   }
               }
           } 
        }
    }
}
