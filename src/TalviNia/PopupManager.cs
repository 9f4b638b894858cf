/*
 * Queues popup and overlay requests in two first-in-first-out lists and hands them out one at a
 * time to a caller that polls GetPopup and GetOverlay. Popups flagged to track history are copied
 * into a bounded history list as they are handed out. The single shared instance is made by Create
 * and reached through Instance. Initialize must run before any queue method, because the lists
 * start out null. PopupInfo carries the display settings and is built either from explicit
 * arguments or from a rules popup definition.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalviNia
{
    public class PopupManager
    {
        /// <summary>
        /// Which buttons the popup offers; this class only stores the value and never reads it.
        /// </summary>
        public enum ButtonsEnabled
        {
            NONE,
            OK_CANCEL,
            CLOSE
        }

        /// <summary>
        /// One queued request, holding everything the display side needs to show a popup or
        /// overlay.
        /// </summary>
        public class PopupInfo
        {
            public string name;

            public string title;

            public string description;

            public string extraInfo;

            public string extraInfo2;

            public string extraInfo3;

            public string locTitleId;

            public int    width;

            public int    pageLength;

            public bool   typeText;

            /// <summary>
            /// When true, GetPopup copies this entry into the history list at the moment it is
            /// dequeued.
            /// </summary>
            public bool   trackHistory;

            /// <summary>
            /// Decides which of the two queues RequestPopup puts the entry in.
            /// </summary>
            public bool   isOverlay;

            public float  lifetime;

            public float  delaytime;

            public string sfxName;

            public ButtonsEnabled enabledButtons;

            public string icon;

            public Rules.Popup popupDefinition = null;

            /// <summary>
            /// Callback lists that start empty; nothing in this class adds to them or invokes them.
            /// </summary>
            public List<Action> PopupRequested = new List<Action>();

            public List<Action> PopupClosed = new List<Action>();

            /// <summary>
            /// locId is stored as locTitleId, and icon and popupDef default to null when omitted.
            /// </summary>
            public PopupInfo(string name, string title, string description, string extraInfo, string extraInfo2, string extraInfo3, int width, int pageLength, bool typeText, bool trackHistory, bool isOverlay, float lifetime,
                float delaytime, string sfxName, string locId, ButtonsEnabled buttons, string icon = null, Rules.Popup popupDef = null)
            {
                this.name = name;
                this.title = title;
                this.description = description;
                this.extraInfo = extraInfo;
                this.extraInfo2 = extraInfo2;
                this.extraInfo3 = extraInfo3;
                this.width = width;
                this.pageLength = pageLength;
                this.typeText = typeText;
                this.trackHistory = trackHistory;
                this.isOverlay = isOverlay;
                this.lifetime = lifetime;
                this.delaytime = delaytime;
                this.sfxName = sfxName;

                this.locTitleId = locId;

                this.enabledButtons = buttons;

                this.icon = icon;

                this.popupDefinition = popupDef;
            }

            //use data from popupDefinition to fill in PopupInfo, from rules file
            public PopupInfo(Rules.Popup popupDefinition)
            {
                // Title, description and locTitleId fall back to empty strings when the definition
                // has no localized title or description, and the three extra-info fields always
                // start empty.
                name = popupDefinition.popupType;
                title = popupDefinition.locTitle != null ? popupDefinition.locTitle.text : string.Empty;
                description = popupDefinition.locDescription != null ? popupDefinition.locDescription.text : string.Empty;
                extraInfo = string.Empty;
                extraInfo2 = string.Empty;
                extraInfo3 = string.Empty;
                width = popupDefinition.lineWidth;
                pageLength = popupDefinition.pageLength;
                typeText = popupDefinition.typeText;
                trackHistory = popupDefinition.trackHistory;
                isOverlay = popupDefinition.isOverlay;
                lifetime = popupDefinition.lifetime;
                delaytime = popupDefinition.delaytime;
                sfxName = popupDefinition.sfxName;
                locTitleId = popupDefinition.locTitle != null ? popupDefinition.locTitle.id : string.Empty;

                this.enabledButtons = popupDefinition.buttons;

                this.icon = popupDefinition.icon;

                this.popupDefinition = popupDefinition;
            } //PopupInfo(Rules.Popup popupDefinition)
        } //public class PopupInfo


        /// <summary>
        /// History length cap, trimmed in GetPopup; with the default of 1, only the most recently
        /// shown tracked popup is kept.
        /// </summary>
        public int maxHistory = 1; // Max number of popups to keep in history

        private List<PopupInfo> popupList;

        private List<PopupInfo> popupHistoryList;

        private List<PopupInfo> overlayList;

        // HANDLE THE SINGLETON
        private static PopupManager m_instance = null;

        /// <summary>
        /// Checks for the instance without going through Instance, so it never triggers the error
        /// report.
        /// </summary>
        public static bool Exists
        {
            get
            {
                return m_instance != null;
            }
        }

        public static PopupManager Instance
        {
            get
            {
                // Reports the missing instance through the rules callbacks but still returns null
                // to the caller.
                if (m_instance == null)
                {
                    Rules.RulesManager.Instance().callbacks.Error("<!> No " + typeof(PopupManager).ToString() + " was created! Please call " +
                                              typeof(PopupManager).ToString() + ".Create()");
                }

                return m_instance;
            }
        }

        /// <summary>
        /// Does nothing if an instance already exists; it does not call Initialize, so the caller
        /// must do that separately.
        /// </summary>
        public static void Create()
        {
            if (m_instance == null)
            {
                m_instance = new PopupManager();
            }
        }

        /// <summary>
        /// Drops the shared reference, so a later Create builds a fresh instance that needs
        /// Initialize again.
        /// </summary>
        public static void Destroy()
        {
            m_instance = null;
        }

        /// <summary>
        /// Replaces all three lists, discarding any pending requests and all history.
        /// </summary>
        public void Initialize()
        {
            popupList = new List<PopupInfo>();

            popupHistoryList = new List<PopupInfo>();

            overlayList = new List<PopupInfo>();
        }

        /// <summary>
        /// Dequeues the oldest normal popup, or returns null when the queue is empty or not yet
        /// initialized.
        /// </summary>
        public PopupInfo GetPopup()
        {
            //get data about popup to send to GFI
            PopupInfo popupInfo = null;

            if (popupList != null && popupList.Count > 0)
            {
                popupInfo = popupList.ElementAt(0);

                popupList.RemoveAt(0);

                if (popupInfo.trackHistory)
                {
                    popupHistoryList.Add(popupInfo);

                    // Only one entry is trimmed per call. With maxHistory 1 and history [A],
                    // adding B gives [A, B], and A is removed. If maxHistory is lowered, the list
                    // therefore shrinks by at most one per tracked popup.
                    if (popupHistoryList.Count > maxHistory)
                    {
                        popupHistoryList.RemoveAt(0);
                    }
                }
            }

            return popupInfo;
        }

        /// <summary>
        /// Same dequeue as GetPopup, but overlays are never recorded in history.
        /// </summary>
        public PopupInfo GetOverlay()
        {
            //get data about popup to send to GFI
            PopupInfo popupInfo = null;

            if (overlayList != null && overlayList.Count > 0)
            {
                popupInfo = overlayList.ElementAt(0);
                overlayList.RemoveAt(0);
            }

            return popupInfo;
        }

        public bool HasHistory()
        {
            return popupHistoryList.Count > 0;
        }

        //      eg. index = 0 gets last entry in history
        //          index = 1 gets second to last entry in history, etc.. if it exists
        public PopupInfo GetPopupHistory(int index)
        {
            // Counts back from the newest entry, so index must not be negative. With 3 entries,
            // index 0 maps to 2, index 2 maps to 0, and index 3 maps to -1, which returns null.
            int realIndex = (popupHistoryList.Count - 1) - index;

            PopupInfo popupInfo = null;

            if (realIndex >= 0) popupInfo = popupHistoryList[realIndex];

            return popupInfo;
        }

        public bool WasPopupRequested(string name = null)
        {
            bool found = false;

            foreach (PopupInfo popupInfo in popupList)
            {
                // A null or empty name matches any entry, so the call then reports whether the
                // queue is non-empty.
                if (String.IsNullOrEmpty(name) || popupInfo.name == name)
                {
                    found = true;
                    break;
                }
            }

            return found;
        }

        /// <summary>
        /// Removes only the first matching queued popup; a null or empty name removes the front
        /// entry, and no match leaves the queue unchanged.
        /// </summary>
        public void RemovePopup(string name)
        {
            int removeIndex = -1;

            for (int i = 0; i < popupList.Count; i++)
            {
                PopupInfo popupInfo = popupList[i];

                if (String.IsNullOrEmpty(name) || popupInfo.name == name)
                {
                    removeIndex = i;
                    break;
                }
            }

            if (removeIndex != -1)
            {
                popupList.RemoveAt(removeIndex);
            }
        }

        /// <summary>
        /// Like WasPopupRequested, but searches the overlay queue.
        /// </summary>
        public bool WasOverlayRequested(string name = null)
        {
            bool found = false;

            foreach (PopupInfo popupInfo in overlayList)
            {
                if (String.IsNullOrEmpty(name) || popupInfo.name == name)
                {
                    found = true;
                    break;
                }
            }

            return found;
        }

        /// <summary>
        /// Returns the first matching overlay without removing it, or null when none matches; a
        /// null or empty name returns the front entry.
        /// </summary>
        public PopupInfo GetRequestedOverlay(string name = null)
        {
            PopupInfo popupInfo = null;

            foreach (PopupInfo info in overlayList)
            {
                if (String.IsNullOrEmpty(name) || info.name == name)
                {
                    popupInfo = info;
                    break;
                }
            }

            return popupInfo;
        }

        /// <summary>
        /// Removes only the first matching overlay; a null or empty name removes the front overlay.
        /// </summary>
        public void RemoveOverlay(string name)
        {
            int removeIndex = -1;

            for (int i = 0; i < overlayList.Count; i++)
            {
                PopupInfo popupInfo = overlayList[i];

                if (String.IsNullOrEmpty(name) || popupInfo.name == name)
                {
                    removeIndex = i;
                    break;
                }
            }

            if (removeIndex != -1)
            {
                overlayList.RemoveAt(removeIndex);
            }
        }

        /// <summary>
        /// Appends to the back of the chosen queue, so requests are served in arrival order.
        /// Duplicates are not filtered out.
        /// </summary>
        public void RequestPopup(PopupInfo popupInfo)
        {
            if (popupInfo.isOverlay)
            {
                overlayList.Add(popupInfo);
            }
            else
            {
                popupList.Add(popupInfo);
            }
        }

        /// <summary>
        /// Empties only the normal popup queue; history and overlays are kept.
        /// </summary>
        public void ClearPopupList()
        {
            popupList.Clear();
        }

        public void ClearOverlayList()
        {
            overlayList.Clear();
        }

        /// <summary>
        /// Empties both request queues but keeps the history list.
        /// </summary>
        public void ClearAllRequests()
        {
            popupList.Clear();
            overlayList.Clear();
        }
    }
}
