using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AdminMonitor
{
    /// <summary>
    /// Interaction logic for LoginServer.xaml
    /// </summary>

    public partial class LoginServer : Page
    {
        public delegate void LoginContainer(string Login, string Password, string HostName);
        public event LoginContainer OnLogin;

        public delegate void EditConnectionsContainer();
        public event EditConnectionsContainer OnEditConnections;

        private LoginPages.ConnectionListLoginViewModel listLoginViewModel;

        public LoginServer()
        {
            this.InitializeComponent();
            listLoginViewModel = new LoginPages.ConnectionListLoginViewModel();
            this.DataContext = listLoginViewModel;
        }



        private void Button_Click(object sender, RoutedEventArgs e)
        {
            OnEditConnections?.Invoke();
        }

        private void Login_Click(object sender, RoutedEventArgs e)
        {
            LoginServ();
        }

        /// <summary>
        /// The connections are read again each time the page is shown, so the server box holds
        /// them as edited on the connection list.
        /// The remembered login is stored under HKCU\Software\WELRANIX\Monitor8, and missing
        /// subkeys are created on first run. A remembered login moves focus straight to the
        /// password box.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            listLoginViewModel = new LoginPages.ConnectionListLoginViewModel();
            this.DataContext = listLoginViewModel;
            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software", true);
            key = OpenKey(key, "WELRANIX");
            key = OpenKey(key, "Monitor8");
            
            if (key.GetValue("login") != null)
            {
                listLoginViewModel.Login = key.GetValue("login").ToString();
            }

            if (listLoginViewModel.Login != "")
            {
                PasswordBox.Focus();
            }
            else
            {
                LoginTextBox.Focus();
            }    
            key.Close();
        }

        /// <summary>
        /// Enter in the password box submits, the same as the login button.
        /// </summary>
        private void PasswordBox_KeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key==Key.Return)
            {
                LoginServ();
            }
        }

        /// <summary>
        /// Opens a subkey for writing and creates it first if absent, so the next level can be
        /// opened from it. The parent key is closed once the subkey is open.
        /// </summary>
        private Microsoft.Win32.RegistryKey OpenKey(Microsoft.Win32.RegistryKey k, string name)
        {
            Microsoft.Win32.RegistryKey key = k.OpenSubKey(name, true);
            if (key == null)
            {
                k.CreateSubKey(name).Close();
                key = k.OpenSubKey(name, true);
            }
            k.Close();
            return key;
        }

        /// <summary>
        /// The login is saved before the attempt, so it is remembered even when the attempt fails.
        /// Without an active connection, no login event is raised.
        /// </summary>
        private void LoginServ()
        {
            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software", true);
            key = OpenKey(key, "WELRANIX");
            key = OpenKey(key, "Monitor8");

            key.SetValue("login", listLoginViewModel.Login);
            key.Close();
            DesktopCore.Config.ServerConnection activeConnection = DesktopCore.CoreService.aConfig.GetActive();
            if(activeConnection != null)
            {
                OnLogin?.Invoke(listLoginViewModel.Login, PasswordBox.Password, activeConnection.ConnectionAddress);
            }
        }
    }
}
