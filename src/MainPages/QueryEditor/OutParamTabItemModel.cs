/*
 * Models an output tab as a header plus a content view model, and picks the WPF template for it:
 * content of type OutParamViewModel gets ParamTemplate, and anything else gets CursorTemplate.
 */
using System.Windows;
using System.Windows.Controls;

using WelranixServerAPI.SystemTasks;

using Prism.Commands;
using Prism.Mvvm;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AdminMonitor.MainPages.QueryEditor
{
    public class OutParamTabItemModel
    {

        public string Header { get; set; }

        public IOutParamViewModel CurrentParamContentViewModel { get; set; }

        public OutParamTabItemModel()
        {

        }
    }

    public class OutParamViewSelector : DataTemplateSelector
    {
        public DataTemplate ParamTemplate { get; set; }
        public DataTemplate CursorTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The item is cast directly, so an item that is not an OutParamTabItemModel throws.
            // Null content falls to CursorTemplate because the is test fails.
            if ( ((OutParamTabItemModel)item).CurrentParamContentViewModel is OutParamViewModel)
                return ParamTemplate;
            else
            {
                return CursorTemplate;
            }


        }
    }
}
