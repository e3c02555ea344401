/*
 * Keeps one status-bar slot for each icon kind (lock, status, info) and drives a single
 * StatusBarIcon wrapper to add, swap or remove the native icon whenever a caller changes a kind's
 * icon set or selected index. Each kind's IconState holds its icon array, selected index, priority
 * and the id returned by AddIcon, where -1 means nothing is shown. Connect attaches the wrapper to
 * the main window and subscribes to its clicks. OnClick maps a clicked id back to its kind and
 * raises IconClicked. Disconnect deletes every shown icon before unsubscribing and detaching.
 */
using System;
using System.Collections;
using System.Threading;

using System.Drawing;
using PriveLix.VS.Interop;
using PriveLix.VSUI.Interop;



namespace PriveLix.VS
{
    internal class StatusBarIconManager : IStatusBarIconManager
    {
        // Members

        Hashtable iconStates;

        StatusBarIcon statusBarIcon;

        /// <summary>
        /// Backing delegate for IconClicked, changed only through the lock-free accessors below.
        /// </summary>
        StatusBarClickedDelegate ev;

        public event StatusBarClickedDelegate IconClicked
        {
          add
          {
            StatusBarClickedDelegate current = ev;
            StatusBarClickedDelegate backup;

            // Read, combine, then CompareExchange; if another thread replaced ev in between, the
            // returned value differs from backup and the loop retries with that fresh value, so no
            // concurrent subscription is lost.
            do
            {
                backup = current;
                StatusBarClickedDelegate value2 = (StatusBarClickedDelegate)Delegate.Combine(backup, value);
                current = Interlocked.CompareExchange(ref ev, value2, backup);
            }
            while ( current != backup );
          }
          remove
          {
            StatusBarClickedDelegate current = ev;
            StatusBarClickedDelegate backup;

            // Same retry pattern as add; Delegate.Remove returns the list unchanged when value is
            // not in it.
            do
            {
                backup = current;
                StatusBarClickedDelegate value2 = (StatusBarClickedDelegate)Delegate.Remove(backup, value);
                current = Interlocked.CompareExchange(ref ev, value2, backup);
            }
            while ( current != backup );
          }
        }


        public StatusBarIconManager( bool drawBorder )
        {
            statusBarIcon = new StatusBarIcon(drawBorder);

            iconStates = new Hashtable();
            // Every kind starts with no icons, current -1 and statusId -1, so nothing is displayed
            // until both an icon set and an index are given.
            iconStates.Add(StatusBarIconType.Lock, new IconState());
            iconStates.Add(StatusBarIconType.Status, new IconState());
            iconStates.Add(StatusBarIconType.Info, new IconState());
        }


        /// <summary>
        /// Initialize StatusBarIconManager.
        /// </summary>
        /// <param name="mainWindow">The handle to the main window.</param>
        public void Connect( IntPtr mainWindow )
        {
            statusBarIcon.Attach(mainWindow);
            // Subscribing happens after Attach, so clicks are handled only once the wrapper is
            // bound to the window.
            statusBarIcon.Click += new StatusBarIcon.ClickHandler(OnClick);
        }


        /// <summary>
        /// Disconnect StatusBarIconManager and clear references.
        /// </summary>
        public void Disconnect()
        {
            // delete all icons
            foreach ( IconState state in iconStates.Values )
            {
                // statusId -1 marks a kind with no shown icon; resetting it makes a later
                // SetupIcon add the icon afresh instead of updating a deleted id.
                if ( state.statusId != -1 )
                {
                    statusBarIcon.DelIcon(state.statusId);
                    state.statusId = -1;
                }
            }

            // A new delegate instance unsubscribes the earlier one because delegate equality
            // compares target and method.
            statusBarIcon.Click -= new StatusBarIcon.ClickHandler(OnClick);
            statusBarIcon.Detach();
        }


