// Stand-in for the PLM client library (the server cannot be had here): its dialog to search, open and delete documents.
using _3DExp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace eDrawings3DExperience
{
    /// <summary>
    /// Lists documents with their previews. Raises Search [title, space, type], Open and
    /// DeleteObject [oid], and CloseDialog (close, or log off).
    /// </summary>
    public partial class OpenDialog : UserControl
    {
        private const string AllSpaces = "All Collaborative Spaces";
        private readonly Dictionary<string, Image> mPreviews = new Dictionary<string, Image>();

        public event ThreeDExpEventHandler Search;
        public event ThreeDExpEventHandler Open;
        public event ThreeDExpEventHandler CloseDialog;
        public event ThreeDExpEventHandler DeleteObject;

        public OpenDialog()
        {
            InitializeComponent();
        }

        public void DisplayInitialMessage()
        {
            tMessage.Text = "Search by title, collaborative space or type ('*' matches anything).";
        }

        public void EnableButtons()
        {
            SetButtons(true);
        }

        public void DisableButtons()
        {
            SetButtons(false);
        }

        public void SetCollaborativeSpaces(ref string[] spaces)
        {
            cSpace.Items.Clear();
            cSpace.Items.Add(AllSpaces);
            foreach (string lSpace in spaces ?? new string[0])
            {
                cSpace.Items.Add(lSpace);
            }

            cSpace.SelectedIndex = 0;
        }

        public void ClearCS()
        {
            lFiles.Items.Clear();
            mPreviews.Clear();
        }

        public void AddToCSFiles(SWFileInfoWrapper file)
        {
            var lPreview = new Image { Width = 64, Height = 64, Margin = new Thickness(0, 0, 8, 0), Source = LoadPreview(file.GetProperty("_PreviewImageFile")) };
            string lLock = file.GetProperty("_LockedBy");
            var lText = new TextBlock
            {
                VerticalAlignment = VerticalAlignment.Center,
                Text = file.GetProperty("title") + "\n" + file.GetProperty("collabspace") + "  " + file.GetProperty("type") + "  " + file.GetProperty("revision")
                    + (string.IsNullOrEmpty(lLock) ? "" : "\nLocked by " + lLock)
            };
            var lRow = new StackPanel { Orientation = Orientation.Horizontal };
            lRow.Children.Add(lPreview);
            lRow.Children.Add(lText);
            lFiles.Items.Add(new ListBoxItem { Content = lRow, Tag = file });
            mPreviews[file.GetProperty("oid")] = lPreview;
        }

        /// <summary>
        /// Shows the previews OffLineCacheHelper.ImageCache now has for these listed documents.
        /// </summary>
        public void UpdatePreviews(SWFileInfoWrapper[] files)
        {
            foreach (SWFileInfoWrapper lFile in files)
            {
                string lOid = lFile.GetProperty("oid");
                if (mPreviews.TryGetValue(lOid, out Image lPreview) && OffLineCacheHelper.ImageCache.TryGetValue(lOid, out string lPath))
                {
                    lPreview.Source = LoadPreview(lPath);
                }
            }
        }

        public void UpdateSearchTally()
        {
            tMessage.Text = "";
            tTally.Text = lFiles.Items.Count + (lFiles.Items.Count == 1 ? " document found" : " documents found");
        }

        private void SetButtons(bool enabled)
        {
            bSearch.IsEnabled = enabled;
            bOpen.IsEnabled = enabled;
            bDelete.IsEnabled = enabled;
        }

        private string SelectedOid()
        {
            return ((lFiles.SelectedItem as ListBoxItem)?.Tag as SWFileInfoWrapper)?.GetProperty("oid");
        }

        private static ImageSource LoadPreview(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return null;
            }

            try
            {
                // Read at once and not cached by URI, so the file stays free and a newer one shows.
                var lImage = new BitmapImage();
                lImage.BeginInit();
                lImage.CacheOption = BitmapCacheOption.OnLoad;
                lImage.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                lImage.DecodePixelWidth = 64;
                lImage.UriSource = new Uri(path);
                lImage.EndInit();
                return lImage;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private void Search_Click(object sender, RoutedEventArgs e)
        {
            DisableButtons();
            Search?.Invoke(this, new ThreeDExpEventArgs(id.eSearchEvent, tTitle.Text, cSpace.SelectedItem as string ?? "", tType.Text));
        }

        private void Open_Click(object sender, RoutedEventArgs e)
        {
            string lOid = SelectedOid();
            if (lOid != null && bOpen.IsEnabled)
            {
                DisableButtons();
                Open?.Invoke(this, new ThreeDExpEventArgs(id.eOpenButtonEvent, lOid));
            }
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            string lOid = SelectedOid();
            if (lOid != null)
            {
                DeleteObject?.Invoke(this, new ThreeDExpEventArgs(id.eDeleteEvent, lOid));
            }
        }

        private void LogOff_Click(object sender, RoutedEventArgs e)
        {
            CloseDialog?.Invoke(this, new ThreeDExpEventArgs(id.eLogoffEvent));
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            CloseDialog?.Invoke(this, new ThreeDExpEventArgs(id.eAppCloseEvent));
        }
    }
}
