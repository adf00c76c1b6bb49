/*
 * A WPF control panel for a document's magnifier. SetDoc subscribes to the magnifier manager's
 * position events, and each event shifts the canvas translation by the reported position plus the
 * mouse offset. Button handlers forward zoom steps, section on/off, render mode, background mode
 * and light on/off to that same manager, while the render-mode and background-mode toggles only
 * show or hide their buttons. SetDoc must run before any handler, since they all dereference
 * theDoc. While a section is active, the zoom buttons send the fixed values 100 and 101 instead of
 * stepping the scale.
 */
using System.Windows;
using System.Windows.Controls;
using System.Drawing;
using System.Windows.Input;
using System.Windows.Forms;

namespace edLib
{
    public partial class MagnifierControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Starts at 0 and moves in steps of 0.01; Decrease_MouseDown keeps it above zero.
        /// </summary>
        double ScaleValue;
        IEdw.IEdw_Doc theDoc;
        /// <summary>
        /// Cleared by the first position event, which takes its own path through
        /// HoopsMagnifierPosChangedEvent.
        /// </summary>
        bool isFirstUpdate = true;
        bool isSectionActive
        { get; set; }
        bool lightEnabled;
        public MagnifierControl()
        {
            InitializeComponent();
            isSectionActive = false;
        }
        public void SetDoc(IEdw.IEdw_Doc Doc)
        {
            // Called for each document shown, so the previous one's handler goes first.
            if (theDoc != null)
                theDoc.GetMagnifierMgr().OnHoopsMagnifierPosChanged -= this.HoopsMagnifierPosChangedEvent;
            theDoc = Doc;
            theDoc.GetMagnifierMgr().OnHoopsMagnifierPosChanged += new IEdw.IEdw_MagnifierMgr.HoopsMagnifierWindowPositionChangedDelegate(this.HoopsMagnifierPosChangedEvent);
        }
        private void HoopsMagnifierPosChangedEvent(long x, long y)
        {
            // A coordinate above 10000 on either axis is dropped without moving the canvas.
            if (x > 10000 || y > 10000)
                return;

            System.Drawing.Point pos = new System.Drawing.Point((int)x, (int)y);
            System.Drawing.Point mousePosPoint = new System.Drawing.Point();
            System.Windows.Point mousePos = Mouse.GetPosition(RootLayout);
            mousePosPoint.X = (int)mousePos.X;
            mousePosPoint.Y = (int)mousePos.Y;

            // The screen is looked up at the negated mouse position relative to RootLayout; each
            // entry in AllScreens whose device name matches adds that screen's working-area
            // origin, so x of 100 on a screen whose working area starts at 1920 becomes 2020.
            Screen screen = Screen.FromPoint(new System.Drawing.Point((-1 * mousePosPoint.X), (-1 * mousePosPoint.Y)));
            foreach (Screen ss in Screen.AllScreens)
            {
                if (screen.DeviceName == ss.DeviceName)
                {
                    x += screen.WorkingArea.X;
                    y += screen.WorkingArea.Y;
                }
            }

            if (isFirstUpdate == true)
            {
                isFirstUpdate = false;

                // Only on the first event, the mouse position taken with no reference element is
                // subtracted, leaving the offset between RootLayout and that position.
                System.Windows.Point windowPos = Mouse.GetPosition(null);
                mousePos.X = mousePos.X - windowPos.X;
                mousePos.Y = mousePos.Y - windowPos.Y;

                // Subtracting the negated mouse coordinate adds it: translator X 0, x 50 and mouse
                // X 20 give 70.
                CanvasTranslator.X = CanvasTranslator.X + x - (-1 * mousePos.X);
                CanvasTranslator.Y = CanvasTranslator.Y + y - (-1 * mousePos.Y);
                return;
            }

            // Later events add x plus the raw RootLayout-relative mouse position, so the
            // translation accumulates across events instead of being set.
            CanvasTranslator.X = CanvasTranslator.X + x - (-1 * mousePos.X);
            CanvasTranslator.Y = CanvasTranslator.Y + y - (-1 * mousePos.Y);
        }

