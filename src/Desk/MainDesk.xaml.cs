using System.Windows.Controls;

namespace Constructor.Desk
{
    /// <summary>
    /// Логика взаимодействия для MainDesk.xaml
    /// </summary>
    public partial class MainDesk : UserControl
    {
        /// <summary>
        /// Main workspace with three fields: control zones, directions, sections.
        /// </summary>
        public MainDesk()
        {
            InitializeComponent();
        }
    }
}
