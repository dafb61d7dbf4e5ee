using System.Windows.Controls;

namespace Constructor.Desk
{
    /// <summary>
    /// Логика взаимодействия для AdditionalDesk.xaml
    /// </summary>
    public partial class AdditionalDesk : UserControl
    {
        /// <summary>
        /// Side workspace holding control group and identifier fields.
        /// </summary>
        public AdditionalDesk()
        {
            InitializeComponent();
        }
    }
}
