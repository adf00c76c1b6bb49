/*
 * Provides a WPF panel for scene environment settings: the sky and floor images, light intensity,
 * floor repeat count, horizon fade, shadows and a custom glTF environment file. Each control
 * change builds an IEdw_SceneSettings carrying one ModificationType code and passes it to the
 * hosting BaseWindow. The same change also goes into a matching dependency property, whose setter
 * moves the control and calls the window's SetSelected method. The sky and floor lists are filled
 * when the panel becomes visible, and filling is retried on later showings until both lists hold
 * real images; the refreshCustom methods do nothing before then. ImageFile holds one list entry
 * and loads its thumbnail only when asked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.IO;
using System.Windows.Input;
using IEdw;

namespace edLib
{
    public partial class VRSettings : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Integer codes placed in IEdw_SceneSettings.ModificationType, telling the window which
        /// single field of that settings object to apply. The class only holds constants and is
        /// never instantiated.
        /// </summary>
        private abstract class SettingModificationType
        {
            public const int kNone = 0;
            public const int kColor = 1;
            public const int kLightIntensity = 2;
            public const int kCustomEnvironment = 3;
            public const int kShadow = 4;
            public const int kAmbientShadow = 5;
            public const int kHorizonFade = 6;
            public const int kDynamicShadowFloor = 7;
            public const int kSkyImages = 8;
            public const int kFloorImages = 9;
            public const int kCameraStartupPosition = 10;
            public const int kFloorRepeats = 11;
            public const int kHorizonFadeEnabled = 12;
            public const int kShadowEnabled = 13;
        }

        /// <summary>
        /// Registered without metadata, so the defaults are null, 0 and false. WPF bindings call
        /// SetValue directly and skip the CLR setters below, so the syncing in those setters runs
        /// only when code assigns the property.
        /// </summary>
        public static readonly DependencyProperty SelectedSkyProperty = DependencyProperty.Register("SelectedSky",
            typeof(string), typeof(VRSettings));
        public static readonly DependencyProperty SelectedFloorProperty = DependencyProperty.Register("SelectedFloor",
            typeof(string), typeof(VRSettings));
        public static readonly DependencyProperty SelectedLightIntensityProperty = DependencyProperty.Register("SelectedLightIntensity",
            typeof(int), typeof(VRSettings));
        public static readonly DependencyProperty SelectedFloorSizeProperty = DependencyProperty.Register("SelectedFloorSize",
            typeof(int), typeof(VRSettings));
        public static readonly DependencyProperty HorizonFadeEnabledProperty = DependencyProperty.Register("HorizonFloorEnabled",
            typeof(bool), typeof(VRSettings));
        public static readonly DependencyProperty ShadowEnabledProperty = DependencyProperty.Register("ShadowEnabled",
            typeof(bool), typeof(VRSettings));

        private MediaPlayer mMediaPlayer;
        private bool mIsPlaying;
        private string mPlayingFileName;
        private DispatcherTimer mDispatcherTimer;
        /// <summary>
        /// Volume fade-in: each 50 ms tick adds 0.005 until the volume reaches 0.3. Starting from
        /// 0, that is about 60 ticks, roughly 3 seconds.
        /// </summary>
        private const Int32 VOLUME_TIMER_INTERVAL_MS = 50;
        private const double VOLUME_TIMER_STEP = 0.005;
        private const double VOLUME_MAX = 0.3;
        private const double VOLUME_MIN = 0;
        /// <summary>
        /// Values Reset restores: 30 on the intensity slider (sent as 0.3) and 2 floor repeats.
        /// </summary>
        private const int LIGHT_INTENSITY_DEFAULT = 30;
        private const int FLOOR_SIZE_DEFAULT = 2;
        /// <summary>
        /// Set only when both lists hold at least one real image besides "None". Until then, each
        /// time the panel becomes visible the lists are rebuilt, and the refreshCustom methods
        /// return early.
        /// </summary>
        private bool mIsComboboxInitialized = false;
        /// <summary>
        /// These list instances are the combo boxes' ItemsSource. Editing them changes nothing on
        /// screen until the combo is rebound.
        /// </summary>
        private List<ImageFile> mSkyList = new List<ImageFile>();
        private List<ImageFile> mFloorList = new List<ImageFile>();

        public VRSettings()
        {
            InitializeComponent();

            this.mIsPlaying = false;
            this.mMediaPlayer = new MediaPlayer();
            // Rewinding on MediaEnded makes the sound loop until StopSound pauses it.
            this.mMediaPlayer.MediaEnded += Media_Ended;

            this.mDispatcherTimer = new DispatcherTimer();
            this.mDispatcherTimer.Tick += VolumeChangeTimer_Tick;
            this.mDispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, VOLUME_TIMER_INTERVAL_MS);

            // Shows the workspace environment options whenever the variable is defined, whatever
            // its value.
            if (System.Environment.GetEnvironmentVariable("ED_NSR_ASSETIMPORT_SUPPORT") != null)
            {
                WorkspaceEnvironmentOptions.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// The setter also selects the matching combo entry. When the entry is already selected,
        /// setting SelectedItem raises no SelectionChanged, so the call from
        /// cboSky_SelectionChanged does not loop.
        /// </summary>
        public string SelectedSky
        {
            get { return (string)GetValue(SelectedSkyProperty); }
            set
            {
                SetValue(SelectedSkyProperty, value);
                if (mSkyList != null)
                {
                    // Matched by display name, and the first match wins when names repeat. An
                    // unknown name falls back to the "None" entry, or to null if the list has
                    // none.
                    ImageFile imageFile = mSkyList.FirstOrDefault(o => o.Name == value);
                    if (imageFile == null)
                    {
                        imageFile = mSkyList.FirstOrDefault(o => o.Name == "None");
                    }
                    cboSky.SelectedItem = imageFile;
                    (Window.GetWindow(this) as BaseWindow).SetSelectedSky(value);

                }
            }
        }
        /// <summary>
        /// Same pattern as SelectedSky, applied to the floor list and cboFloor.
        /// </summary>
        public string SelectedFloor
        {
            get { return (string)GetValue(SelectedFloorProperty); }
            set
            {
                SetValue(SelectedFloorProperty, value);
                if (mFloorList != null)
                {
                    ImageFile imageFile = mFloorList.FirstOrDefault(o => o.Name == value);
                    if (imageFile == null)
                    {
                        imageFile = mFloorList.FirstOrDefault(o => o.Name == "None");
                    }
                    cboFloor.SelectedItem = imageFile;
                    (Window.GetWindow(this) as BaseWindow).SetSelectedFloor(value);
                }
            }
        }

        /// <summary>
        /// Setting the slider to the value it already holds raises no ValueChanged, so the call
        /// from lightIntensityChanged does not recurse.
        /// </summary>
        public int SelectedLightIntensity
        {
            get { return (int)GetValue(SelectedLightIntensityProperty); }
            set
            {
                SetValue(SelectedLightIntensityProperty, value);
                lightIntensity.Value = value;
                (Window.GetWindow(this) as BaseWindow).SetSelectedLightIntensity(value);
            }
        }
        public int SelectedFloorSize
        {
            get { return (int)GetValue(SelectedFloorSizeProperty); }
            set
            {
                SetValue(SelectedFloorSizeProperty, value);
                SliderFloorSize.Value = value;
                (Window.GetWindow(this) as BaseWindow).SetSelectedFloorSize(value);
            }
        }
        /// <summary>
        /// Setting IsChecked to a different value raises Checked or Unchecked, which sends a
        /// kHorizonFadeEnabled update to the scene.
        /// </summary>
        public bool HorizonFadeEnabled
        {
            get { return (bool)GetValue(HorizonFadeEnabledProperty); }
            set
            {
                SetValue(HorizonFadeEnabledProperty, value);
                horizonFadeCheckBox.IsChecked = value;
                (Window.GetWindow(this) as BaseWindow).SetHorizonFadeEnabled(value);
            }
        }
        public bool ShadowEnabled {
            get { return (bool)GetValue(ShadowEnabledProperty); }
            set
            {
                SetValue(ShadowEnabledProperty, value);
                ShadowCheckBox.IsChecked = value;
                (Window.GetWindow(this) as BaseWindow).SetShadowEnabled(value);
            }
        }

        private void Media_Ended(object sender, EventArgs e)
        {
            this.mMediaPlayer.Position = new TimeSpan(0);
            this.mMediaPlayer.Play();
        }

        /// <summary>
        /// Stops itself once the volume reaches VOLUME_MAX, so each fade-in needs the timer started
        /// again.
        /// </summary>
        void VolumeChangeTimer_Tick(object sender, EventArgs e)
        {
            if (this.mMediaPlayer.Volume < VOLUME_MAX)
            {
                this.mMediaPlayer.Volume += VOLUME_TIMER_STEP;
            }
            else
            {
                mDispatcherTimer.Stop();
            }

        }

        /// <summary>
        /// Builds the sky and floor lists from the window's info. Built-in files come first, then
        /// one shared "None" entry, then the window's custom images. Nothing is built unless the
        /// host is a BaseWindow.
        /// </summary>
        private void initializeFloorSkyLists()
        {
            Window window = Window.GetWindow(this);
            if (window is BaseWindow)
            {
                IEdw.IEdw_Info info = (window as BaseWindow).GetInfo();
                ImageFile noneObj = new ImageFile()
                {
                    FilePath = "",
                    Name = "None",
                    Value = "",
                };

                if (info != null)
                {
                    // Cleared first so a retry after an earlier incomplete build does not
                    // duplicate entries.
                    mSkyList.Clear();
                    mFloorList.Clear();
                    foreach (string sky in info.Skies)
                    {
                        // Paths whose files do not exist are skipped, so they never appear in the
                        // combo.
                        if (System.IO.File.Exists(sky))
                        {
                            ImageFile imageFile = new ImageFile()
                            {
                                FilePath = sky,
                                Name = System.IO.Path.GetFileNameWithoutExtension(sky),
                                Value = sky
                            };
                            // The display name is the fourth dot-separated part of the file name
                            // without its extension. For example, "a.b.c.Desert.png" gives
                            // "a.b.c.Desert", then "Desert"; any later parts are dropped.
                            string[] words = imageFile.Name.Split(new string[] { "." }, StringSplitOptions.None);
                            imageFile.Name = words[3];
                            mSkyList.Add(imageFile);
                        }
                    }

                    foreach (string floor in info.Floors)
                    {
                        if (System.IO.File.Exists(floor))
                        {
                            ImageFile imageFile = new ImageFile()
                            {
                                FilePath = floor,
                                Name = System.IO.Path.GetFileNameWithoutExtension(floor),
                                Value = floor
                            };
                            string[] words = imageFile.Name.Split(new string[] { "." }, StringSplitOptions.None);
                            imageFile.Name = words[3];
                            mFloorList.Add(imageFile);
                        }
                    }
                }
                // Returning here leaves out the "None" entry and custom images. The count check in
                // VRSettings_Visible then keeps mIsComboboxInitialized false, so the build runs
                // again next time.
                if (mFloorList.Count == 0 || mSkyList.Count == 0)
                {
                    return;
                }

                // "None" is added after the built-ins, so index 0, which VRSettings_Visible and
                // Reset select, is the first real image.
                mFloorList.Add(noneObj);
                mSkyList.Add(noneObj);

                // check for custom skies and add it to the list
                List<ImageFile> customSkies = (window as BaseWindow).GetCustomSkies();
                if (customSkies != null)
                {
                    foreach (ImageFile imageFile in customSkies)
                    {
                        mSkyList.Add(imageFile);
                    }
                }
              
                // check for custom floors and add it to the list
                List<ImageFile> customfloors = (window as BaseWindow).GetCustomFloors();
                if (customfloors != null)
                {
                    foreach (ImageFile imageFile in customfloors)
                    {
                        mFloorList.Add(imageFile);
                    }
                }

            }
        }

        /// <summary>
        /// Raises PropertyChanged so XAML bound to IsPlaying updates. Only this class can change
        /// it.
        /// </summary>
        public bool IsPlaying
        {
            get
            {
                return mIsPlaying;
            }
            private set
            {
                this.mIsPlaying = value;
                this.OnPropertyChanged("IsPlaying");
            }
        }

        /// <summary>
        /// With a non-null imageFile, that single entry is added or removed; with null, every
        /// custom sky from the window that the list does not hold yet is appended.
        /// </summary>
        public void refreshCustomSky(ImageFile imageFile, Boolean remove)
        {
            // Before the first successful build the combos are not bound to full lists, and that
            // build picks up custom images on its own.
            if (!mIsComboboxInitialized)
            {
                return;
            }

            if (imageFile != null)
            {
                // check for custom skies and add it to the list
                if (remove)
                {
                    // ImageFile does not override Equals, so Remove and Contains compare
                    // references. Only the same object passed when adding is removed.
                    mSkyList.Remove(imageFile);
                }
                else
                {
                    mSkyList.Add(imageFile);
                }
            }
            else
            {
                // search for custom skies and add it to the list
                Window window = Window.GetWindow(this);
                if (window is BaseWindow)
                {
                    List<ImageFile> customSkies = (window as BaseWindow).GetCustomSkies();
                    if (customSkies != null)
                    {
                        foreach (ImageFile image in customSkies)
                        {
                            // Contains is by reference here too, so a different object with the
                            // same name and path is appended again.
                            if (!mSkyList.Contains(image))
                                mSkyList.Add(image);
                        }
                    }
                }
            }
          
            ImageFile currSelection = (ImageFile)cboSky.SelectedItem;
            // List<T> raises no change notifications, and assigning the same instance again does
            // not refresh the combo. Clearing to null first forces it to reread the list.
            cboSky.ItemsSource = null;
            cboSky.ItemsSource = mSkyList;
            // Restores the previous selection if that object is still in the list, otherwise the
            // combo is left empty. Clearing and restoring raise SelectionChanged; the handler
            // ignores null and sends the restored sky to the scene again.
            cboSky.SelectedItem = mSkyList.FirstOrDefault(o => o == currSelection);
        }

        /// <summary>
        /// Same as refreshCustomSky, applied to mFloorList and cboFloor.
        /// </summary>
        public void refreshCustomFloor(ImageFile imageFile, Boolean remove)
        {
            if (!mIsComboboxInitialized)
            {
                return;
            }

            if (imageFile != null)
            {
                // check for custom floors and add it to the list
                if (remove)
                {
                    mFloorList.Remove(imageFile);
                }
                else
                {
                    mFloorList.Add(imageFile);
                }
            } 
            else
            {
                // search for custom floors and add it to the list
                Window window = Window.GetWindow(this);
                if (window is BaseWindow)
                {
                    List<ImageFile> customFloors = (window as BaseWindow).GetCustomFloors();
                    if (customFloors != null)
                    {
                        foreach (ImageFile image in customFloors)
                        {
                            if (!mFloorList.Contains(image))
                                mFloorList.Add(image);
                        }
                    }
                }
            }

            ImageFile currSelection = (ImageFile)cboFloor.SelectedItem;
            cboFloor.ItemsSource = null;
            cboFloor.ItemsSource = mFloorList;
            cboFloor.SelectedItem = mFloorList.FirstOrDefault(o => o == currSelection);
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        private void bPlay_Click(object sender, RoutedEventArgs e)
        {
        }

        private void bStop_Click(object sender, RoutedEventArgs e)
        {
            StopSound();
        }

        /// <summary>
        /// Pauses rather than stops, so the player keeps its position. Also halts any volume fade
        /// in progress.
        /// </summary>
        private void StopSound()
        {
            if (this.mDispatcherTimer != null)
            {
                this.mDispatcherTimer.Stop();
            }

            if (this.mMediaPlayer != null)
            {
                this.mMediaPlayer.Pause();
            }

            IsPlaying = false;
        }

        private void lightIntensityChanged(int value)
        {
            Window window = Window.GetWindow(this);
            if (window is BaseWindow)
            {
                IEdw.IEdw_SceneSettings settings = new IEdw.IEdw_SceneSettings();
                settings.ModificationType = SettingModificationType.kLightIntensity;
                // The slider works in percent and the scene takes a fraction: 30 becomes 0.3f.
                float intensity = value / 100f;
                settings.LightIntensity = intensity;
                // The property and window are updated before the settings are sent. The slider
                // already holds this value, so no event fires again.
                SelectedLightIntensity = value;
                (window as BaseWindow).SetSceneSettings(settings);
            }
        }

        private void floorSizeChanged(int value)
        {
            Window window = Window.GetWindow(this);
            if (window is BaseWindow)
            {
                IEdw.IEdw_SceneSettings settings = new IEdw.IEdw_SceneSettings();
                settings.ModificationType = SettingModificationType.kFloorRepeats;
                settings.FloorRepeats = value;
                SelectedFloorSize = value;
                (window as BaseWindow).SetSceneSettings(settings);
            }
        }
        private void enableHorizonFade(Boolean onOff)
        {
            Window window = Window.GetWindow(this);
            if (window is BaseWindow)
            {
                IEdw.IEdw_SceneSettings settings = new IEdw.IEdw_SceneSettings();
                settings.ModificationType = SettingModificationType.kHorizonFadeEnabled;
                settings.IsHorizonFadeEnabled = onOff;
                HorizonFadeEnabled = onOff;
                (window as BaseWindow).SetSceneSettings(settings);
            }
        }

        private void enableShadow(Boolean onOff)
        {
            Window window = Window.GetWindow(this);
            if (window is BaseWindow)
            {
                IEdw.IEdw_SceneSettings settings = new IEdw.IEdw_SceneSettings();
                settings.ModificationType = SettingModificationType.kShadowEnabled;
                settings.IsShadowEnabled = onOff;
                ShadowEnabled = onOff;
                (window as BaseWindow).SetSceneSettings(settings);
            }
        }

        private void Environment_Checked(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Restores the slider defaults and selects the first entry of each list.
        /// </summary>
        public void Reset()
        {
            lightIntensity.Value = LIGHT_INTENSITY_DEFAULT;
            lightIntensityChanged((int)lightIntensity.Value); // Need to force this call because the value will be the same each time and no event triggered
            SliderFloorSize.Value = FLOOR_SIZE_DEFAULT;
            floorSizeChanged(FLOOR_SIZE_DEFAULT); // Need to force this call because the value will be the same each time and no event triggered

            // Clearing first means re-selecting the first item is always a change.
            // SelectionChanged therefore fires and resends the sky and floor even if that item was
            // already selected.
            cboSky.SelectedItem = null;
            cboFloor.SelectedItem = null;
            cboSky.SelectedIndex = -1;
            cboFloor.SelectedIndex = -1;

            if (cboSky.ItemsSource != null)
            {
                // The cast holds because only List<ImageFile> instances are assigned as
                // ItemsSource.
                ImageFile first = ((List<ImageFile>)cboSky.ItemsSource).FirstOrDefault();
                if (first != null)
                {
                    cboSky.SelectedItem = first;
                }
            }
            if (cboFloor.ItemsSource != null)
            {
                ImageFile first = ((List<ImageFile>)cboFloor.ItemsSource).FirstOrDefault();
                if (first != null)
                {
                    cboFloor.SelectedItem = first;
                }
            }
        }

        /// <summary>
        /// Resends the current slider values, which ValueChanged will not do when nothing has
        /// changed.
        /// </summary>
        public void forceUpdateSliderValues()
        {
            lightIntensityChanged((int)lightIntensity.Value);
            floorSizeChanged((int)SliderFloorSize.Value);
        }

        private void cboSky_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cboSky.SelectedItem != null)
            {
                Window window = Window.GetWindow(this);
                if (window is BaseWindow)
                {
                    IEdw.IEdw_SceneSettings settings = new IEdw.IEdw_SceneSettings();
                    settings.ModificationType = SettingModificationType.kSkyImages;
                    // The scene receives the combo's SelectedValue text, while SelectedSky stores
                    // the entry's Name.
                    settings.SkySelection = cboSky.SelectedValue.ToString();
                    SelectedSky = ((ImageFile)cboSky.SelectedItem).Name;
                    (window as BaseWindow).SetSceneSettings(settings);
                }

                // Horizon fade is enabled only when neither sky nor floor is "None". Choosing
                // "None" also unchecks it, which sends fade-off to the scene.
                if (SelectedSky == "None")
                {
                    horizonFadeCheckBox.IsChecked = false;
                    horizonFadeCheckBox.IsEnabled = false; // Disable control
                }else if(SelectedFloor != "None")
                {
                    horizonFadeCheckBox.IsEnabled = true; // Enable control
                }
            }
        }

        private void cboFloor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cboFloor.SelectedItem != null)
            {
                Window window = Window.GetWindow(this);
                if (window is BaseWindow)
                {
                    IEdw.IEdw_SceneSettings settings = new IEdw.IEdw_SceneSettings();
                    settings.ModificationType = SettingModificationType.kFloorImages;
                    settings.FloorSelection = cboFloor.SelectedValue.ToString();
                    SelectedFloor = ((ImageFile)cboFloor.SelectedItem).Name;
                    (window as BaseWindow).SetSceneSettings(settings);
                }

                // A "None" floor disables both the repeat slider and horizon fade. A real floor
                // re-enables the slider, but re-enables fade only if the sky is not "None".
                if (SelectedFloor == "None")
                {
                    SliderFloorSize.IsEnabled = false; // Disable control
                    horizonFadeCheckBox.IsChecked = false;
                    horizonFadeCheckBox.IsEnabled = false; // Disable control
                } else
                {
                    SliderFloorSize.IsEnabled = true; // Enable control
                    if (SelectedSky != "None")
                    {
                        horizonFadeCheckBox.IsEnabled = true; // Enable control
                    }
                }
            }
        }

        /// <summary>
        /// Acts only while the panel is becoming visible and the lists are not yet built. Selecting
        /// index 0 raises SelectionChanged, which sends the first sky and floor to the scene.
        /// </summary>
        private void VRSettings_Visible(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!mIsComboboxInitialized && (bool)e.NewValue)
            {
                initializeFloorSkyLists();
                cboSky.ItemsSource = mSkyList;
                cboFloor.ItemsSource = mFloorList;
                cboSky.SelectedIndex = 0;
                cboFloor.SelectedIndex = 0;
                // A count above 1 means at least one real image besides "None", because "None" is
                // added only when both lists already had entries.
                this.mIsComboboxInitialized = (mSkyList.Count > 1) && (mFloorList.Count > 1);
            }
        }

        private void Floorsize_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Convert.ToInt32 rounds half to even: 2.5 gives 2, 3.5 gives 4.
            floorSizeChanged(Convert.ToInt32(e.NewValue));
        }

        private void lightIntensity_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            lightIntensityChanged(Convert.ToInt32(e.NewValue));
        }

        private void HorizonFade_Checked(object sender, RoutedEventArgs e)
        {
            enableHorizonFade(true);
        }

        private void HorizonFade_Unchecked(object sender, RoutedEventArgs e)
        {
            enableHorizonFade(false);
        }

        private void Shadow_Checked(object sender, RoutedEventArgs e)
        {
            enableShadow(true);
        }

        private void Shadow_Unchecked(object sender, RoutedEventArgs e)
        {
            enableShadow(false);
        }

        private void TxtLightIntensity_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            int intValue = 0;
            // Checks only the text of this input event, not the box's full contents. A keystroke
            // is rejected unless it parses as an integer within the slider's Minimum to Maximum.
            e.Handled = !int.TryParse(e.Text, out intValue) || intValue > lightIntensity.Maximum || intValue < lightIntensity.Minimum;
        }

        private void TxtFloorSize_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            int intValue = 0;
            // Same check, except the lower bound is 0 rather than the slider's Minimum.
            e.Handled = !int.TryParse(e.Text, out intValue) || intValue > SliderFloorSize.Maximum || intValue < 0;
        }

        private void ChangeEnvironmentSelection(string newselection)
        {
            Window window = Window.GetWindow(this);
            if (window is BaseWindow)
            {
                IEdw.IEdw_SceneSettings settings = new IEdw.IEdw_SceneSettings();
                // The path travels with the kCustomEnvironment code. BtnClear sends an empty path.
                settings.ModificationType = SettingModificationType.kCustomEnvironment;
                settings.EnvironmentFilePath = newselection;
                (window as BaseWindow).SetSceneSettings(settings);
            }
        }

        private void BtnAdd_Click(object sender, RoutedEventArgs e)
        {
            // The WinForms dialog is disposed by using. The text box and scene change only when
            // the user confirms with OK.
            using (System.Windows.Forms.OpenFileDialog fileDialog = new System.Windows.Forms.OpenFileDialog())
            {
                fileDialog.Filter = "gltf files (*.gltf, *.glb)|*.gltf;*.glb" + "|All files (*.*)|*.*";
                if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    TxtEnvironmentSelection.Text = fileDialog.FileName;
                    ChangeEnvironmentSelection(TxtEnvironmentSelection.Text);
                }
            }
        }

        private void BtnClear_Click(object sender, RoutedEventArgs e)
        {
            TxtEnvironmentSelection.Text = "";
            ChangeEnvironmentSelection("");
        }
    }

    /// <summary>
    /// One sky or floor combo entry. FilePath and the public mFilePath field share the same
    /// storage.
    /// </summary>
    public class ImageFile
    {
        private BitmapImage mBitmapImage;
        public string mFilePath;

        public string Name { get; set; }
        public string Value { get; set; }
        public BitmapImage Thumbnail
        {
            get {
                // Loaded once and cached. If the file is missing, an empty BitmapImage is cached
                // and returned from then on, even if the file appears later.
                if (mBitmapImage == null)
                {
                    mBitmapImage = new BitmapImage();
                    if (System.IO.File.Exists(mFilePath))
                    {
                        // Reading all bytes first releases the file right away. Decoding at 32x32
                        // keeps the thumbnail small in memory.
                        MemoryStream ms = new MemoryStream(File.ReadAllBytes(mFilePath));
                        mBitmapImage.BeginInit();
                        mBitmapImage.StreamSource = ms;
                        mBitmapImage.DecodePixelWidth = 32;
                        mBitmapImage.DecodePixelHeight = 32;
                        mBitmapImage.EndInit();
                    }
                }
                return mBitmapImage;
            }
            set { mBitmapImage = value; }
        }
        public string FilePath
        {
            get { return mFilePath; }
            set { mFilePath = value; }
        }
    }
}
