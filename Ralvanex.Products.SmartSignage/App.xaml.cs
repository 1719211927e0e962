using System.Windows;
using System.Xml.Serialization;

namespace Ralvanex.Products.SmartSignage
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
    }
}
