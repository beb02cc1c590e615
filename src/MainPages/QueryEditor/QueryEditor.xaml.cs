/*
 * Code-behind for the query editor view: it sets a QueryEditorViewModel built on the shared event
 * aggregator as DataContext and blurs MainGrid while a project login is in progress. The login and
 * auth buttons apply the blur, and a ProjectLoggedIn event or the mgr_MouseDown handler clears it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;

using WelranixServerAPI;
using Prism.Mvvm;

using UISystemBase;
using AdminMonitor.Events;

namespace AdminMonitor.MainPages.QueryEditor
{
	/// <summary>
	/// Логика взаимодействия для QueryEditor.xaml
	/// </summary>
    public partial class QueryEditor : UserControl
    {
        public QueryEditor()
        {
            InitializeComponent();
            this.DataContext = new QueryEditorViewModel(ApplicationService.Instance.EventAggregator);
            // Any ProjectLoggedIn publish clears the blur, including the one raised by the login
            // control below.
            ApplicationService.Instance.EventAggregator.GetEvent<ProjectLoggedIn>().Subscribe((Session item) => {
                LoginCancel();
            });
            // The login control's successful login is handed on as ProjectLoggedIn, which the view
            // model and the handler above follow.
            LoginProjectHW.OnLoggedIn += (Session session) => {
                ApplicationService.Instance.EventAggregator.GetEvent<ProjectLoggedIn>().Publish(session);
            };
        }
        private void btLogin_Click(object sender, RoutedEventArgs e)
        {
            UserLogin();
        }

        private void mgr_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            LoginCancel();
        }

        private void LoginCancel()
        {
            MainGrid.Effect = null;
        }

        private void UserLogin()
        {
            // A new 15-radius blur replaces whatever effect MainGrid had, and LoginCancel undoes
            // it by setting Effect to null.
            BlurEffect blur = new BlurEffect();
            blur.Radius = 15;
            MainGrid.Effect = blur;
        }

        private void ExecuteAuth_Click(object sender, RoutedEventArgs e)
        {
            UserLogin();
        }
    }
}