        /// <summary>
        /// Specify icons for the specified status bar icon type.
        /// </summary>
        /// <param name="iconType">Type of the icon.</param>
        /// <param name="newIcons">New icons.</param>
        /// <param name="priority">Priority.</param>
        public void SetIcons( StatusBarIconType iconType, Icon[] newIcons, int priority )
        {
            IconState state = (IconState)iconStates[ iconType ];

            // Priority is used only when the icon is first added; if the icon is already shown,
            // SetupIcon calls UpdateIcon and the priority has no effect.
            state.priority = priority;
            state.icons = newIcons;

            SetupIcon(iconType);
        }


        /// <summary>
        /// Set the current icon (index) to display on the status bar.
        /// </summary>
        /// <param name="iconType">Type of the icon.</param>
        /// <param name="index">Index.</param>
        public void SetCurrentIcon( StatusBarIconType iconType, int index )
        {
            IconState state = (IconState)iconStates[ iconType ];

            // -1 hides the icon; an index at or past the end of the icon array is stored but
            // leaves the display unchanged.
            state.current = index;

            SetupIcon(iconType);
        }


        /// <summary>
        /// Get the current icon.
        /// </summary>
        /// <param name="iconType">Type of the icon.</param>
        public int GetCurrentIcon( StatusBarIconType iconType )
        {
            IconState state= (IconState) iconStates[ iconType ];

            return state.current;
        }


        private void SetupIcon( StatusBarIconType iconType )
        {
            IconState state = (IconState)iconStates[iconType];

            // With three icons, current 3 fails this test and nothing changes, current -1 removes
            // the icon, and current 1 shows icons[1]; with icons null the index is only stored
            // until SetIcons calls this again.
            if ((state.icons != null) && state.current < state.icons.Length)
            {
                if (state.current == -1)
                {
                    // remove icon
                    if (state.statusId != -1)
                    {
                        statusBarIcon.DelIcon(state.statusId);
                        state.statusId = -1;
                    }
                }
                else
                {
                    Icon newIcon = state.icons[state.current];

                    // First display adds the icon with the stored priority and keeps the returned
                    // id; later changes only swap the handle under that id.
                    if (state.statusId == -1)
                    {
                        // add icon
                        state.statusId = statusBarIcon.AddIcon(newIcon.Handle, state.priority);
                    }
                    else
                    {
                        // update icon
                        statusBarIcon.UpdateIcon(state.statusId, newIcon.Handle);
                    }
                }
            }
        }


        /// <summary>
        /// Maps the wrapper's four mouse messages to the public event values; any other message
        /// throws ArgumentException, which OnClick does not catch.
        /// </summary>
        private StatusBarIconEvent ConvertMsgType( StatusBarIcon.MsgType msg )
        {
            // convert StatusBarIcon message type to StatusBarIconEvent type
            switch( msg )
            {
                case StatusBarIcon.MsgType.RightDoubleClick:
                    return StatusBarIconEvent.RightDoubleClick;
                
                case StatusBarIcon.MsgType.RightClick:
                    return StatusBarIconEvent.RightClick;
                
                case StatusBarIcon.MsgType.LeftDoubleClick:
                    return StatusBarIconEvent.LeftDoubleClick;
                
                case StatusBarIcon.MsgType.LeftClick:
                    return StatusBarIconEvent.LeftClick;

                default:
                    throw new ArgumentException("Invalid StatusBarIcon message type.","msg");
            }
        }

        private void OnClick(int id, StatusBarIcon.MsgType msg, int x, int y)
        {
            // Skips the search entirely when no listener is subscribed.
            if (ev != null)
            {
                // search icon type for this specified ID

                foreach (DictionaryEntry entry in iconStates)
                {
                    IconState state = (IconState)entry.Value;
                    // Hidden kinds hold -1, so a positive clicked id matches only a kind whose
                    // icon is currently shown.
                    if (state.statusId == id)
                    {
                        ev((StatusBarIconType)entry.Key, ConvertMsgType(msg), x, y);
                    }
                }
            }

        }



        /// <summary>
        /// Per-kind record kept as a class, so changes made through a Hashtable lookup modify the
        /// stored entry directly.
        /// </summary>
        class IconState
        {
            public int priority;
            public Icon[] icons;
            public int current = -1;
            public int statusId = -1;
        }
    }
}
