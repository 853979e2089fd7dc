/*
 * Chooses the data template for each hosts panel item from its runtime type. Each template is a
 * settable property, so it is assigned in XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace DLPConsoleWPF.HostPanel
{
    /// <summary>
    /// Selects data template.
    /// </summary>
    public class HostsPanelDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate CommonDataTemplate { get; set; }
        public DataTemplate HostStatusDataTemplate { get; set; }
        public DataTemplate ServiceDataTemplate { get; set; }
        public DataTemplate AllHostsChildDataTemplate { get; set; }
        public DataTemplate AllHostsNodeDataTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The group check comes first, so a group item gets the node template even if it also
            // matches a later type.
            if (item is AllHostsGroupViewModel)
            {
                return AllHostsNodeDataTemplate;
            }
            if (item is HostStatusViewModel)
            {
                return HostStatusDataTemplate;
            }
            if(item is HostViewModel){
                // The exact-type comparison means that a parent deriving from
                // AllHostsGroupViewModel falls to CommonDataTemplate.
                if((item as HostViewModel).Parent.GetType() == typeof(AllHostsGroupViewModel)){
                    return AllHostsChildDataTemplate;
                }
                return CommonDataTemplate;
            }
            else
            {
                // Any other item, including null, gets the service template.
                return ServiceDataTemplate;
            }
        }
    }
}
