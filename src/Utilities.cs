using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace edLib
{
    /// <summary>
    /// What an attachment of a document is; the engine reports it as a number.
    /// </summary>
    public enum AttachmentType
    {
        Unknown,
        Model,
        Drawing,
        Image,
        Document
    }

    /// <summary>
    /// What the cloud window shows once the user has logged in from its splash screen.
    /// </summary>
    public enum IntentAfterSplashScreen
    {
        eOpen,
        eDashboard,
        eSave,
        eSaveAsNew
    }

    public static class EModelMessageBox
    {
        /// <summary>
        /// A message box owned by the newest main window, so it stays in front of it.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon = MessageBoxImage.None)
        {
            Window owner = BaseWindow.mainWindowCollection.Count > 0 ? BaseWindow.mainWindowCollection[BaseWindow.mainWindowCollection.Count - 1] : null;
            if (owner == null)
                return MessageBox.Show(messageBoxText, caption, button, icon);
            return MessageBox.Show(owner, messageBoxText, caption, button, icon);
        }
    }

    /// <summary>
    /// Busy cursor over the whole program until Restore, for waits that end in another call.
    /// </summary>
    public static class ForceBusyCursor
    {
        public static void ForceBusy()
        {
            Mouse.OverrideCursor = Cursors.Wait;
        }

        public static void Restore()
        {
            Mouse.OverrideCursor = null;
        }
    }

    /// <summary>
    /// Busy cursor for the scope of a using block; the cursor before it comes back on Dispose.
    /// </summary>
    public class BusyCursor : IDisposable
    {
        private readonly Cursor mPrevious;

        public BusyCursor()
        {
            mPrevious = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
        }

        public void Dispose()
        {
            Mouse.OverrideCursor = mPrevious;
        }
    }

    public static class DllImports
    {
        [DllImport("user32.dll")]
        public static extern void PostQuitMessage(int nExitCode);
    }

    public static class eModelUtilities
    {
        /// <summary>
        /// The program's version, "major.minor"; the program's settings are kept in the registry
        /// under it.
        /// </summary>
        public static string GetVersion()
        {
            return typeof(eModelUtilities).Assembly.GetName().Version.ToString(2);
        }
    }

    public static class Utilities
    {
        /// <summary>
        /// A WPF image of the bitmap, or an empty image when there is none.
        /// </summary>
        public static System.Windows.Controls.Image ToWpfImage(Bitmap bitmap)
        {
            var image = new System.Windows.Controls.Image();
            if (bitmap == null)
                return image;

            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                stream.Position = 0;
                var source = new BitmapImage();
                source.BeginInit();
                source.CacheOption = BitmapCacheOption.OnLoad;
                source.StreamSource = stream;
                source.EndInit();
                image.Source = source;
            }
            return image;
        }
    }
}
