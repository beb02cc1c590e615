/*
 * Top-level window that switches pages in a single frame: the login page first, the connection
 * editor on request, and the main page after a successful login. Credentials from the login page
 * go to the core service together with adminLoginListener, whose events drive the login page:
 * start hides its controls and shows a progress indicator, finish reverses that, an error shows
 * its message, and success opens the main page with the active connection in the title. Pages
 * other than the login page are created on first use and reused.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using AdminMonitor.LoginPages;

namespace AdminMonitor
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private ConnectionList cl;
        private AddConnection aConnection;
        LoginServer loginPage = new LoginServer();
        MainPage mPage;

        WelranixServerAPI.SystemTasks.LoginListener adminLoginListener = new WelranixServerAPI.SystemTasks.LoginListener();
        WelranixServerAPI.SystemTasks.LoginListener loginListener = new WelranixServerAPI.SystemTasks.LoginListener();
        public MainWindow()
        {
            InitializeComponent();
            loginPage.OnEditConnections += ShowConnectionsEdit;
            loginPage.OnLogin += Login;
            adminLoginListener.OnLogin += AdminLoginListener_OnLogin;
            adminLoginListener.OnLoginError += AdminLoginListener_OnLoginError;
            adminLoginListener.OnTaskStart += AdminLoginListener_OnTaskStart;
            adminLoginListener.OnTaskFinished += AdminLoginListener_OnTaskFinished;
        }

        private void Login(string Login, string Password, string HostName)
        {
            DesktopCore.CoreService.AdminLogin(new WelranixServerAPI.Session { login = Login, passwordEncoded = Password, address = HostName },adminLoginListener);
        }
        private void AdminLoginListener_OnTaskFinished()
        {
            loginPage.LoginControls.Visibility = Visibility.Visible;
            loginPage.LoginIndicator.Visibility = Visibility.Hidden;
            
        }
        private void AdminLoginListener_OnTaskStart()
        {
            // Hides any earlier error message when a new attempt starts.
            loginPage.ErrorMSGBox.Visibility = Visibility.Hidden;
            loginPage.LoginControls.Visibility = Visibility.Hidden;
            loginPage.LoginIndicator.Visibility = Visibility.Visible;
        }
        private void AdminLoginListener_OnLoginError(WelranixServerAPI.SystemTasks.LoginErrorReason loginErrorReason, string Message)
        {
            loginPage.ErrorMSGBox.Visibility = Visibility.Visible;
            loginPage.ErrorMSGBox.Text = Message;
        }

        private void AdminLoginListener_OnLogin(WelranixServerAPI.Session session)
        {
            if (mPage == null)
            {
                mPage = new MainPage();
            }
            DesktopCore.Config.ServerConnection conn = DesktopCore.CoreService.aConfig.GetActive();
            // Argument 0, the fixed status text, is placed last, giving the form name [address] -
            // status.
            Title = String.Format("{1} [{2}] - {0}", "Вход выполнен", conn.ConnectionName,conn.ConnectionAddress);
            navTo(mPage);
        }

        private void ShowConnectionsEdit()
        {
            // Handlers are attached only when the page is created, so repeated visits do not
            // subscribe twice.
            if (cl == null)
            {
                cl = new ConnectionList();
                cl.OnAddConnection += addConnection;
                cl.OnBackToLogin += toLogin;
            }
            navTo(cl);
        }
        private void addConnection()
        {
            if (aConnection == null)
            {
                aConnection = new AddConnection();
                aConnection.OnBack += ShowConnectionsEdit;
            }
            navTo(aConnection);
        }

        private void toLogin()
        {
            navTo(loginPage);
        }

        /// <summary>
        /// The login page becomes the first content once the window has loaded.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            toLogin();
        }

        private void navTo(Page pg)
        {
            _NavigationFrame.Navigate(pg);
        }
    }
}
