using System.Windows;
using System.Windows.Controls;

namespace AdminMonitor.MainPages.QueryEditor
{
	/// <summary>
	/// Логика взаимодействия для ParamView.xaml
	/// </summary>
	public partial class ParamView : UserControl
	{
		/// <summary>
		/// Only loads its XAML; there is no other logic here.
		/// </summary>
		public ParamView()
		{
			InitializeComponent();
		}
	}
}
