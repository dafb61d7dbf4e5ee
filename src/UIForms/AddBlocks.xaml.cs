/*
 * Lets the user pick one control panel from the configuration and choose how many of eight block
 * types to add under it, keeping the panel within 64 devices. The constructor lists every panel
 * found under the configuration, with each row carrying its panel in Tag, and preselects the given
 * panel or the first one. Choosing a panel stores it in ппк and sets MaxVal to the slots still
 * free under it. Every counter change then recomputes each counter's cap. OK copies the eight
 * counts into the Values resource for the caller.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Constructor.TreeItems;
using System.Windows.Media;
using Constructor.UI;
using Constructor.PropertyIF;

namespace Constructor.UIForms
{
    public partial class AddBlocks : Window
    {
        /// <summary>
        /// Block counts set by OK. x:Name inside Window.Resources makes no field, so the
        /// resource is looked up by its key.
        /// </summary>
        internal BaseAddFormsClass Values => (BaseAddFormsClass)Resources["Values"];

        /// <summary>
        /// Free device slots under the selected panel, set on each selection; the counters' own
        /// values are subtracted later, in UpdateMaxValues.
        /// </summary>
        int MaxVal;
        public ПриборПриемноКонтрольный ппк;

        public AddBlocks(Конфигурация конфигурация, Window owner, ПриборПриемноКонтрольный ппк = null)
        {
            // Set before InitializeComponent so the XAML bindings find the configuration as they
            // are created.
            this.DataContext = конфигурация;

            this.Owner = owner;

            InitializeComponent();

            this.ппк = ппк;

            System.Collections.Generic.List<ПриборПриемноКонтрольный> ппкList = UIHelpers.GetLogicalChildCollection<ПриборПриемноКонтрольный>(конфигурация);
            for (int i = 0; i < ппкList.Count; i++)
            {
                ПриборПриемноКонтрольный anItem = ппкList[i];
                if (anItem != null)
                {
                    // Only the row whose panel is the one passed in starts selected.
                    AddItemToList(anItem.IconImage, anItem.ItemText, anItem, anItem == ппк);
                }
            }

            // With no panel passed, the first one is taken; setting SelectedIndex raises
            // SelectionChanged, which computes that panel's limits.
            if (ппк == null && ппкList.Count > 0)
            {
                this.ппк = ппкList[0];
                Объекты.SelectedIndex = 0;
            }              
        }

        /// <summary>
        /// Builds a row showing the icon and text side by side; Tag keeps the object so
        /// Объекты_SelectionChanged can read the panel back.
        /// </summary>
        private void AddItemToList(ImageSource imgsrc, string text, object obj, bool selected)
        {
            ListViewItem newItem = new ListViewItem();
            StackPanel sp = new StackPanel();
            sp.Orientation = Orientation.Horizontal;

            Image img = new Image();
            img.Source = imgsrc;

            sp.Children.Add(img);
            TextBlock txt = new TextBlock();
            txt.Text = text;
            sp.Children.Add(txt);

            newItem.Content = sp;
            newItem.Tag = obj;
            newItem.IsSelected = selected;
            Объекты.Items.Add(newItem);
        }

        /// <summary>
        /// Joins three application resources into "prefix.name (text)": for "БШ" the keys are
        /// m_имяБШ and m_текстБШ, and a missing resource gives an empty part rather than an
        /// exception.
        /// </summary>
        private string GenerateDisplayName(string Name)
        {
            string name = "m_имя" + Name;
            string defName = "m_текст" + Name;

            return Application.Current.Resources["m_имяВЭРС_LEON"]?.ToString() + "." +
                           Application.Current.Resources[name]?.ToString() + " (" +
                           Application.Current.Resources[defName]?.ToString() + ")";
        }

        private void TextInitializer()
        {
            nudБШ.ValueName = GenerateDisplayName("БШ");
            nudБУ.ValueName = GenerateDisplayName("БУ");
            nudБК.ValueName = GenerateDisplayName("БК");
            nudБР.ValueName = GenerateDisplayName("БР");
            nudБДУ.ValueName = GenerateDisplayName("БДУ");
            nudБПТ.ValueName = GenerateDisplayName("БПТ");
            nudБАЛ.ValueName = GenerateDisplayName("БАЛ");
            nudРИП.ValueName = GenerateDisplayName("РИП");
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            TextInitializer();            
        }

        /// <summary>
        /// Setting DialogResult ends the modal dialog with a true result; the caller reads the
        /// counts copied below from Values.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;

            

            Values.бш = nudБШ.Value;
            Values.бу = nudБУ.Value;
            Values.бк = nudБК.Value;
            Values.бр = nudБР.Value;
            Values.бду = nudБДУ.Value;
            Values.бпт = nudБПТ.Value;
            Values.бал = nudБАЛ.Value;
            Values.рип = nudРИП.Value;
        }

        /// <summary>
        /// Reassigns both texts to themselves, so their setters run again after a binding writes a
        /// new value.
        /// </summary>
        private void TextBox_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            Конфигурация conf = this.DataContext as Конфигурация;
            conf.CommentText = conf.CommentText;
            conf.AuthorText = conf.AuthorText;
        }

        /// <summary>
        /// Caps the counters so all eight together cannot exceed val: whatever is left after
        /// subtracting the current values is added to each counter's own value. For val 60 with БШ
        /// at 3 and БК at 2, 55 remain, so БШ may reach 58, БК 57 and the others 55.
        /// </summary>
        private void UpdateMaxValues(int val)
        {
            int MaxVal = val;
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

        /// <summary>
        /// Any counter change reapplies the caps from the slots free under the selected panel.
        /// </summary>
        private void nud_ValueChanged(object sender, EventArgs e)
        {
            UpdateMaxValues(MaxVal);
        }

        private void Объекты_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var lvi = Объекты.SelectedItem as ListViewItem;
            ПриборПриемноКонтрольный selItem = lvi.Tag as ПриборПриемноКонтрольный;
            ппк = selItem;

            System.Collections.Generic.List<BaseDevClass> children = UIHelpers.GetLogicalChildCollection<BaseDevClass>(selItem);
            // Every BaseDevClass under the panel counts toward the 64-device limit. The counters
            // start from zero for the chosen panel, then get its limits.
            nudБШ.MaxValue = nudБК.MaxValue = nudБУ.MaxValue = nudБР.MaxValue = nudБДУ.MaxValue = nudБПТ.MaxValue = nudБАЛ.MaxValue = nudРИП.MaxValue = 0;
            // A panel with 10 children gives 54, so with all counters at zero each may reach 54.
            MaxVal = 64 - children.Count;
            UpdateMaxValues(MaxVal);

        }
    }
}
