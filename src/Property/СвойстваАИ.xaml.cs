/*
 * Serves as the property panel for an addressable detector (АдресныйИзвещатель), which becomes the
 * DataContext. Clicking an execution-kind radio button writes the new value to the detector.
 * Unless IsUndo is false, it also places an undo/redo command whose name shows the old and new
 * display names. Selecting the Технологический type stores the current execution kind in испаи and
 * checks УДП. Selecting another type while УДП is still checked restores the radio buttons from
 * испаи. The name box writes Наименование, and the parent button selects the detector's
 * ParentAccessor.
 */
using Constructor.TreeItems;
using Constructor.UI;
using Constructor.UIForms;
using System.Windows;
using System.Windows.Controls;

namespace Constructor.Property
{
    /// <summary>
    /// Interaction logic for СвойстваАИ.xaml
    /// </summary>
    public partial class СвойстваАИ : UserControl
    {
        /// <summary>
        /// Execution kind to restore when the type leaves Технологический; it starts as the
        /// detector's value at construction and is refreshed on each switch to Технологический.
        /// </summary>
        ПеречислениеИсполнениеАИ испаи;
        /// <summary>
        /// When false, radio-button changes are applied to the detector without placing a history
        /// command.
        /// </summary>
        bool IsUndo = true;

        public СвойстваАИ(ref АдресныйИзвещатель аи, bool IsUndo = true)
        {
            this.DataContext = аи;
            испаи = аи.Исполнение;
            this.IsUndo = IsUndo;
            InitializeComponent();
        }

        /// <summary>
        /// Выбор Исполнения АИ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PropRadioButton_Click(object sender, RoutedEventArgs e)
        {
            var prb = sender as PropertyIF.PropRadioButton;

            if (prb != null)
                if (this.DataContext is АдресныйИзвещатель аи)
                {
                    ПеречислениеИсполнениеАИ newValueEnum;
                    var newValue = prb.Content;
                    // Only content that is itself an execution-kind value is accepted; any other
                    // content ends the handler without change.
                    if (newValue is ПеречислениеИсполнениеАИ)
                        newValueEnum = (ПеречислениеИсполнениеАИ)newValue;
                    else
                        return;

                    var oldValueEnum = аи.Исполнение;

                    // Re-clicking the current kind returns here, so no empty history step is
                    // recorded.
                    if (oldValueEnum == newValueEnum)
                        return;

                    // Falls back to the enum member name when no display name is found.
                    string oldValueDecriptiom = EnumHelper.DisplayName(oldValueEnum) ?? oldValueEnum.ToString();
                    string newValueDecriptiom = EnumHelper.DisplayName(newValueEnum) ?? newValueEnum.ToString();
                    var commandName = string.Format("изменения исполнения АИ №{0} '{1}': '{2}' -> '{3}'", аи.Адрес, аи.Наименование, oldValueDecriptiom, newValueDecriptiom);

                    // The value is set before the command is placed; the lambdas capture both
                    // values, so undo restores oldValueEnum and redo reapplies newValueEnum.
                    аи.Исполнение = newValueEnum;
                    if (IsUndo)
                        ConfigHistoryManager.PlaceCommand(commandName,
                                                          () => { аи.Исполнение = oldValueEnum; },
                                                          () => { аи.Исполнение = newValueEnum; },
                                                          аи.IconImage);
                }
        }

        /// <summary>
        /// Событие для смены типа АИ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cbВыборТипаАИ_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var pcb = sender as PropertyIF.PropComboBox;

            if (pcb != null)
            {
                var val = pcb.SelectedItem as UI.ValueDescription;
                if (val != null)
                {
                    // Example: with Дымовой stored, choosing Технологический keeps Дымовой in
                    // испаи and checks УДП; choosing another type with УДП still checked re-checks
                    // prbДымовой.
                    if ((ПеречислениеТипАИ)val.Value == ПеречислениеТипАИ.Технологический)
                    {
                        испаи = (this.DataContext as АдресныйИзвещатель).Исполнение;
                        // The null checks cover the handler running while InitializeComponent has
                        // not yet created the radio buttons.
                        if (prbУДП != null)
                            prbУДП.IsChecked = true;
                    }
                    else
                        if (prbУДП != null)
                        if (prbУДП.IsChecked == true)
                        {
                            // Only the button matching испаи is set true; if испаи matches none of
                            // these four, all of them are cleared.
                            prbДымовой.IsChecked = испаи == ПеречислениеИсполнениеАИ.Дымовой;
                            prbКомбинированный.IsChecked = испаи == ПеречислениеИсполнениеАИ.Комбинированный;
                            prbРучной.IsChecked = испаи == ПеречислениеИсполнениеАИ.Ручной;
                            prbТепловой.IsChecked = испаи == ПеречислениеИсполнениеАИ.Тепловой;
                        }
                }
            }
        }

        /// <summary>
        /// Событие для смены наименования АИ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TbНаименование_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The pattern match skips a null or unrelated DataContext.
            if (this.DataContext is TreeItems.BaseTreeViewItemClass bvi)
                bvi.Наименование = tbНаименование.Text;
        }

        /// <summary>
        /// Для перехода к родительскому прибору
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnGoToParent_Click(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is BaseDevContextClass Context)
                UIHelpers.SelectParentAccessor(Context.ParentAccessor);
        }
    }
}
