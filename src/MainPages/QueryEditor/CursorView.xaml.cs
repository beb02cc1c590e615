using System.Windows;
using System.Windows.Controls;

namespace AdminMonitor.MainPages.QueryEditor
{
	/// <summary>
	/// Логика взаимодействия для CursorView.xaml
	/// </summary>
	public partial class CursorView : UserControl
	{
		/// <summary>
		/// Only loads its XAML; there is no other logic here.
		/// </summary>
		public CursorView()
		{
			InitializeComponent();
		}
	}
}
