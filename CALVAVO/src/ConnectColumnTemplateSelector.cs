/*
 * Declares a WPF DataTemplateSelector with three settable DataTemplate properties for a grid's
 * connection column. WPF calls the SelectTemplate override for each item in that column.
 */
using System.Windows;
using System.Windows.Controls;

/// <summary>
/// OverviewGridのテンプレートに使用される
/// STA-IC-1c、STA-IC-2c、STA-IC-2s、STZ-ICの結線(Connect)カラムに対するDataTemplateSelectorのクラスです
/// </summary>
public class ConnectColumnTemplateSelector : DataTemplateSelector
{
    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        return null;
    }
    public DataTemplate FirstTemplate { get; set; }
    public DataTemplate SecondTemplate { get; set; }
    public DataTemplate ThirdTemplate { get; set; }
}
