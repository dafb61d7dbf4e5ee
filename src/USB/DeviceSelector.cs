using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Constructor.USB
{
    /// <summary>
    /// Lists the attached controllers (their device paths).
    /// </summary>
    public class DeviceSelector : Window
    {
        private readonly ListBox lbDevices = new ListBox();

        public DeviceSelector()
        {
            Title = "Подключенные устройства";
            Width = 500;
            Height = 200;
            Content = lbDevices;
        }

        public void UsbHidListUpdate(List<string> devices)
        {
            lbDevices.ItemsSource = new List<string>(devices);
        }
    }
}
