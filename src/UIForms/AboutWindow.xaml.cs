using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Constructor.UIForms
{
    /// <summary>
    /// Провайдер версии приложения
    /// </summary>
    public class AppVersionProvider
    {
        /// <summary>
        /// Возвращает версию приложения из сборки
        /// </summary>
        public string CurrentVersion
        {
            get
            {
                // This reads the assembly that contains this class, not the entry assembly.
                var version = Assembly.GetExecutingAssembly().GetName().Version;
                // Формат: 1.0.2.4
                // Major (2) - главные изменения (переделка под низлежащие процессы, новые интерфейсы действия, а не минорно доработанные)
                // Minor (0) - изменения технологии (выход новой версии Ревита, Резко сломавшая поведение алгоритма), 
                //             изменения интерфейсов обозначений, изменения поведения фундаментальных классов на логическом уровне
                // Build (2) - Задача релиза/выхода на РАБОТУ одного большого функционала .. 
                //             или доработка, корректировка пожеланий заказчика..длительная, много хотелок изменений.. где нужен список изменений 
                // Revision (4) - изменения кода (недополучение данных от внешних команд - мелкийе доработки+фиксы структуры объектов пространства
                return string.Format("{0}.{1}.{2}.{3}",
                    version.Major,
                    version.Minor,
                    version.Build, 
                    version.Revision);                      
            }
        }
    }

    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();            
           
        }
        /// <summary>
        /// Обработчик ссылок-гиперветок
        ///  Откроет системный браузер пользователя
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                // The absolute URI is passed to the shell, which opens it in the default handler,
                // usually the browser.
                Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
                // Handled is set only on success. On failure, the error is shown in a message box
                // and the navigation is not marked handled.
                e.Handled = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Не удалось открыть ссылку: " + ex.Message, "Ошибка",
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // The Close button also has IsCancel, so pressing Escape closes the window without
            // going through this handler.
            this.Close();
        }
    }
}
