/*
 * Bridges the viewer and a remote document server: it reads the server settings from XML files
 * under %LocalAppData%\swcachedir, drives a ConnectMgr that does the network work, and shows the
 * login, open and save panels inside a single host window. Most requests are asynchronous: a
 * method sets mBusy and the busy cursor, calls the manager, and the manager later posts a custom
 * window message whose lParam packs a success bit, a message ID and a step; OnConnectionMessage
 * decodes it and finishes the work. Calls ending in _Block are synchronous and are finished inline
 * instead. Nearly all state is static (manager, panels, settings, login flag), so Get3DExpWindow
 * keeps one window, and OnClose resets that state so the next call builds a fresh window.
 */
using _3DExp;
using eDrawings3DExperience;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Xml;

namespace edLib
{
    public partial class _3DExperienceHostWindow
    {
        /// <summary>
        /// Message IDs as they appear in bits 1 to 8 of the lParam of a connection message.
        /// OnConnectionMessage switches on them; IDs not listed here are ignored there.
        /// </summary>
        private const ushort USER_LOGIN = 1;
        private const ushort USER_LOGOUT = 3;
        private const ushort SEARCH = 4;
        private const ushort GET_COLLABORATIVE_LIST = 5;
        private const ushort DOWNLOAD_FILE = 6;
        private const ushort CHECKIN_FILE = 11;
        private const ushort CHECKIN_FILE_DATA = 12;
        private const ushort SAVE = 13;
        private const ushort LOCK_FILE = 18;
        private const ushort UNLOCK_FILE = 19;
        private const ushort SEARCH_PATTERN = 20;
        private const ushort GET_PREVIEW_IMAGES = 22;
        private const ushort PRE_USER_LOGIN = 25;

        /// <summary>
        /// Native handle of the host window. It is set in ThreeDExp_SourceInitialized and passed to
        /// the manager, which posts its reply messages to it.
        /// </summary>
        private static nint mHwnd;
        private string mFileToSave = "";
        /// <summary>
        /// The one connection manager. It is created in the constructor and set to null in OnClose,
        /// so code running after a close must take a copy first, as the logoff handler does.
        /// </summary>
        private static ConnectMgr mMgr;
        private static OpenDialog sOpenDialog;
        private static eDrawings3DExperience.SplashScreen sSplashScreen;
        private static SaveDialog sSaveDialog;
        /// <summary>
        /// These settings come from the parameters files read by ExtractServerInformation. The CAS
        /// cookie can later be replaced by RememberCASCookie or Open3DDashboard.
        /// </summary>
        private static string sDashboardURL;
        private static string sEnoviaURL;
        private static string sCASCookie;
        private static string sNamedSpace;
        private static string sTenant;
        private static string sCASServer;
        private static string sPreferredContext;
        /// <summary>
        /// Tracks downloaded files and the current search list (DisplayList). It is persisted in
        /// CSConnect.xml in the cache directory.
        /// </summary>
        private static OffLineCacheHelper mOfh;
        /// <summary>
        /// Which panel ShowIntendedDialog opens once a login succeeds. ShowSplashScreenDialog sets
        /// it, and ShowIntendedDialog resets it to eOpen.
        /// </summary>
        public static IntentAfterSplashScreen mIntent;
        /// <summary>
        /// Set from the login panel's fourth argument. When true, a successful login stores the
        /// session cookie through RememberCASCookie.
        /// </summary>
        private static bool mRemember;
        /// <summary>
        /// True only while DoAutoLogin tries a stored cookie. During that time
        /// ShowSplashScreenDialog does nothing, and a failed login clears the stored cookie
        /// silently instead of showing an error.
        /// </summary>
        private bool mTryingRememberedCASCookie = false;
        private bool mFileHasModifications = false;
        /// <summary>
        /// True while a request to the manager is pending. OnClosing cancels any close while it is
        /// set, so every reply and every early exit must clear it.
        /// </summary>
        private bool mBusy = false;

        private static MultipleInstanceSDIApplication App => Application.Current as MultipleInstanceSDIApplication;

        public bool FileHasModifications { get => mFileHasModifications; set => mFileHasModifications = value; }

        public string FileToSave { get => mFileToSave; set => mFileToSave = value; }

        /// <summary>
        /// Defaults to C:\temp until ExtractServerInformation gets far enough to set it to the
        /// cache directory. FinalizeObjectForSave writes the document and its preview here.
        /// </summary>
        public static string LocalDirectory { get => mLocalDirectory; set => mLocalDirectory = value; }
        public bool Busy { get => mBusy; }

        /// <summary>
        /// WinINet call that places the CAS cookie in the Windows internet cookie store for the CAS
        /// server URL. It is used when remembering, clearing or opening the dashboard.
        /// </summary>
        [DllImport("Wininet.dll")]
        private static extern bool InternetSetCookie(string server, string cookieName, string cookie);

