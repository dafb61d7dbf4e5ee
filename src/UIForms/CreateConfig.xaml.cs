/*
 * Dialog for a new configuration: it fills in the author from the user identity, labels nine
 * counters, and keeps the eight block counters within 64 in total. Each counter change recomputes
 * every cap. OK refuses an empty author, copies the eight block counts into the Values resource
 * and makes the editor match the author.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Constructor.TreeItems;
using Constructor.UI;
using Constructor.PropertyIF;

namespace Constructor.UIForms
{
    public partial class CreateConfig : Window
    {
        /// <summary>
        /// Block counts set by OK. x:Name inside Window.Resources makes no field, so the
        /// resource is looked up by its key.
        /// </summary>
        internal BaseAddFormsClass Values => (BaseAddFormsClass)Resources["Values"];

        private void TextInitializer()
        {
            nudППК.ValueName = GenerateDisplayName("ППК");
            nudБШ.ValueName = GenerateDisplayName("БШ");
            nudБУ.ValueName = GenerateDisplayName("БУ");
            nudБК.ValueName = GenerateDisplayName("БК");
            nudБР.ValueName = GenerateDisplayName("БР");
            nudБДУ.ValueName = GenerateDisplayName("БДУ");
            nudБПТ.ValueName = GenerateDisplayName("БПТ");
            nudБАЛ.ValueName = GenerateDisplayName("БАЛ");
            nudРИП.ValueName = GenerateDisplayName("РИП");
        }

        /// <summary>
        /// Slots left out of 64 after the eight block counters; it is recomputed in full on every
        /// change.
        /// </summary>
        int MaxVal = 64;

        public CreateConfig(ref Конфигурация conf, MainWindow owner)
        {
            // Set before InitializeComponent so the bindings see the configuration from the start.
            this.DataContext = conf;

            this.Owner = owner;

            InitializeComponent();

            TextInitializer();

            // Prefills the author, which OK requires to be non-empty.
            conf.AuthorText = UIHelpers.GetUserIdentityRobust();
        }

        private string GenerateDisplayName(string Name)
        {
            string name = "m_имя" + Name;
            string defName = "m_текст" + Name;

            return Application.Current.Resources["m_имяВЭРС_LEON"]?.ToString() + "." +
                           Application.Current.Resources[name]?.ToString() + " (" +
                           Application.Current.Resources[defName]?.ToString() + ")";
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            TextInitializer();            
            // Applies the caps once, before the user touches any counter.
            nud_ValueChanged(sender, e);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Конфигурация conf = this.DataContext as Конфигурация;
            // With no author the dialog stays open and no counts are stored.
            if (conf.AuthorText == null || conf.AuthorText == "")
            {
                MessageBox.Show("Поле \"Автор\" не заполнено!", "Ошибка");
                return;
            }
            this.DialogResult = true;



            Values.бш = nudБШ.Value;
            Values.бк = nudБК.Value;
            Values.бу = nudБУ.Value;
            Values.бр = nudБР.Value;
            Values.бду = nudБДУ.Value;
            Values.бпт = nudБПТ.Value;
            Values.бал = nudБАЛ.Value;
            Values.рип = nudРИП.Value;

            conf.EditorText = conf.AuthorText;
        }

        private void TextBox_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            Конфигурация conf = this.DataContext as Конфигурация;
            conf.CommentText = conf.CommentText;
            // Keeps the editor equal to the author while the author is edited.
            conf.EditorText = conf.AuthorText;
        }

        /// <summary>
        /// The eight block counters share one budget of 64, and ППК is not part of the sum. With БШ
        /// at 10 and БУ at 5, MaxVal is 49, so БШ may reach 59, БУ 54 and the others 49.
        /// </summary>
        private void nud_ValueChanged(object sender, EventArgs e)
        {
            MaxVal = 64;
            MaxVal -= nudБШ.Value;
            MaxVal -= nudБК.Value;
            MaxVal -= nudБУ.Value;
            MaxVal -= nudБР.Value;
            MaxVal -= nudБДУ.Value;
            MaxVal -= nudБПТ.Value;
            MaxVal -= nudБАЛ.Value;
            MaxVal -= nudРИП.Value;


            nudБШ.MaxValue = nudБШ.Value + MaxVal;
            nudБК.MaxValue = nudБК.Value + MaxVal;
            nudБУ.MaxValue = nudБУ.Value + MaxVal;
            nudБР.MaxValue = nudБР.Value + MaxVal;
            nudБДУ.MaxValue = nudБДУ.Value + MaxVal;
            nudБПТ.MaxValue = nudБПТ.Value + MaxVal;
            nudБАЛ.MaxValue = nudБАЛ.Value + MaxVal;
            nudРИП.MaxValue = nudРИП.Value + MaxVal;
        }
    }
}
