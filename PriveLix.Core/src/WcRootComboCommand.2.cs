/*
 * Combo box over the working-copy root URL, read through the context's root-info provider. The
 * list holds up to ten stored URLs for the repository root, followed by a switch item. Choosing
 * any entry runs the switch view inside ModalOperationWrapper; picking the switch item starts it
 * from the current root URL. Afterwards, conflicted paths lead to a notice the user can suppress,
 * then to a repository status run.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using PriveLix.Subversion;
using PriveLix.VS.Interface;

#endregion

namespace PriveLix.Core;

public class WcRootComboCommand : IVisualStudioCombobox
{
    // Magic constants

    private const int MAX_LIST_LEN = 10;
    private const string MORE_ITEM_NAME = "Switch to other branch...";

    public WcRootComboCommand(CommandContext context)
    {
        this.context = context;
    }

    public void SetText(string value)
    {
        // called by control when user changes its text
        // performs task

        var url = value == MORE_ITEM_NAME ? context.WCRootInfoProvider.WCRootURL : value;
        // The view runs as a lambda over the chosen URL, passed to ModalOperationWrapper.Run along
        // with the studio, coordinator and internal diff objects from the context.
        ModalOperationWrapper.Run(() => ShowSwitchDialog(url), context.VisualStudio, context.Coordinator, context.InternalDiffController, context.InternalDiffCommandExecutor, true);
    }

    public string GetText()
    {
        // used by control to obtain initial text

        return context.WCRootInfoProvider.WCRootURL ?? "";
    }

    public string[] GetList()
    {
        // Without a repository root URL there is no key for the stored URLs, so the list is empty
        // and lacks even the switch item.
        if (context.WCRootInfoProvider.ReposRootURL != null)
        {
            var url = context.WCRootInfoProvider.ReposRootURL;
            var urls = WcURLStorage.Get(context.VisualStudio.UserPropertyBag, url);
            // Capacity 11 is MAX_LIST_LEN plus the switch item; for example, 14 stored URLs give
            // the first 10 and then the switch item.
            var res = new List<string>(11);
            for (var i = 0; i < MAX_LIST_LEN && i < urls.Length; i++)
            {
                res.Add(urls[i]);
            }
            res.Add(MORE_ITEM_NAME);

            return res.ToArray();
        }

        return new string[0];
    }
            
    public CommandStatus GetStatus()
    {
        // used to determine if command is enabled on control

        switch (context.WCRootInfoProvider.IntegralWcRootState)
        {
            // A versioned root is enabled below only when both URLs are known; the listed states
            // return Disabled, and any other state throws.
            case WcPathState.Versioned:
                break;
            case WcPathState.Unversioned:
            case WcPathState.UpgradeRequired:
            case WcPathState.CleanupRequired:
                return CommandStatus.Disabled;
            default:
                throw new Exception("Unknown wc root path state");
        }

        // found version info
        if (context.WCRootInfoProvider.WCRootURL != null && context.WCRootInfoProvider.ReposRootURL != null)
            return CommandStatus.Enabled;

        return CommandStatus.Disabled;
    }
            
    public bool IsLicensed()
    {
        return true;
    }

    private void ShowSwitchDialog(string url)
    {
        // The view model gets the current working-copy roots and the start URL. It is disposed
        // only after the modal view closes and the conflicts have been handled.
        var _wcRoots = context.WcRootControl.GetWCRoots();
        using (var viewModel = new SwitchViewModel(context, _wcRoots, url))
        {
            var view = context.UIFactory.CreateSwitchView(viewModel);
            view.ShowModal();

            // Conflicts are read after the view closes; with none, nothing more happens.
            var _conflicts = viewModel.GetConflicts();
            if (_conflicts.Count > 0)
            {
                // show alert only if there is any conflicts
                if (!context.OptionsAccessor.GetSuppressConflictFileNotificationFlag())
                {

                    // Accepting the notice stores its DoNotShowAgain choice; declining leaves the
                    // suppression flag as it was.
                    var conflictViewModel = new WcConflictViewModel("https://www.vendor.example/go/1018");
                    var conflictView = context.UIFactory.CreateWcConflictView(conflictViewModel);
                    conflictView.ShowModal();
                    if (conflictViewModel.Accepted)
                        context.OptionsAccessor.SetSuppressConflictFileNotificationFlag(conflictViewModel.DoNotShowAgain);
                }
                // The status run starts for the conflicted paths whether or not the notice was
                // shown.
                var paths = new List<string>(_conflicts);
                context.TortoiseSvn.RepoStatusSync(paths.ToArray()).Start();
            }                    
        }
    }

    #region Private Members

    private readonly CommandContext context;

    #endregion
}
