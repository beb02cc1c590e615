// Stand-in for the maker's project-login control (not the real library): project, login and
// password fields and a login button that logs in through CoreService.Login.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DesktopCore;
using WelranixServerAPI;
using WelranixServerAPI.SystemTasks;

namespace UserMonitorGUI.ProjectLogin
{
    public class LoginProject : UserControl
    {
        private readonly TextBox project = new TextBox();
        private readonly TextBox login = new TextBox();
        private readonly PasswordBox password = new PasswordBox();
        private readonly TextBlock error = new TextBlock { Foreground = Brushes.Red, TextWrapping = TextWrapping.Wrap, Visibility = Visibility.Collapsed };
        private readonly LoginListener listener = new LoginListener();

        /// <summary>Raised with the new session after a successful login.</summary>
        public event Action<Session> OnLoggedIn;

        public LoginProject()
        {
            Button button = new Button { Content = "Войти" };
            button.Click += (sender, e) => CoreService.Login(
                new Session { SessionAlias = project.Text, login = login.Text, passwordEncoded = password.Password }, listener);
            listener.OnTaskStart += () => error.Visibility = Visibility.Collapsed;
            listener.OnLoginError += (reason, message) =>
            {
                error.Text = message;
                error.Visibility = Visibility.Visible;
            };
            listener.OnLogin += session => OnLoggedIn?.Invoke(session);

            StackPanel panel = new StackPanel { Width = 300, Background = Brushes.White };
            foreach (UIElement element in new UIElement[]
            {
                error, new TextBlock { Text = "Проект" }, project, new TextBlock { Text = "Логин" }, login,
                new TextBlock { Text = "Пароль" }, password, button
            })
            {
                panel.Children.Add(element);
            }
            Content = panel;
        }
    }
}
