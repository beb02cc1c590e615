// Stand-in for the DevExpress WPF hamburger menu (not the real library): an ItemsControl showing its buttons in a left column beside its Content.
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.WindowsUI
{
    public class HamburgerMenu : ItemsControl
    {
        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register("Content", typeof(object), typeof(HamburgerMenu), new PropertyMetadata(null));

        /// <summary>
        /// This template only docks the item list on the left beside the content, with no pane to
        /// open or close, unlike the DevExpress hamburger menu.
        /// </summary>
        static HamburgerMenu()
        {
            FrameworkElementFactory items = new FrameworkElementFactory(typeof(ItemsPresenter));
            items.SetValue(DockPanel.DockProperty, Dock.Left);

            FrameworkElementFactory content = new FrameworkElementFactory(typeof(ContentPresenter));
            content.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(ContentProperty));

            FrameworkElementFactory root = new FrameworkElementFactory(typeof(DockPanel));
            root.SetValue(DockPanel.LastChildFillProperty, true);
            root.AppendChild(items);
            root.AppendChild(content);

            ControlTemplate template = new ControlTemplate(typeof(HamburgerMenu));
            template.VisualTree = root;
            template.Seal();

            TemplateProperty.OverrideMetadata(typeof(HamburgerMenu), new FrameworkPropertyMetadata(template));
        }

        public object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }
    }
}
