// Stand-in for the PLM client library (the server cannot be had here): the connection, to a folder of documents; sign-in is a plain stand-in, its cookies kept by the folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace eDrawings3DExperience
{
    /// <summary>
    /// The server is a DocumentStore in the folder "server" under the working directory. The
    /// asynchronous calls do their work at once and then post their reply to the window given by
    /// SetHandle, so the reply arrives through that window's message loop after the call returns.
    /// </summary>
    public class ConnectMgr
    {
        // Reply IDs, as the receiving window names them.
        private const ushort USER_LOGIN = 1;
        private const ushort USER_LOGOUT = 3;
        private const ushort SEARCH = 4;
        private const ushort DOWNLOAD_FILE = 6;
        private const ushort CHECKIN_FILE = 11;
        private const ushort SAVE = 13;
        private const ushort SEARCH_PATTERN = 20;
        private const uint WM_APP = 0x8000;

        private IntPtr mHandle = IntPtr.Zero;
        private string mWorkingDirectory;
        private DocumentStore mStore;
        private List<SWFileInfoWrapper> mResults = new List<SWFileInfoWrapper>();
        private List<SWFileInfoWrapper> mTransaction = new List<SWFileInfoWrapper>();

        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        // One sign-in per process: the window makes a new manager each time it opens but keeps
        // its own logged-in flag.
        internal static string User { get; private set; } = "";
        internal static string Cookie { get; private set; } = "";
        internal static bool PreferredContext { get; private set; }

        /// <summary>
        /// The documents the last search found, less those deleted since.
        /// </summary>
        internal IEnumerable<SWFileInfoWrapper> Results => mResults;

        public void UsePreferredContext(bool use)
        {
            PreferredContext = use;
        }

        public void SetWorkingDirectory(string dir)
        {
            mWorkingDirectory = dir;
            mStore = new DocumentStore(Path.Combine(dir, "server"));
        }

        public void SetHandle(IntPtr hwnd)
        {
            mHandle = hwnd;
        }

        /// <summary>
        /// The last transfer: 0 the document downloaded or given to check in, 1 the document as
        /// checked in; null past the end.
        /// </summary>
        public SWFileInfoWrapper GetTransactionFileAt(int index)
        {
            return index >= 0 && index < mTransaction.Count ? mTransaction[index] : null;
        }

        public void GetListOfCollaborativeSpaces(ref string[] spaces)
        {
            spaces = mStore.Spaces();
        }

        public string GetCASCookie()
        {
            return Cookie;
        }

        /// <summary>
        /// Any non-empty user name signs in (the password is not checked) and gets a new cookie,
        /// which the store keeps until log off.
        /// </summary>
        public void Connect(string user, string password, string serverUrl, string tenant, string space, string casServer, bool flag)
        {
            bool lOk = !string.IsNullOrEmpty(user);
            if (lOk)
            {
                User = user;
                Cookie = Guid.NewGuid().ToString();
                mStore.KeepCookie(Cookie, true);
            }

            Post(USER_LOGIN, lOk);
        }

        /// <summary>
        /// Signs in only with a cookie the store issued and has not dropped at log off.
        /// </summary>
        public bool LoginWithCASCookie_Block(string cookie, string space, string serverUrl, string casServer)
        {
            if (!mStore.HasCookie(cookie))
            {
                return false;
            }

            Cookie = cookie;
            return true;
        }

        public void LogOut()
        {
            Logout_Block();
            Post(USER_LOGOUT, true);
        }

        /// <summary>
        /// Drops the session's cookie from the store, so no later cookie login can use it.
        /// </summary>
        public void Logout_Block()
        {
            mStore.KeepCookie(Cookie, false);
            User = "";
            Cookie = "";
        }

        public void GetUserInfo_Block()
        {
            // The user is known from sign-in; there is nothing more to fetch.
        }

        public void Search()
        {
            Post(SEARCH, Find(null));
        }

        /// <summary>
        /// Searches by _TitlePattern and _TypePattern ('*' wildcards, blank for any) in _CS (blank
        /// for all spaces).
        /// </summary>
        public void SearchPattern(SWFileInfoWrapper where)
        {
            Post(SEARCH_PATTERN, Find(where));
        }

        /// <summary>
        /// Copies the document into the working directory under its filename.
        /// </summary>
        public void Download(SWFileInfoWrapper info)
        {
            bool lOk;
            try
            {
                lOk = mStore.Fetch(info, mWorkingDirectory);
            }
            catch (Exception)
            {
                lOk = false;
            }

            if (lOk)
            {
                info.SetProperty("dirname", mWorkingDirectory);
                mTransaction = new List<SWFileInfoWrapper> { info };
            }

            Post(DOWNLOAD_FILE, lOk);
        }

        /// <summary>
        /// Sets _FILEEXISTS, and _LockedBy and _ERROR from the document's record.
        /// </summary>
        public SWFileInfoWrapper IsFileInDB_Block(SWFileInfoWrapper info)
        {
            bool lExists = mStore.Exists(info, out SWFileInfoWrapper lRecord);
            info.SetProperty("_FILEEXISTS", lExists ? "true" : "false");
            info.SetProperty("_LockedBy", lRecord.GetProperty("_LockedBy"));
            info.SetProperty("_ERROR", lRecord.GetProperty("_ERROR"));
            return info;
        }

        /// <summary>
        /// Copies dirname\title and its ViewableOf children into the space folder (collabspace,
        /// else the space holding the title, else the first space).
        /// </summary>
        public bool CheckIn_Block(SWFileInfoWrapper info)
        {
            try
            {
                SWFileInfoWrapper lSaved = mStore.Store(info);
                lSaved.SetProperty("dirname", info.GetProperty("dirname"));
                mTransaction = new List<SWFileInfoWrapper> { info, lSaved };
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void CheckIn(SWFileInfoWrapper info)
        {
            bool lOk = CheckIn_Block(info);
            Post(lOk ? SAVE : CHECKIN_FILE, lOk);
        }

        /// <summary>
        /// The store has no auto-naming: no names.
        /// </summary>
        public string[] AutoNameRequest_Block(SWFileInfoWrapper info)
        {
            return new string[0];
        }

        /// <summary>
        /// True when every document was there and is deleted.
        /// </summary>
        public bool DeleteDocuments_Block(SWFileInfoWrapper[] docs)
        {
            bool lAll = true;
            try
            {
                foreach (SWFileInfoWrapper lDoc in docs)
                {
                    lAll &= mStore.Delete(lDoc);
                    mResults.RemoveAll(r => r.GetProperty("oid") == lDoc.GetProperty("oid"));
                }
            }
            catch (Exception)
            {
                return false;
            }

            return lAll;
        }

        /// <summary>
        /// Where the preview of a document is kept ("" when it has no oid).
        /// </summary>
        internal string PreviewOf(SWFileInfoWrapper doc)
        {
            return mStore.PreviewOf(doc.GetProperty("oid"));
        }

        /// <summary>
        /// The reply's lParam: bit 0 success, bits 1-8 the message ID, bits 11-18 the step (0 for
        /// a normal reply, the only kind sent here).
        /// </summary>
        internal static long ReplyParam(ushort id, bool success)
        {
            return (success ? 1L : 0L) | ((long)(id & 0xFF) << 1);
        }

        private bool Find(SWFileInfoWrapper where)
        {
            try
            {
                mResults = where == null
                    ? mStore.Search(null, null, null)
                    : mStore.Search(where.GetProperty("_TitlePattern"), where.GetProperty("_TypePattern"), where.GetProperty("_CS"));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void Post(ushort id, bool success)
        {
            if (mHandle != IntPtr.Zero)
            {
                PostMessage(mHandle, WM_APP + 1, IntPtr.Zero, new IntPtr(ReplyParam(id, success)));
            }
        }
    }
}
