/*
 * Bindable holder for login and password text. Each setter returns early when the value equals the
 * current one, and otherwise stores it and raises PropertyChanged with the property name, so bound
 * controls refresh only on real changes.
 */
using Prism.Mvvm;

namespace AdminMonitor
{
    public class LoginServerDataContext : BindableBase
    {
        private string _login;
        private string _password;

        public string Login
        {
            get { return _login; }
            set
            {
                if (_login == value)
                {
                    return;
                }
                _login = value;
                RaisePropertyChanged("Login");
            }
        }

        public string Password
        {
            get { return _password; }
            set
            {
                if (_password == value)
                {
                    return;
                }
                _password = value;
                RaisePropertyChanged("Password");
            }
        }
    }
}
