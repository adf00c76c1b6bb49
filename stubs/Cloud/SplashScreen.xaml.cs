// Stand-in for the PLM client library (the server cannot be had here): its sign-in form.
using _3DExp;
using System.Windows;
using System.Windows.Controls;

namespace eDrawings3DExperience
{
    /// <summary>
    /// Raises OnLogin [space or "", user, password, "remember" or ""] and OnForgot [].
    /// </summary>
    public partial class SplashScreen : UserControl
    {
        public event ThreeDExpEventHandler OnLogin;
        public event ThreeDExpEventHandler OnForgot;

        public SplashScreen()
        {
            InitializeComponent();
        }

        public void Reset()
        {
            tUser.Text = "";
            tPassword.Password = "";
            tSpace.Text = "";
            cRemember.IsChecked = false;
        }

        private void Login_Click(object sender, RoutedEventArgs e)
        {
            OnLogin?.Invoke(this, new ThreeDExpEventArgs(id.eLoginEvent, tSpace.Text, tUser.Text, tPassword.Password, cRemember.IsChecked == true ? "remember" : ""));
        }

        private void Forgot_Click(object sender, RoutedEventArgs e)
        {
            OnForgot?.Invoke(this, new ThreeDExpEventArgs(id.eForgotEvent));
        }
    }
}