        private void Grid_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Releasing the mouse tells the manager the magnifier window change is complete;
            // nothing happens when there is no manager.
            IEdw.IEdw_MagnifierMgr theMgr = theDoc.GetMagnifierMgr();
            if (theMgr != null)
                theMgr.MagnifierWindowChangeDone();
        }
        private void Increase_MouseDown(object sender, MouseButtonEventArgs e)
        {
            IEdw.IEdw_MagnifierMgr theMgr = theDoc.GetMagnifierMgr();
            // With a section active, 100 is sent and ScaleValue is left untouched; this branch
            // calls the manager without the null check used below.
            if (isSectionActive == true)
            {
                theMgr.SetMagnifierValue(100);
                return;
            }
            // Each press adds 0.01, so 0 becomes 0.01 and the new value is sent.
            ScaleValue = ScaleValue + 0.01;
            if (theMgr != null)
                theMgr.SetMagnifierValue(ScaleValue);

        }
        private void Decrease_MouseDown(object sender, MouseButtonEventArgs e)
        {
            IEdw.IEdw_MagnifierMgr theMgr = theDoc.GetMagnifierMgr();

            if (isSectionActive == true)
            {
                theMgr.SetMagnifierValue(101);
                return;
            }
            ScaleValue = ScaleValue - 0.01;

            // A step below zero is clamped: 0.005 minus 0.01 gives -0.005, which becomes 0.00001,
            // so the manager never receives zero or less.
            if (ScaleValue <= 0)
                ScaleValue = 0.00001;

            if (theMgr != null)
                theMgr.SetMagnifierValue(ScaleValue);

        }
        private void Section_Click(object sender, RoutedEventArgs e)
        {
            IEdw.IEdw_MagnifierMgr theMgr = theDoc.GetMagnifierMgr();
            // Alternates between starting and stopping the section; only the stop branch clears
            // the Section button's check.
            if (isSectionActive == false)
            {
                isSectionActive = true;
                theMgr.StartSectionInMagnifyingWindow(true);
            }

            else
            {
                isSectionActive = false;
                Section.IsChecked = false;
                theMgr.StartSectionInMagnifyingWindow(false);
            }

        }
        private void RenderMode_Click(object sender, RoutedEventArgs e)
        {
            // The three render-mode buttons are shown or hidden together, keyed on HiddenLines'
            // current visibility.
            if (HiddenLines.Visibility == Visibility.Visible)
            {
                HiddenLines.Visibility = Visibility.Hidden;
                Wireframe.Visibility = Visibility.Hidden;
                ShadedEdges.Visibility = Visibility.Hidden;
            }
            else
            {
                HiddenLines.Visibility = Visibility.Visible;
                Wireframe.Visibility = Visibility.Visible;
                ShadedEdges.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// Each render-mode button sends its own code: 0 here, 1 for Wireframe and 2 for
        /// ShadedEdges.
        /// </summary>
        private void HiddenLines_Click(object sender, RoutedEventArgs e)
        {
            theDoc.GetMagnifierMgr().SetRenderModeForMagnifier(0);
        }
        private void Wireframe_Click(object sender, RoutedEventArgs e)
        {
            theDoc.GetMagnifierMgr().SetRenderModeForMagnifier(1);
        }
        private void ShadedEdges_Click(object sender, RoutedEventArgs e)
        {
            theDoc.GetMagnifierMgr().SetRenderModeForMagnifier(2);
        }
        private void BackgroundMode_Click(object sender, RoutedEventArgs e)
        {
            // Only the Blend and Clear buttons are toggled; the InvisibleMode button keeps its
            // visibility.
            if (BlendMode.Visibility == Visibility.Visible)
            {
                BlendMode.Visibility = Visibility.Hidden;
                ClearMode.Visibility = Visibility.Hidden;
            }
            else
            {
                BlendMode.Visibility = Visibility.Visible;
                ClearMode.Visibility = Visibility.Visible;
            }
        }
        private void BlendMode_Click(object sender, RoutedEventArgs e)
        {
            // Each background button sends its own code: 0 here, 1 for ClearMode and 2 for
            // InvisibleMode.
            theDoc.GetMagnifierMgr().SetMagnifierBackgroundMode(0);
        }
        private void ClearMode_Click(object sender, RoutedEventArgs e)
        {
            theDoc.GetMagnifierMgr().SetMagnifierBackgroundMode(1);
        }
        private void InvisibleMode_Click(object sender, RoutedEventArgs e)
        {
            theDoc.GetMagnifierMgr().SetMagnifierBackgroundMode(2);
        }
        /// <summary>
        /// Toggles the light: a click sends 1 and sets lightEnabled, the next sends 0 and clears
        /// it.
        /// </summary>
        private void Light_Click(object sender, RoutedEventArgs e)
        {
            if (lightEnabled == true)
            {
                theDoc.GetMagnifierMgr().InsertLight(0);
                lightEnabled = false;
                // Only the off branch clears the Light button's check; the on branch leaves the
                // check state to the button.
                Light.IsChecked = false;
            }
            else
            {
                theDoc.GetMagnifierMgr().InsertLight(1);
                lightEnabled = true;
            }
        }
    }
}