        /// <summary>
        /// Reads the cached launcher parameters into the static settings. Any missing directory,
        /// file or node throws into the catch below, which shows one error message. Fields assigned
        /// before the failure keep their new values, and the rest keep their old ones.
        /// </summary>
        public static void ExtractServerInformation()
        {
            DirectoryInfo di = new DirectoryInfo(System.Environment.GetEnvironmentVariable("LocalAppData") + "\\swcachedir");
            try
            {
                if (!di.Exists)
                {
                    throw new Exception();
                }

                // Set before any file is checked, so LocalDirectory points at the cache directory
                // even when reading the parameters fails later.
                LocalDirectory = di.FullName;
                FileInfo paramsFile = new FileInfo(di.FullName + "\\SWXAppLauncherParams.xml");
                if (!paramsFile.Exists)
                {
                    throw new Exception();
                }

                FileInfo appsInfoFile = new FileInfo(di.FullName + "\\SWXAppsInfo.xml");
                if (!appsInfoFile.Exists)
                {
                    throw new Exception();
                }

                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.Load(paramsFile.FullName);
                XmlNode node = xmlDocument.SelectSingleNode("SWXAppLauncher/Time");
                if (node == null)
                {
                    throw new Exception();
                }

                // The timestamp is read but not used further in this method.
                string lTimestamp = node.Attributes["Timestamp"].Value;
                node = xmlDocument.SelectSingleNode("SWXAppLauncher/Eenvironment");
                if (node == null)
                {
                    throw new Exception();
                }

                sCASServer = node.Attributes["T3DSWYMER_CAS_URL"].Value;
                node = xmlDocument.SelectSingleNode("SWXAppLauncher/Params");
                if (node == null)
                {
                    throw new Exception();
                }

                sTenant = node.Attributes["Tenant"].Value;
                sCASCookie = node.Attributes["CasCookie"].Value;
                // The server URL and the PreferredContext flag are lowercased, so later
                // comparisons such as sPreferredContext == "true" do not depend on case.
                sEnoviaURL = node.Attributes["ServerUrl"].Value.ToLower();
                sPreferredContext = node.Attributes["PreferredContext"].Value.ToLower();
                int schemeIndex = sEnoviaURL.IndexOf("://");
                int pathIndex = sEnoviaURL.IndexOf("/enovia");
                if (pathIndex < 0)
                {
                    pathIndex = sEnoviaURL.IndexOf("/ematrix");
                }

                // A URL with neither path segment is kept to its end.
                sEnoviaURL = sEnoviaURL.Substring(schemeIndex + 3, (pathIndex < 0 ? sEnoviaURL.Length : pathIndex) - schemeIndex - 3);
                // The named space decides, in the constructor, whether the preferred context is
                // used. It is also passed to the cookie login in DoAutoLogin.
                sNamedSpace = node.Attributes["NamedSpace"].Value;
                xmlDocument.Load(appsInfoFile.FullName);
                // The second file is loaded into the same XmlDocument. The first child element
                // named "app" is found, and then its "launchInfos" child gives the dashboard URL.
                XmlNode appsInfoNode = xmlDocument.DocumentElement.FirstChild;
                while (appsInfoNode.Name != "app")
                {
                    appsInfoNode = appsInfoNode.NextSibling;
                }

                // If "app" has no "launchInfos" child, sDashboardURL keeps its previous value.
                // Open3DDashboard reports an error when that value is null or empty.
                if (appsInfoNode != null)
                {
                    // get the dashboard url, later, if user logs in by clicking on 3deverdashboard icon.
                    appsInfoNode = appsInfoNode.FirstChild;
                    while (appsInfoNode != null && appsInfoNode.Name != "launchInfos")
                    {
                        appsInfoNode = appsInfoNode.NextSibling;
                    }

                    if (appsInfoNode != null)
                    {
                        sDashboardURL = appsInfoNode.InnerText;
                    }
                }
                else
                {
                    throw new Exception();
                }
            }
            catch (Exception e)
            {
                // The message is only shown here; callers such as the constructor go on with
                // whatever settings were read.
                ErrorMessageBox(App.GetResourceString(ResourceStrings.text3Dexperror10), MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Empties the cache directory after logout. Every top-level file is deleted except those
        /// with an .xml extension, so the parameters files and CSConnect.xml survive.
        /// Subdirectories are left untouched.
        /// </summary>
        public static void CleanUpCacheDirectory()
        {
            DirectoryInfo di = new DirectoryInfo(System.Environment.GetEnvironmentVariable("LocalAppData") + "\\swcachedir");
            try
            {
                if (!di.Exists)
                {
                    throw new Exception();
                }

                // The extension test is lowercased, so "A.XML" is kept as well.
                FileInfo[] fia = di.GetFiles("*", SearchOption.TopDirectoryOnly);
                foreach (FileInfo fi in fia)
                {
                    if (fi.Extension.ToLower() != ".xml")
                    {
                        // A file in use stays; the others are still removed.
                        try
                        {
                            File.Delete(fi.FullName);
                        }
                        catch (IOException)
                        {
                        }
                    }
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Settings must be read before the manager is configured, because UsePreferredContext
        /// reads sNamedSpace and sPreferredContext. The manager only gets the window handle later,
        /// in ThreeDExp_SourceInitialized, so no reply message can arrive before the window has a
        /// native handle.
        /// </summary>
        public _3DExperienceHostWindow()
        {
            try
            {
                mBusy = false;
                ExtractServerInformation();
                InitializeComponent();
                this.SourceInitialized += new EventHandler(ThreeDExp_SourceInitialized);
                this.Closing += new System.ComponentModel.CancelEventHandler(OnClosing);
                this.Closed += new EventHandler(OnClose);
                mMgr = new eDrawings3DExperience.ConnectMgr();
                if (mMgr == null)
                {
                    throw new Exception("Could not retrieve the connection manager - connection to 3dexp failed");
                }

                // The preferred context is used either when no named space is cached (none, empty or
                // blank) or when the cached PreferredContext flag is "true".
                mMgr.UsePreferredContext(string.IsNullOrWhiteSpace(sNamedSpace) || sPreferredContext == "true");
                // mUp is set as soon as the manager exists. OnClose and Hide3DexpWindow clear it
                // again.
                mUp = true;
                DirectoryInfo di = new DirectoryInfo(System.Environment.GetEnvironmentVariable("LocalAppData") + "\\swcachedir");
                if (!di.Exists)
                {
                    di.Create();
                }

                // The manager stores its downloads in the same swcachedir directory that
                // DOWNLOAD_FILE and SAVE later use to build full paths.
                mMgr.SetWorkingDirectory(di.FullName);
                FileInfo pmFile = new FileInfo(di.FullName + "\\CSConnect.xml");
                mOfh = new OffLineCacheHelper(pmFile.FullName, mMgr);
                // A new window starts by intending to open the Open panel after login.
                mIntent = IntentAfterSplashScreen.eOpen;
                this.Activate();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Blocks the window from closing while a request is pending. Callers that close on purpose
        /// clear mBusy first.
        /// </summary>
        void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (mBusy)
            {
                e.Cancel = true;
            }
        }

        public static bool IsUp { get => mUp; set => mUp = value; }
        public static bool IsLoggedIn { get => mLoggedIn; set => mLoggedIn = value; }
        /// <summary>
        /// Singleton slot filled by Get3DExpWindow and cleared in OnClose.
        /// </summary>
        private static _3DExperienceHostWindow mInstance = null;
        static bool mUp = false;
        static bool mLoggedIn = false;
        static bool mIsCurrentlySaving = false;
        static string mLocalDirectory = @"C:\temp";

        /// <summary>
        /// Creates the window lazily. After OnClose has cleared mInstance, the next call builds a
        /// new window and reads the settings again.
        /// </summary>
        public static _3DExperienceHostWindow Get3DExpWindow()
        {
            if (mInstance == null)
            {
                mInstance = new _3DExperienceHostWindow();
            }

            return mInstance;
        }
        /// <summary>
        /// Hook installed on the host window. Only the custom message 32769 is consumed; every
        /// other message is left for WPF to handle.
        /// </summary>
        static private IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            const int WM_3DEXPERIENCE = 32769; // CUSTOM MESSAGE
            if (msg == WM_3DEXPERIENCE)
            {
                // The lParam carries the whole reply, and wParam is not read.
                handled = OnConnectionMessage(lParam.ToInt64());
            }
            else
            {
                handled = false;
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Every message box in this class goes through EModelMessageBox with the caption
        /// "eDrawings"; this helper always shows only an OK button.
        /// </summary>
        internal static void ErrorMessageBox(string imessageBoxText, MessageBoxImage iIcon = MessageBoxImage.Error)
        {
            MessageBoxButton lMBB = MessageBoxButton.OK;
            EModelMessageBox.Show(imessageBoxText, "eDrawings", lMBB, iIcon);
        }

        /// <summary>
        /// Static, so GetUserInfo_Block runs before the first delete only, once per process.
        /// </summary>
        private static bool firsttime = true;
        /// <summary>
        /// Finishes an asynchronous request from its packed reply. It returns true for every
        /// message, so the hook always marks the custom message as handled.
        /// </summary>
        static private bool OnConnectionMessage(long lParam)
        {
            if (lParam == 0)
            {
                return true;
            }

            const long SUCCESS_BIT_MASK = 0x01L;
            // Bit 0 carries the success flag.
            bool lSuccess = (lParam & SUCCESS_BIT_MASK) != 0;
            // Bits 1 to 8 give the message ID and bits 11 to 18 give the step, while bits 9 and 10
            // are not read. For example, lParam 2061 (0x80D) gives success = true, ID = 6
            // (DOWNLOAD_FILE) and step = 1.
            UInt16 msgID = Convert.ToUInt16((lParam >> 1) & 0XFF);
            UInt16 msgStep = Convert.ToUInt16((lParam >> 11) & 0XFF);
            // Steps 255, 254 and 248 are checked before the message ID is looked at. For those
            // steps the switch never runs; the two error steps end the pending request, so they
            // clear mBusy, and 248 leaves it as it was.
            if (msgStep == 255)
            {
                ErrorMessageBox(App.GetResourceString(ResourceStrings.text3Dexperror1), MessageBoxImage.Error);
                ForceBusyCursor.Restore();
                Get3DExpWindow().mBusy = false;
            }
            else if (msgStep == 254)
            {
                ForceBusyCursor.Restore();
                Get3DExpWindow().mBusy = false;
                ErrorMessageBox(App.GetResourceString(ResourceStrings.text3Dexperror2), MessageBoxImage.Error);
            }
            else if (msgStep == 248)
            {
                // nothing. not an error, just busy animation for force open
            }
            else
            {
                // Getting the window here creates it if none exists. Each case below ends by
                // clearing mBusy, unless noted otherwise.
                _3DExperienceHostWindow lWindow = Get3DExpWindow();
                switch (msgID)
                {
                    case USER_LOGIN:
                        {
                            if (lSuccess)
                            {
                                mLoggedIn = true;
                                // showing toggleAll3DExpMenus
                                BaseWindow.ToggleAll3DExpMenuStateCallback(true);
                                // Shows the panel stored in mIntent. RememberCASCookie runs after
                                // it, so the cookie is saved only once the manager holds the new
                                // session.
                                lWindow.ShowIntendedDialog();
                                if (mRemember)
                                {
                                    RememberCASCookie();
                                }

                                lWindow.mBusy = false;
                                ForceBusyCursor.Restore();
                            }
                            else
                            {
                                // mTryingRememberedCASCookie is cleared before
                                // ShowSplashScreenDialog is called, so the login panel is shown
                                // again even after a failed stored-cookie attempt.
                                lWindow.mBusy = false;
                                if (lWindow.mTryingRememberedCASCookie)
                                {
                                    sCASCookie = "";
                                    RememberCASCookie(false);
                                    lWindow.mTryingRememberedCASCookie = false;
                                }
                                else
                                {
                                    ErrorMessageBox(App.GetResourceString(ResourceStrings.text3Dexperror3), MessageBoxImage.Error);
                                }

                                lWindow.ShowSplashScreenDialog(mIntent);
                            }

                            ForceBusyCursor.Restore();
                            break;
                        }

                    case USER_LOGOUT:
                        {
                            mLoggedIn = false;
                            lWindow.mBusy = false;
                            CleanUpCacheDirectory();
                            ForceBusyCursor.Restore();
                            break;
                        }

                    // Both search variants come back here. The list is rebuilt on success and on
                    // failure; previews are fetched only on success.
                    case SEARCH:
                    case SEARCH_PATTERN:
                        {
                            ForceBusyCursor.Restore();
                            // do SEARCH with WHERECLAUSE OR SEARCHPATTERN
                            if (sOpenDialog != null)
                            {
                                sOpenDialog.EnableButtons();
                            }

                            if (lSuccess)
                            {
                                // alert GUI of new list
                                UpdateSearchDialog(true);
                            }
                            else
                            {
                                UpdateSearchDialog(false);
                            }

                            ForceBusyCursor.Restore();
                            lWindow.mBusy = false;
                            break;
                        }

                    // On success nothing is done here, so mBusy and the cursor stay as they are.
                    case GET_COLLABORATIVE_LIST:
                        {
                            if (!lSuccess)
                            {
                                ErrorMessageBox(App.GetResourceString(ResourceStrings.text3Dexperror4), MessageBoxImage.Error);
                                ForceBusyCursor.Restore();
                                if (sOpenDialog != null)
                                {
                                    sOpenDialog.EnableButtons();
                                }

                                lWindow.mBusy = false;
                            }

                            break;
                        }

                    // sOpenDialog is used without a null check. A download is only started from
                    // the Open panel (eOpenButtonEvent).
                    case DOWNLOAD_FILE:
                        {
                            // Open Download
                            sOpenDialog.EnableButtons();
                            lWindow.mBusy = false;
                            if (lSuccess)
                            {
                                // Index 0 of the manager's transaction holds the downloaded file.
                                // Its "filename" property is joined to the cache directory to give
                                // the local path.
                                SWFileInfoWrapper lTransactionSWFileInfo = mMgr.GetTransactionFileAt(0);
                                string lFileName = null;
                                DirectoryInfo di = new DirectoryInfo(System.Environment.GetEnvironmentVariable("LocalAppData") + "\\swcachedir");
                                string lCacheDir = di.FullName;
                                lTransactionSWFileInfo.GetProperty("filename", ref lFileName);
                                string lFullFileName = lCacheDir + "\\" + lFileName;
                                // The file is recorded as downloaded before it is opened. Because
                                // of this, a later save of this path is treated as offline in
                                // BuildWrapper.
                                mOfh.MarkFileAsDownloaded(lFullFileName, lTransactionSWFileInfo);
                                lWindow.Hide();
                                // With no document open there is no scene to take the window
                                // from, so the newest main window is used.
                                SceneMain.OpenFileInNewTab(SceneMain.SceneCollection.Count > 0 ? SceneMain.SceneCollection[0].GetMainWindow : BaseWindow.mainWindowCollection[BaseWindow.mainWindowCollection.Count - 1], lFullFileName, true, false, -1, true, 0);
                            }
                            else
                            {
                                ErrorMessageBox(App.GetResourceString(ResourceStrings.text3Dexperror5), MessageBoxImage.Error);
                            }

                            ForceBusyCursor.Restore();
                            break;
                        }
                    // Check-in failures share one error message. On success this case leaves mBusy
                    // and the cursor unchanged.
                    case CHECKIN_FILE:
                    case CHECKIN_FILE_DATA:
                        {
                            if (!lSuccess)
                            {
                                ErrorMessageBox(App.GetResourceString(ResourceStrings.text3Dexperror6), MessageBoxImage.Error);
                                ForceBusyCursor.Restore();
                                if (sOpenDialog != null)
                                {
                                    sOpenDialog.EnableButtons();
                                }

                                lWindow.mBusy = false;
                            }

                            break;
                        }

                    // Reply to the check-in started by DoSaveAsNew or by DoNewOrOverwrite. It
                    // re-enables the Save button whether or not the save succeeded.
                    case SAVE:
                        {
                            if (lSuccess)
                            {
                                // Index 1 of the transaction is the one read after a save. When it
                                // is present, the saved file is recorded as downloaded under the
                                // cache directory.
                                SWFileInfoWrapper lTransactionSWFileInfo = mMgr.GetTransactionFileAt(1);
                                if (lTransactionSWFileInfo != null)
                                {
                                    DirectoryInfo di = new DirectoryInfo(System.Environment.GetEnvironmentVariable("LocalAppData") + "\\swcachedir");
                                    string lFullFileName = di.FullName + "\\" + lTransactionSWFileInfo.GetProperty("filename");
                                    mOfh.MarkFileAsDownloaded(lFullFileName, lTransactionSWFileInfo);
                                }

                                // A success notice is shown with no icon, and then the host window
                                // is hidden rather than closed.
                                ErrorMessageBox(App.GetResourceString(ResourceStrings.text3Dexpsuccess1), MessageBoxImage.None);
                                lWindow.Hide();
                            }
                            else
                            {
                                ErrorMessageBox(App.GetResourceString(ResourceStrings.text3Dexperror6), MessageBoxImage.Error);
                            }

                            ForceBusyCursor.Restore();
                            // sSaveDialog is used without a null check, because a save reply
                            // follows a save started from the Save panel.
                            sSaveDialog.EnableSaveButton(true);
                            if (sOpenDialog != null)
                            {
                                sOpenDialog.EnableButtons();
                            }

                            lWindow.mBusy = false;
                            break;
                        }

                    // A successful lock or unlock rebuilds the list without fetching previews.
                    case LOCK_FILE:
                        {
                            if (lSuccess)
                            {
                                UpdateSearchDialog();
                            }
                            else
                            {
                                ErrorMessageBox("Could not lock file!\n");
                            }

                            ForceBusyCursor.Restore();
                            lWindow.mBusy = false;
                            break;
                        }

                    case UNLOCK_FILE:
                        {
                            if (lSuccess)
                            {
                                UpdateSearchDialog();
                            }
                            else
                            {
                                ErrorMessageBox("Could not unlock file!\n");
                            }

                            ForceBusyCursor.Restore();
                            lWindow.mBusy = false;
                            break;
                        }

                    // A successful reply means the thumbnails are available; UpdatePreviews then
                    // passes them to the Open panel.
                    case GET_PREVIEW_IMAGES:
                        {
                            if (lSuccess)
                            {
                                UpdatePreviews();
                            }
                            else
                            {
                                ErrorMessageBox("Could not download thumbnail images");
                            }

                            ForceBusyCursor.Restore();
                            lWindow.mBusy = false;
                            break;
                        }

                    // Fills the Open panel's space list from the manager, and uses sOpenDialog
                    // without a null check.
                    case PRE_USER_LOGIN:
                        {
                            if (lSuccess)
                            {
                                string[] lsa = null;
                                mMgr.GetListOfCollaborativeSpaces(ref lsa);
                                sOpenDialog.SetCollaborativeSpaces(ref lsa);
                            }
                            else
                            {
                                ErrorMessageBox("could not retrieve user roles...");
                            }

                            lWindow.mBusy = false;
                            ForceBusyCursor.Restore();
                            break;
                        }
                }
            }

            // For any failed reply, including the error steps 255 and 254, the cursor is restored
            // once more.
            if (!lSuccess)
            {
                ForceBusyCursor.Restore();
            }

            return true;
        }

        /// <summary>
        /// With iDoit true, the manager's current CAS cookie is stored; with false, the stored
        /// cookie is cleared. The value goes both into the WinINet store and into the CasCookie
        /// attribute of SWXAppLauncherParams.xml. All failures are ignored.
        /// </summary>
        private static void RememberCASCookie(bool iDoit = true)
        {
            if (iDoit)
            {
                sCASCookie = mMgr.GetCASCookie();
            }
            else
            {
                sCASCookie = "";
            }

            // This WinINet call is made before the cache directory is checked, so the cookie store
            // is updated even if the XML file is missing.
            if (!InternetSetCookie(sCASServer, "", sCASCookie))
            {
                int lError = Marshal.GetLastWin32Error();
            }

            DirectoryInfo di = new DirectoryInfo(System.Environment.GetEnvironmentVariable("LocalAppData") + "\\swcachedir");
            try
            {
                if (!di.Exists)
                {
                    throw new Exception();
                }

                FileInfo paramsFile = new FileInfo(di.FullName + "\\SWXAppLauncherParams.xml");
                if (!paramsFile.Exists)
                {
                    throw new Exception();
                }

                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.Load(paramsFile.FullName);
                XmlNode node = xmlDocument.SelectSingleNode("SWXAppLauncher/Params");
                if (node != null)
                {
                    node.Attributes["CasCookie"].Value = sCASCookie;
                }

                // The file is written as "<name>tmp" and then moved over the original. Because of
                // this, a failed save leaves the old parameters file in place.
                xmlDocument.Save(paramsFile.FullName + "tmp");
                FileInfo ccf = new FileInfo(paramsFile.FullName);
                if (ccf.Exists)
                {
                    File.Delete(paramsFile.FullName);
                }

                File.Move(paramsFile.FullName + "tmp", paramsFile.FullName);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Shows the window, opens the panel that was requested before login, and then resets the
        /// intent to eOpen.
        /// </summary>
        private void ShowIntendedDialog()
        {
            this.Show();
            switch (mIntent)
            {
                case (IntentAfterSplashScreen.eDashboard):
                    {
                        Get3DExpWindow().Open3DDashboard();
                        break;
                    }

                case (IntentAfterSplashScreen.eSave):
                    {
                        Get3DExpWindow().ShowSaveDialog();
                        break;
                    }

                case (IntentAfterSplashScreen.eSaveAsNew):
                    {
                        Get3DExpWindow().ShowSaveAsNewDialog();
                        break;
                    }

                case (IntentAfterSplashScreen.eOpen):
                    {
                        Get3DExpWindow().ShowOpenDialog();
                        break;
                    }
            }

            mIntent = IntentAfterSplashScreen.eOpen;
            // reset to OpenDialog unless strange condition like Save
        }
        /// <summary>
        /// Refreshes preview data in the cache helper and passes the full display list to the Open
        /// panel.
        /// </summary>
        private static void UpdatePreviews()
        {
            mOfh.UpdatePreviews();
            SWFileInfoWrapper[] swFia = mOfh.DisplayList.Values.ToArray();
            sOpenDialog.UpdatePreviews(swFia);
        }
        /// <summary>
        /// Rebuilds the Open panel's list from the cache helper. sOpenDialog must already exist,
        /// which is why ShowOpenDialog creates the panel before calling this.
        /// </summary>
        private static void UpdateSearchDialog(bool iDoPreviews = false)
        {
            // Reconcile runs first, so the list shown reflects the helper's current download
            // state.
            mOfh.Reconcile();
            sOpenDialog.ClearCS();
            foreach (KeyValuePair<string, SWFileInfoWrapper> entry in mOfh.DisplayList)
            {
                SWFileInfoWrapper swfi = entry.Value;
                // When the image cache holds a preview for an object's oid, that file is attached
                // as "_PreviewImageFile" before the entry is added.
                if (OffLineCacheHelper.ImageCache.ContainsKey(swfi.GetProperty("oid")))
                {
                    swfi.SetProperty("_PreviewImageFile", OffLineCacheHelper.ImageCache[swfi.GetProperty("oid")]);
                }

                sOpenDialog.AddToCSFiles(swfi);
            }

            sOpenDialog.UpdateSearchTally();

            if (iDoPreviews)
            {
                UpdatePreviews();
            }
        }
        /// <summary>
        /// One handler receives the events of all panels and switches on the event ID. A null event
        /// is ignored.
        /// </summary>
        private static void OnUIEvent(object sender, ThreeDExpEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            _3DExperienceHostWindow lWindow = Get3DExpWindow();

            switch (e.ID)
            {
                // mBusy is cleared first; otherwise OnClosing would cancel the close inside
                // Hide3DexpWindow.
                case id.eAppCloseEvent:
                    {
                        lWindow.mBusy = false;
                        lWindow.Hide3DexpWindow();
                        break;
                    }

                case id.eLogoffEvent:
                    {
                        // mBusy is cleared so that Close inside Hide3DexpWindow is not cancelled.
                        // Closing clears mMgr and unhooks the window, so the manager is kept for
                        // the logout, and the logout reply, which can no longer arrive, is done
                        // here.
                        ConnectMgr lMgr = mMgr;
                        lWindow.mBusy = false;
                        lWindow.Hide3DexpWindow();
                        mOfh.WriteToXML();
                        lMgr.LogOut();
                        mLoggedIn = false;
                        BaseWindow.ToggleAll3DExpMenuStateCallback(false);
                        CleanUpCacheDirectory();
                        break;
                    }

                case id.eLoginEvent:
                    {
                        // Expects four arguments: two unused here, then two passed to Connect as
                        // credentials, and then "remember" or anything else.
                        Collection<string> lArgs = e.Args;
                        if (lArgs.Count != 4)
                        {
                            throw new Exception("wrong inputs");
                        }

                        // When the first three arguments are all empty, no connection is made and
                        // the Open panel is shown directly.
                        if (string.IsNullOrEmpty(lArgs[0]) && string.IsNullOrEmpty(lArgs[1]) && string.IsNullOrEmpty(lArgs[2]))
                        {
                            lWindow.ShowOpenDialog();
                            break;
                        }

                        // Connect is asynchronous. The USER_LOGIN reply clears mBusy and the
                        // cursor.
                        mMgr.Connect(lArgs[1], lArgs[2], sEnoviaURL, "", "", sCASServer, true);
                        lWindow.mBusy = true;
                        ForceBusyCursor.ForceBusy();

                        // mRemember is set after Connect returns; the reply arrives as a later
                        // window message, so it still sees this value.
                        mRemember = lArgs[3] == "remember";
                        break;
                    }

                case id.eSearchEvent:
                    {
                        Collection<string> lArgs = e.Args;
                        if (lArgs.Count != 3)
                        {
                            throw new Exception("wrong inputs");
                        }

                        // Arguments are title pattern, collaborative space and type. With no space
                        // chosen (blank or "All Collaborative Spaces"), a title of blank or "*",
                        // and no type, a plain Search runs; any other combination runs
                        // SearchPattern.
                        if ((lArgs[1] == null || string.IsNullOrWhiteSpace(lArgs[1]) || lArgs[1] == "All Collaborative Spaces") && (string.IsNullOrWhiteSpace(lArgs[0]) || lArgs[0] == "*") && string.IsNullOrWhiteSpace(lArgs[2]))
                        {
                            lWindow.mBusy = true;
                            mMgr.Search();
                        }
                        else
                        {
                            // The name pattern is always "*"; only title, type and, optionally,
                            // the space come from the panel.
                            SWFileInfoWrapper lWhere = new SWFileInfoWrapper();
                            lWhere.SetProperty("_TitlePattern", lArgs[0]);
                            lWhere.SetProperty("_NamePattern", "*");
                            lWhere.SetProperty("_TypePattern", lArgs[2]);
                            if (!(string.IsNullOrWhiteSpace(lArgs[1]) || lArgs[1] == "All Collaborative Spaces"))
                            {
                                lWhere.SetProperty("_CS", lArgs[1]);
                                // With a space chosen, the title becomes "**" + title + "*", for
                                // example "bracket" becomes "**bracket*", and "_NoIndex" is set.
                                string entire = "**" + lArgs[0] + "*";
                                lWhere.SetProperty("_TitlePattern", entire);
                                lWhere.SetProperty("_NoIndex", "true");
                            }

                            lWindow.mBusy = true;
                            mMgr.SearchPattern(lWhere);
                        }

                        ForceBusyCursor.ForceBusy();
                        break;
                    }

                case id.eOpenButtonEvent:
                    {
                        Collection<string> lArgs = e.Args;
                        // The first argument is the key of the chosen entry in DisplayList.
                        SWFileInfoWrapper swfi = mOfh.DisplayList[lArgs[0]];
                        // If the file is already open in a tab, that tab is activated and the host
                        // window closes, so nothing is downloaded.
                        if (!HandleAlreadyOpenFile(swfi))
                        {
                            break;
                        }

                        ForceBusyCursor.ForceBusy();
                        lWindow.mBusy = true;
                        mMgr.Download(swfi);
                        break;
                    }

                case id.eForgotEvent:
                    {
                        Process.Start(sDashboardURL + "/forgot-my-password");
                        break;
                    }

                case id.eSaveEvent:
                    {
                        Collection<string> lArgs = e.Args;
                        bool lSaveAsNew = false;
                        if (lArgs.Count == 3 && lArgs[2] == "new")
                        {
                            lSaveAsNew = true;
                        }

                        lWindow.DoSave(lArgs[0], lArgs[1], lSaveAsNew);
                        break;
                    }

                case id.eDeleteEvent:
                    {
                        Collection<string> lArgs = e.Args;
                        SWFileInfoWrapper swfi = mOfh.DisplayList[lArgs[0]];
                        // This blocking call runs before the first delete only, as described for
                        // firsttime.
                        if (firsttime)
                        {
                            ForceBusyCursor.ForceBusy();
                            mMgr.GetUserInfo_Block();
                            firsttime = false;
                            ForceBusyCursor.Restore();
                        }

                        SWFileInfoWrapper[] swa = { swfi };
                        ForceBusyCursor.ForceBusy();
                        // The delete is blocking, so no reply message comes for it, and mBusy is
                        // not touched.
                        bool res = mMgr.DeleteDocuments_Block(swa);
                        ForceBusyCursor.Restore();
                        ShowDeleteResultDialog(res);
                        if (res)
                        {
                            // On success the list is rebuilt from DisplayList without the deleted
                            // key. Unlike UpdateSearchDialog, no Reconcile is done and no preview
                            // files are attached.
                            sOpenDialog.ClearCS();
                            mOfh.DisplayList.Remove(lArgs[0]);
                            foreach (KeyValuePair<string, SWFileInfoWrapper> entry in mOfh.DisplayList)
                            {
                                SWFileInfoWrapper value = entry.Value;
                                sOpenDialog.AddToCSFiles(value);
                            }

                            sOpenDialog.UpdateSearchTally();
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Shows the delete result with an information icon on success and a warning icon on
        /// failure.
        /// </summary>
        private static void ShowDeleteResultDialog(bool res)
        {
            string lmessageBoxText = res ? App.GetResourceString(ResourceStrings.text3DDelete1) : App.GetResourceString(ResourceStrings.text3DDelete2);
            string lcaption = "eDrawings";
            MessageBoxButton lbutton = MessageBoxButton.OK;
            MessageBoxImage licon = res ? MessageBoxImage.Information : MessageBoxImage.Warning;
            EModelMessageBox.Show(lmessageBoxText, lcaption, lbutton, licon);
        }

        /// <summary>
        /// Returns false when a scene already shows a document whose file name equals the entry's
        /// "title". In that case the scene is activated and the host window is closed; otherwise it
        /// returns true, and a null entry also returns true.
        /// </summary>
        private static bool HandleAlreadyOpenFile(SWFileInfoWrapper swfi)
        {
            if (swfi == null)
            {
                return true;
            }

            foreach (SceneMain lScn in SceneMain.SceneCollection)
            {
                if (lScn != null && lScn.GetMainWindow != null && lScn.GetMainWindow.Doc != null)
                {
                    // Only the file name is compared, not the full path, so the same name in
                    // different folders counts as already open.
                    string toFind = Path.GetFileName(lScn.GetMainWindow.Doc.FilenameAndPath());
                    if (swfi.GetProperty("title") == toFind)
                    {
                        // activate the window or tab
                        lScn.GetMainWindow.Activate();
                        _3DExperienceHostWindow lEdwWin = Get3DExpWindow();
                        lEdwWin.Hide3DexpWindow();
                        return false; // EXIT EARLY
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Logs in silently with the stored CAS cookie. It does nothing when already logged in or
        /// when no cookie is stored. The call is blocking, so no USER_LOGIN message follows and the
        /// menus are toggled here.
        /// </summary>
        public void DoAutoLogin()
        {
            if (mLoggedIn)
            {
                return;
            }

            // BusyCursor shows the wait cursor for the whole attempt and restores it when the
            // using block ends.
            using (new BusyCursor())
            {
                if (!string.IsNullOrEmpty(sCASCookie))
                {
                    mTryingRememberedCASCookie = true;
                    // The named space and server settings come from ExtractServerInformation.
                    if (mMgr.LoginWithCASCookie_Block(sCASCookie, sNamedSpace, sEnoviaURL, sCASServer))
                    {
                        mLoggedIn = true;
                        mTryingRememberedCASCookie = false;

                        // showing toggleAll3DExpMenus
                        BaseWindow.ToggleAll3DExpMenuStateCallback(true);
                    }
                    else
                    {
                        // This flag was set just above, so a failed cookie login always clears the
                        // stored cookie. Either way the flag ends with the attempt.
                        if (mTryingRememberedCASCookie)
                        {
                            sCASCookie = "";
                            RememberCASCookie(false);
                            mTryingRememberedCASCookie = false;
                        }

                        mLoggedIn = false;
                        // showing toggleAll3DExpMenus
                        BaseWindow.ToggleAll3DExpMenuStateCallback(false);
                    }
                }
            }
        }

        /// <summary>
        /// Runs once the window has a native handle. Installing the hook before SetHandle makes
        /// sure no reply can be posted before WindowProc is listening.
        /// </summary>
        public void ThreeDExp_SourceInitialized(object sender, EventArgs e)
        {
            mHwnd = (new WindowInteropHelper(this)).Handle;
            // add a hook procedure to receive callback notifications
            HwndSource.FromHwnd(mHwnd).AddHook(new HwndSourceHook(WindowProc));
            // From this point the manager posts its replies to this window.
            mMgr.SetHandle(mHwnd);
        }

        /// <summary>
        /// Tears down the singleton: it removes the content, the window handlers, the hook and the
        /// panel event handlers, and then clears the shared statics. The next Get3DExpWindow builds
        /// everything anew.
        /// </summary>
        public void OnClose(object sender, EventArgs e)
        {
            g3dexp.Children.Clear();
            this.Closed -= OnClose;
            this.Closing -= OnClosing;
            // WindowProc is static, so a new delegate for it matches the one added in
            // ThreeDExp_SourceInitialized and removes it.
            HwndSource.FromHwnd(mHwnd).RemoveHook(new HwndSourceHook(WindowProc));

            try
            {
                if (sOpenDialog != null)
                {
                    sOpenDialog.Search -= OnUIEvent;
                    sOpenDialog.Open -= OnUIEvent;
                    sOpenDialog.CloseDialog -= OnUIEvent;
                    sOpenDialog.DeleteObject -= OnUIEvent;
                    sOpenDialog = null;
                }

                if (sSplashScreen != null)
                {
                    sSplashScreen.OnLogin -= OnUIEvent;
                    sSplashScreen.OnForgot -= OnUIEvent;
                    sSplashScreen = null;
                }

                if (sSaveDialog != null)
                {
                    sSaveDialog.OnCancel -= OnUIEvent;
                    sSaveDialog.OnSave -= OnUIEvent;
                    sSaveDialog = null;
                }
            }
            catch (Exception ie)
            {
                System.Console.WriteLine(ie.Message);
            }

            // Clearing mMgr makes later handlers that need the manager unusable until a new window
            // is built.
            mMgr = null;
            mInstance = null;
            mUp = false;
        }

        /// <summary>
        /// Closes rather than hides. OnClosing cancels the close while mBusy is set, and if it goes
        /// through, OnClose resets all shared state.
        /// </summary>
        internal void Hide3DexpWindow()
        {
            this.Close(); // an event !
            mUp = false;
        }
        /// <summary>
        /// Puts a new Open panel in the window and fills its list and space names from the cache
        /// helper.
        /// </summary>
        public void ShowOpenDialog()
        {
            sOpenDialog = new OpenDialog();
            g3dexp.Children.Clear();
            g3dexp.Children.Add(sOpenDialog);
            sOpenDialog.Search += new ThreeDExpEventHandler(OnUIEvent);
            sOpenDialog.Open += new ThreeDExpEventHandler(OnUIEvent);
            sOpenDialog.CloseDialog += new ThreeDExpEventHandler(OnUIEvent);
            sOpenDialog.DeleteObject += new ThreeDExpEventHandler(OnUIEvent);
            // The panel must be created and assigned to sOpenDialog before this call, because
            // UpdateSearchDialog writes into it.
            UpdateSearchDialog();
            string[] ls = mOfh.ArrayOfCS;
            sOpenDialog.DisplayInitialMessage();
            sOpenDialog.EnableButtons();
            sOpenDialog.SetCollaborativeSpaces(ref ls);
            this.Show();
            this.UpdateLayout();
        }
        /// <summary>
        /// Shows the login panel and records what to open after a successful login.
        /// </summary>
        public void ShowSplashScreenDialog(IntentAfterSplashScreen iIntent)
        {
            // While a stored-cookie login is in progress, the panel is not shown.
            if (mTryingRememberedCASCookie)
            {
                return;
            }

            mIntent = iIntent;
            // A new panel is made on each call, and Reset clears its fields.
            sSplashScreen = new eDrawings3DExperience.SplashScreen();
            sSplashScreen.Reset();
            g3dexp.Children.Clear();
            g3dexp.Children.Add(sSplashScreen);
            sSplashScreen.OnLogin += new ThreeDExpEventHandler(OnUIEvent);
            sSplashScreen.OnForgot += new ThreeDExpEventHandler(OnUIEvent);
            this.Show();
            this.UpdateLayout();
        }
        /// <summary>
        /// Shows the Save panel for FileToSave, with collaborative spaces fetched from the manager
        /// synchronously.
        /// </summary>
        public void ShowSaveDialog()
        {
            sSaveDialog = new SaveDialog();
            g3dexp.Children.Clear();
            g3dexp.Children.Add(sSaveDialog);
            sSaveDialog.SetFileName(FileToSave);
            string[] ls = null;
            // The space list is read from the manager each time, not from the cache helper as in
            // ShowOpenDialog.
            mMgr.GetListOfCollaborativeSpaces(ref ls);
            sSaveDialog.SetCollaborativeSpaces(ref ls);
            sSaveDialog.OnSave += new ThreeDExpEventHandler(OnUIEvent);
            sSaveDialog.OnCancel += new ThreeDExpEventHandler(OnUIEvent);
            sSaveDialog.SetSaveAsNew(false);
            this.Show();
            this.UpdateLayout();
        }
        /// <summary>
        /// Same as ShowSaveDialog, but FileToSave is first renamed with a "_new" suffix.
        /// </summary>
        public void ShowSaveAsNewDialog()
        {
            sSaveDialog = new SaveDialog();
            g3dexp.Children.Clear();
            g3dexp.Children.Add(sSaveDialog);
            string lFile = FileToSave;
            string lExt = Path.GetExtension(lFile);
            string lName = Path.GetFileNameWithoutExtension(lFile);
            // Only the file name is kept. For example, "C:\x\part.eprt" becomes "part_new.eprt"
            // and the directory is dropped.
            FileToSave = lName + "_new" + lExt;
            sSaveDialog.SetFileName(FileToSave);
            string[] ls = null;
            mMgr.GetListOfCollaborativeSpaces(ref ls);
            sSaveDialog.SetCollaborativeSpaces(ref ls);
            sSaveDialog.OnSave += new ThreeDExpEventHandler(OnUIEvent);
            sSaveDialog.OnCancel += new ThreeDExpEventHandler(OnUIEvent);
            sSaveDialog.SetSaveAsNew(true);
            this.Show();
            this.UpdateLayout();
        }

        /// <summary>
        /// Saves a file to the server in one blocking sequence with no reply message. With iAsNew,
        /// the title gets a fresh GUID to make it unique; otherwise the server is asked whether the
        /// file exists, and the check-in marks it as coming from the server.
        /// </summary>
        internal bool SaveToCloudSynchronous(string ifileName, bool iAsNew)
        {
            mIsCurrentlySaving = true;
            string lFullPathFileName = ifileName;
            string lSimpleFileName = Path.GetFileName(ifileName);
            if (iAsNew)
            {
                // The GUID name is used only as the title and as the path recorded in the cache
                // helper, while BuildWrapper still receives the original path.
                string lDir = Path.GetDirectoryName(lFullPathFileName);
                string lExt = Path.GetExtension(lFullPathFileName);
                string lFile = Path.GetFileNameWithoutExtension(lFullPathFileName);
                Guid lGuid = Guid.NewGuid();
                // The GUID is appended to the file name to make it unique. For example, "part" +
                // GUID + ".eprt", in the same directory.
                lFullPathFileName = Path.Combine(lDir, lFile + lGuid.ToString() + lExt);
                lSimpleFileName = lFile + lGuid.ToString() + lExt;
            }

            // BuildWrapper returns null for an unsupported extension and shows an error;
            // FinalizeObjectForSave ignores null, so the check below returns false.
            SWFileInfoWrapper lSaved = BuildWrapper(ifileName, lSimpleFileName);
            if (!iAsNew)
            {
                // query to see if file exists
                ForceBusyCursor.ForceBusy();
                _3DExperienceHostWindow lWindow = Get3DExpWindow();
                lWindow.mBusy = true;
                lSaved = mMgr.IsFileInDB_Block(lSaved);
                ForceBusyCursor.Restore();
                // The query has returned and the check-in below is synchronous, so no reply
                // message will clear mBusy.
                lWindow.mBusy = false;
            }

            // This saves the active document and its JPEG preview into LocalDirectory before the
            // check-in.
            FinalizeObjectForSave(lSaved);
            if (lSaved == null)
            {
                return false; // EXIT EARLY
            }

            if (!iAsNew)
            {
                // "_FromDB" is set only after the existence query, so only a check-in of a file
                // already on the server carries it.
                lSaved.SetProperty("_FromDB", "true");
            }

            // On success the GUID path is recorded as downloaded.
            bool result = mMgr.CheckIn_Block(lSaved);
            if (result)
            {
                mOfh.MarkFileAsDownloaded(lFullPathFileName, lSaved);
            }

            return result;
        }
        /// <summary>
        /// Starts a save of FileToSave from the Save panel. It builds the upload description and,
        /// unless saving as new, asks the server about the file, then branches on error, lock and
        /// existence. Each early exit clears mBusy; the check-in paths leave it set until the SAVE
        /// reply.
        /// </summary>
        internal void DoSave(string iChoiceOfCS, string ifileName, bool iAsNew)
        {
            mIsCurrentlySaving = true;
            string lFullPathFileName = FileToSave;
            // An empty FileToSave means there is nothing to save, so an error is shown.
            if (lFullPathFileName == "")
            {
                ErrorMessageBox(App.GetResourceString(ResourceStrings.text3Dexperror9), MessageBoxImage.Error);
                mBusy = false;
                return; // EXIT EARLY
            }

            SWFileInfoWrapper lSaved = BuildWrapper(lFullPathFileName, ifileName);
            if (lSaved == null)
            {
                mBusy = false;
                return; // EXIT EARLY
            }

            // "Current Space" or a blank choice leaves "collabspace" unset, so the server's
            // default space applies.
            if (!(string.IsNullOrWhiteSpace(iChoiceOfCS) || iChoiceOfCS == "Current Space"))
            {
                lSaved.SetProperty("collabspace", iChoiceOfCS);
            }

            // The blocking query may replace the description with the server's view, which carries
            // the _LockedBy, _FILEEXISTS and _ERROR properties read below.
            if (!iAsNew)
            {
                // query to see if file exists
                ForceBusyCursor.ForceBusy();
                _3DExperienceHostWindow lWindow = Get3DExpWindow();
                lWindow.mBusy = true;
                lSaved = mMgr.IsFileInDB_Block(lSaved);
                ForceBusyCursor.Restore();
                // A null reply is reported with the same message as a failed check-in.
                if (lSaved == null)
                {
                    ErrorMessageBox(App.GetResourceString(ResourceStrings.text3Dexperror6), MessageBoxImage.Error);
                    mBusy = false;
                    return; // EXIT EARLY
                }
            }

            // The flags come from the server's reply; for a save as new they are not used.
            bool isLocked = !string.IsNullOrWhiteSpace(lSaved.GetProperty("_LockedBy"));
            bool isKnownToExistInDB = lSaved.GetProperty("_FILEEXISTS") == "true";
            bool isKnownToBeInError = lSaved.GetProperty("_ERROR") == "true";
            // A save as new skips every check and uploads at once.
            if (iAsNew)
            {
                DoSaveAsNew(lSaved);
            }
            else if (isKnownToExistInDB & isKnownToBeInError)
            {
                // The file exists on the server but is in error. OK reopens the Save panel in
                // save-as-new mode and Cancel hides the window.
                string lmessageBoxText = App.GetResourceString(ResourceStrings.text3Dsave5);
                string lcaption = "eDrawings";
                MessageBoxButton lbutton = MessageBoxButton.OKCancel;
                MessageBoxImage licon = MessageBoxImage.Warning;
                MessageBoxResult lresult = EModelMessageBox.Show(lmessageBoxText, lcaption, lbutton, licon);
                switch (lresult)
                {
                    case MessageBoxResult.OK:
                        // mBusy is left as set by the query above while the new-name panel is
                        // shown.
                        ShowSaveAsNewDialog(); // use GUI to get new name
                        return; // EXIT EARLY
                    case MessageBoxResult.Cancel:
                        // do nothing;
                        mIsCurrentlySaving = false;
                        mBusy = false;
                        Get3DExpWindow().Hide();
                        return; // EXIT EARLY
                }

                return;
            }
            else if (isKnownToExistInDB & isLocked)
            {
                // The file exists and is locked by someone. Yes uploads a renamed copy
                // (DoSaveAsNew with iExists) and No drops the save.
                string lmessageBoxText = App.GetResourceString(ResourceStrings.text3Dsave3);
                string lcaption = "eDrawings";
                MessageBoxButton lbutton = MessageBoxButton.YesNo;
                MessageBoxImage licon = MessageBoxImage.Warning;
                MessageBoxResult lresult = EModelMessageBox.Show(lmessageBoxText, lcaption, lbutton, licon);
                switch (lresult)
                {
                    case MessageBoxResult.Yes:
                        DoSaveAsNew(lSaved, isKnownToExistInDB);
                        mIsCurrentlySaving = false;
                        return; // EXIT EARLY
                    case MessageBoxResult.No:
                        // do nothing;
                        mIsCurrentlySaving = false;
                        mBusy = false;
                        return; // EXIT EARLY
                }

                return;
            }
            else if (isKnownToExistInDB && !isLocked)
            {
                // The file exists and is not locked. DoNewOrOverwrite asks whether to overwrite;
                // it returns false only for No.
                if (!DoNewOrOverwrite(lSaved))
                {
                    mBusy = false;
                    // For No, each tab whose document file name equals the title gets the local
                    // Save As, and the host window is closed.
                    foreach (SceneMain lScn in SceneMain.SceneCollection)
                    {
                        if (lScn != null && lScn.GetMainWindow != null && lScn.GetMainWindow.Doc != null)
                        {
                            string toFind = Path.GetFileName(lScn.GetMainWindow.Doc.FilenameAndPath());
                            if (lSaved.GetProperty("title") == toFind)
                            {
                                ((E_NET.E_NET_View)lScn.GetMainWindow.GetView).FileSaveAs();
                                _3DExperienceHostWindow lEdwWin = Get3DExpWindow();
                                lEdwWin.Hide3DexpWindow();
                            }
                        }
                    }
                }
            }
            else
            {
                // The file is not known on the server, so it is uploaded as new.
                DoSaveAsNew(lSaved);
            }

            this.UpdateLayout();
        }
        /// <summary>
        /// Starts an asynchronous check-in of a new object, which the SAVE reply finishes. With
        /// iExists, the name is taken from the server's auto-naming, and the title and filename
        /// become the old name plus "_new" plus the title's extension. For example, name "bolt"
        /// with title "bolt.eprt" gives title "bolt_new.eprt".
        /// </summary>
        private void DoSaveAsNew(SWFileInfoWrapper swfi, bool iExists = false)
        {
            string lName = swfi.GetProperty("name");
            if (iExists)
            {
                lName += "_new";
                SWFileInfoWrapper dummy = new SWFileInfoWrapper();
                dummy.SetProperty("_count", "1");
                // When auto-naming returns nothing, the name falls back to the old name + "_new".
                string[] lAutoName = mMgr.AutoNameRequest_Block(dummy);
                if (lAutoName.Length == 0)
                {
                    swfi.SetProperty("name", lName);
                }
                else
                {
                    swfi.SetProperty("name", lAutoName[0]);
                }

                // The extension is added only when lName has none of its own.
                string ext = Path.GetExtension(swfi.GetProperty("title"));
                if (string.IsNullOrWhiteSpace(Path.GetExtension(lName)))
                {
                    lName += ext;
                }

                swfi.SetProperty("title", lName);
                swfi.SetProperty("filename", lName);
            }

            // The document and preview are written to disk before the buttons are disabled and the
            // request is sent.
            FinalizeObjectForSave(swfi);
            if (sOpenDialog != null)
            {
                sOpenDialog.DisableButtons();
            }

            // mBusy stays set until the SAVE reply clears it.
            ForceBusyCursor.ForceBusy();
            Get3DExpWindow().mBusy = true;
            mMgr.CheckIn(swfi);
        }
        /// <summary>
        /// Asks whether to overwrite the server copy. It returns true when the question is settled
        /// (Yes starts an overwrite check-in, Cancel does nothing) and false for No, which makes
        /// DoSave fall back to a local Save As.
        /// </summary>
        private bool DoNewOrOverwrite(SWFileInfoWrapper swfi)
        {
            // ask what to do
            bool iHandled = false;
            string lmessageBoxText = App.GetResourceString(ResourceStrings.text3Dsave4);
            string lcaption = "eDrawings";
            MessageBoxButton lbutton = MessageBoxButton.YesNoCancel;
            MessageBoxImage licon = MessageBoxImage.Warning;
            MessageBoxResult lresult = EModelMessageBox.Show(lmessageBoxText, lcaption, lbutton, licon);
            switch (lresult)
            {
                // Overwrite: the check-in is marked "_FromDB" and runs asynchronously, with mBusy
                // held until the reply.
                case MessageBoxResult.Yes:
                    FinalizeObjectForSave(swfi);
                    swfi.SetProperty("_FromDB", "true");
                    Get3DExpWindow().mBusy = true;
                    mMgr.CheckIn(swfi);
                    iHandled = true;
                    break;
                case MessageBoxResult.No:
                    // stay in file editng window
                    iHandled = false;
                    Get3DExpWindow().mBusy = false;
                    break;
                case MessageBoxResult.Cancel:
                    // do nothing, saving canceled
                    iHandled = true;
                    Get3DExpWindow().mBusy = false;
                    break;
            }

            return iHandled;
        }
        /// <summary>
        /// Prepares an object for check-in. It sets the format from the title's extension, writes
        /// the active document to LocalDirectory\&lt;title&gt;, and attaches a JPEG preview child
        /// saved as LocalDirectory\IMAGE_&lt;title-stem&gt;.jpg.
        /// </summary>
        private void FinalizeObjectForSave(SWFileInfoWrapper swfi)
        {
            if (swfi == null)
            {
                return; // Pointless
            }

            // Source CAD extensions are mapped to the viewer format that is actually saved:
            // .sldprt to .eprt, .sldasm and .3dxml to .easm, and .slddrw to .edrw. Any other
            // extension is kept.
            string ext = Path.GetExtension(swfi.GetProperty("title")).ToLower();
            if (ext == ".sldprt")
            {
                ext = ".eprt";
            }

            if (ext == ".sldasm")
            {
                ext = ".easm";
            }

            if (ext == ".slddrw")
            {
                ext = ".edrw";
            }

            if (ext == ".3dxml")
            {
                ext = ".easm";
            }

            // The stored format has no dot; for example, "bolt.sldprt" gives "_Format" = "eprt".
            swfi.SetProperty("_Format", ext.Substring(1));
            swfi.SetProperty("selected", "true");
            swfi.SetProperty("seldepdoc", "true");
            swfi.SetProperty("_OwnsChildren", "true");
            string lCSSpaceName = swfi.GetProperty("collabspace");
            // swfiPreview is the preview image attached as a ViewableOf child. It takes the
            // parent's collaborative space so both objects end up together.
            SWFileInfoWrapper swfiPreview = new SWFileInfoWrapper();
            swfiPreview.SetParent(swfi);
            swfiPreview.SetProperty("_RelationToParent", "ViewableOf");
            if (!string.IsNullOrWhiteSpace(lCSSpaceName))
            {
                swfiPreview.SetProperty("collabspace", lCSSpaceName);
            }

            // The file is written under LocalDirectory with the title as its name, whatever
            // directory the description carries; "dirname" is then set to match.
            string lPath = LocalDirectory + "\\" + swfi.GetProperty("title");
            string lPreviewPath = LocalDirectory + "\\IMAGE_" + swfi.GetProperty("title");
            swfi.SetProperty("dirname", LocalDirectory);
            // For example, title "bolt.eprt" gives the preview "IMAGE_bolt.jpg".
            lPreviewPath = Path.ChangeExtension(lPreviewPath, ".jpg");
            swfiPreview.SetProperty("_Format", "jpg");
            swfiPreview.SetProperty("title", Path.GetFileName(lPreviewPath));
            swfiPreview.SetProperty("name", "IMAGE_" + swfi.GetProperty("name"));
            swfiPreview.SetProperty("dirname", LocalDirectory);
            swfiPreview.SetProperty("selected", "true");
            var doc = BaseWindow.EdwApp.ActiveDocument();
            
            // The active document is saved, so the tab in front at this moment is the one
            // uploaded.
            doc.SaveAs(lPath);
            // An old preview is deleted before saving again. If the delete fails, the exception is
            // ignored and the old image stays.
            if (!new FileInfo(lPreviewPath).Exists)
            {
                BaseWindow.EdwApp.ActiveDocument().SaveAs(lPreviewPath);
            }
            else
            {
                try
                {
                    File.Delete(lPreviewPath);
                    BaseWindow.EdwApp.ActiveDocument().SaveAs(lPreviewPath);
                }
                catch (Exception ist)
                {
                }
            }
        }

        /// <summary>
        /// Builds the upload description for a file path. Files known to the cache helper reuse
        /// their recorded name, directory and title; other files get a server auto-name, falling
        /// back to the local stem. Only .eprt, .easm and .edrw are accepted, and any other
        /// extension shows an error, clears mBusy and returns null.
        /// </summary>
        private SWFileInfoWrapper BuildWrapper(string path, string ifileName)
        {
            SWFileInfoWrapper wrap = new SWFileInfoWrapper();
            string ext = System.IO.Path.GetExtension(path).ToUpper();
            // An offline file's type is decided by the extension of path, not of ifileName.
            if (mOfh.IsFileOffline(path))
            {
                var fileInfo = mOfh.DownloadedFiles[path];
                wrap.SetProperty("name", fileInfo.GetProperty("name"));
                wrap.SetProperty("dirname", fileInfo.GetProperty("dirname"));
                wrap.SetProperty("title", fileInfo.GetProperty("title"));
                wrap.SetProperty("_path", path);
            }
            else
            {
                string fDir = Path.GetDirectoryName(path);
                string fName = Path.GetFileNameWithoutExtension(path);
                // When the requested name differs from the path's file name, the requested name
                // and its extension win. In this case the fallback name keeps its extension, for
                // example "bolt.eprt".
                if (ifileName != Path.GetFileName(path))
                {
                    fName = ifileName;
                    ext = Path.GetExtension(ifileName).ToUpper();
                }
                SWFileInfoWrapper dummy = new SWFileInfoWrapper();
                dummy.SetProperty("_count", "1");
                // A blocking request for one server name. The local name is used only when the
                // server returns none.
                string[] lAutoName = mMgr.AutoNameRequest_Block(dummy);
                if (lAutoName.Length == 0)
                {
                    wrap.SetProperty("name", fName);
                }
                else
                {
                    wrap.SetProperty("name", lAutoName[0]);
                }

                wrap.SetProperty("title", ifileName);
                wrap.SetProperty("dirname", fDir);
                wrap.SetProperty("_path", path);
            }

            // The extension was uppercased, so the comparison does not depend on case.
            if (ext == ".EPRT")
            {
                wrap.SetProperty("type", "SW eDrawings Part");
                wrap.SetProperty("cadtype", "eprt");
            }
            else if (ext == ".EASM")
            {
                wrap.SetProperty("type", "SW eDrawings Assembly");
                wrap.SetProperty("cadtype", "easm");
            }
            else if (ext == ".EDRW")
            {
                wrap.SetProperty("type", "SW eDrawings Drawing");
                wrap.SetProperty("cadtype", "edrw");
            }
            else
            {
                // An unsupported type stops the save here. Every caller checks for null.
                ErrorMessageBox(App.GetResourceString(ResourceStrings.text3Dexperror7));
                mBusy = false;
                return null;
            }

            wrap.SetProperty("revision", "---");
            return wrap;
        }

        /// <summary>
        /// Asks before logging off. It returns true when the user cancels, and false after a
        /// completed blocking logout, menu update and cache cleanup.
        /// </summary>
        public bool ShowLogOffMessage()
        {
            bool lCancelout = false;
            string lmessageBoxText = App.GetResourceString(ResourceStrings.text3Dexplogoff);
            string lcaption = "eDrawings";
            MessageBoxButton lbutton = MessageBoxButton.OKCancel;
            MessageBoxImage licon = MessageBoxImage.Warning;
            MessageBoxResult lresult = EModelMessageBox.Show(lmessageBoxText, lcaption, lbutton, licon);
            switch (lresult)
            {
                // The logout is blocking, so no USER_LOGOUT reply is needed, and login state and
                // cache are cleared here.
                case MessageBoxResult.OK:
                    Get3DExpWindow().Hide();
                    mMgr.Logout_Block();
                    IsLoggedIn = false;
                    // showing toggleAll3DExpMenus
                    BaseWindow.ToggleAll3DExpMenuStateCallback(false);
                    CleanUpCacheDirectory();
                    lCancelout = false;
                    break;
                case MessageBoxResult.Cancel:
                    lCancelout = true;
                    break;
            }

            return lCancelout;
        }
        /// <summary>
        /// Opens the dashboard URL with the system handler after placing the CAS cookie in the
        /// WinINet store for the CAS server.
        /// </summary>
        public void Open3DDashboard()
        {
            if (string.IsNullOrEmpty(sDashboardURL))
            {
                ErrorMessageBox(App.GetResourceString(ResourceStrings.text3DexpDBerr));
                return;
            }

            // When no cookie is stored, the manager's current session cookie is used instead.
            if (sCASCookie.Length <= 0)
            {
                sCASCookie = mMgr.GetCASCookie();
            }

            if (!InternetSetCookie(sCASServer, "", sCASCookie))
            {
                int lError = Marshal.GetLastWin32Error();
            }

            // The failure result of InternetSetCookie above is not acted on, so the URL is opened
            // either way.
            Process.Start(sDashboardURL);
        }
    }
}
