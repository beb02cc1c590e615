/*
 * Bindable model exposing a session collection, ConnectionListItems; its constructor raises that
 * property's change notice once without filling it.
 */
using System.Collections.ObjectModel;
using Prism.Commands;
using Prism.Mvvm;

using DesktopCore;
using WelranixServerAPI;

namespace AdminMonitor.MainPages.QueryEditor
{
	public class ProjectLoginViewModel : BindableBase
	{

		public ObservableCollection<Session> ConnectionListItems { get; set; }

		public ProjectLoginViewModel()
		{
			RaisePropertyChanged("ConnectionListItems");

		}

	}
}
