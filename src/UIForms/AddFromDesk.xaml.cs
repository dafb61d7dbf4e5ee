/*
 * Builds a pick list of desk objects that can be added to a given desk element, lets the user
 * narrow it by text, and confirms a choice. Each constructor runs Initialize and asks UIHelpers
 * for the objects reachable from its source element. It keeps only the types that source accepts
 * and adds each one through AddItemToList as a row holding an icon, a label and the object itself
 * in Tag. tbFilter_TextChanged depends on that row layout to hide rows. The OK button or a double
 * click closes the window with DialogResult true, and the chosen objects stay reachable through
 * the Tag of the selected rows.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Constructor.Desk;
using Constructor.TreeItems;
using Constructor.UI;
using Constructor.UIForms;
using swVisibility = System.Windows.Visibility;

namespace Constructor.UIForms
{
    public partial class AddFromDesk : Window
    {
        #region Запасные варианты для конструктора окна

        /// <summary>
        /// The row layout is fixed: child 0 is the icon and child 1 is the label.
        /// tbFilter_TextChanged reads the label at index 1, so changing this order breaks
        /// filtering. The source object goes into Tag so that a selected row maps back to it.
        /// </summary>
        void AddItemToList(ImageSource imgsrc, string text, object obj)
        {
            ListViewItem item = new ListViewItem();
            StackPanel stackPanel = new StackPanel();
            stackPanel.Orientation = Orientation.Horizontal;
            System.Windows.Controls.Image image = new System.Windows.Controls.Image();
            image.Source = imgsrc;
            stackPanel.Children.Add(image);
            TextBlock textBlock = new TextBlock();
            textBlock.Text = text;
            stackPanel.Children.Add(textBlock);
            item.Content = stackPanel;
            item.Tag = obj;
            this.Объекты.Items.Add(item);
        }

        /// <summary>
        /// Every constructor calls this first. It loads the XAML, shares the application resources,
        /// defaults Owner to the main window, and empties the list before any rows are added.
        /// </summary>
        void Initialize()
        {
            this.InitializeComponent();
            this.Resources = System.Windows.Application.Current.Resources;
            this.Owner = (MainWindow)System.Windows.Application.Current.MainWindow;
            // Drops any items present after InitializeComponent, so the list holds only rows built
            // by AddItemToList.
            this.Объекты.Items.Clear();
        }

        #endregion

        /// <summary>
        /// Offers only the control groups reachable from the desk; any other object the helper
        /// returns is skipped.
        /// </summary>
        public AddFromDesk(DeskID deskID)
        {
            Initialize();

            List<object> objList = UIHelpers.GetIDAccessableObjects(deskID);
            for (int index = 0; index < objList.Count; ++index)
            {
                DeskControlGroup obj = objList[index] as DeskControlGroup;
                if (obj != null)
                    AddItemToList(obj.группаУправления.IconImage, obj.группаУправления.DisplayName, obj);
            }
        }

        public AddFromDesk(DeskControlGroup deskControlGroup, AddFromDeskControlGroupsFilters type)
        {
            Initialize();
            // Directions, chapters and zones are accepted from the helper's result; any other type
            // is ignored.
            List<object> objList = UIHelpers.GetControlGroupAccessableObjects(deskControlGroup, type);
            for (int index = 0; index < objList.Count; ++index)
            {
                DeskDirection direction = objList[index] as DeskDirection;
                if (direction != null)
                    AddItemToList(direction.направление.IconImage, direction.направление.DisplayName, direction);
                DeskChapter chapter = objList[index] as DeskChapter;
                if (chapter != null)
                    AddItemToList(chapter.раздел.IconImage, chapter.раздел.DisplayName, chapter);
                DeskZone zone = objList[index] as DeskZone;
                if (zone != null)
                    AddItemToList(zone.зона.IconImage, zone.зона.DisplayName, zone);
            }
        }

        /// <summary>
        /// Only directions are offered under a chapter.
        /// </summary>
        public AddFromDesk(DeskChapter deskChapter, AddFromDeskChapterFilters type)
        {
            Initialize();
            List<object> objList = UIHelpers.GetChapterAccessableObjects(deskChapter, type);
            for (int index = 0; index < objList.Count; ++index)
            {
                DeskDirection obj = objList[index] as DeskDirection;
                if (obj != null)
                    AddItemToList(obj.направление.IconImage, obj.направление.DisplayName, obj);
            }
        }

        public AddFromDesk(Клапан клапан, AddFromValveFilters type)
        {
            Initialize();
            List<object> objList = UIHelpers.GetValveAccessableObjects(клапан, type);
            for (int index = 0; index < objList.Count; ++index)
            {
                BaseDevContextClass obj = objList[index] as BaseDevContextClass;
                if (obj != null)
                    AddItemToList(obj.IconImage, obj.ItemText, obj);
            }

            // Set after the rows are added; this is the only constructor that changes
            // SelectionMode.
            Объекты.SelectionMode = SelectionMode.Single;
        }

        public AddFromDesk(DeskDirection deskDirection, AddFromDeskDirectionFilters type)
        {
            Initialize();
            // Unlike the other helpers, this one takes no filter, so the filter is applied here in
            // the switch instead. Any filter value other than the two handled cases leaves the
            // list empty.
            List<object> objList = UIHelpers.GetDirectionAccessableObjects(deskDirection);
            switch (type)
            {
                case AddFromDeskDirectionFilters.None:
                    for (int index = 0; index < objList.Count; ++index)
                    {
                        DeskZone obj = objList[index] as DeskZone;
                        if (obj != null)
                            AddItemToList(obj.зона.IconImage, obj.зона.DisplayName, obj);
                    }
                    break;
                case AddFromDeskDirectionFilters.AddToControlNodes:
                    for (int index = 0; index < objList.Count; ++index)
                    {
                        BaseDevContextClass obj = objList[index] as BaseDevContextClass;
                        // For control nodes, devices whose Visibility is not Visible are left out
                        // of the list.
                        if (obj != null && obj.Visibility == swVisibility.Visible)
                            AddItemToList(obj.IconImage, obj.ItemText, obj);
                    }
                    break;
            }
        }

        public AddFromDesk(DeskZone deskZone)
        {
            Initialize();
            // Replaces the main-window owner set by Initialize with the window that hosts this
            // zone.
            this.Owner = Window.GetWindow(deskZone);
            List<object> objList = UIHelpers.GetZoneAccessableObjects(deskZone);
            for (int index = 0; index < objList.Count; ++index)
            {
                BaseDevContextClass obj = objList[index] as BaseDevContextClass;
                if (obj != null)
                    AddItemToList(obj.IconImage, obj.ItemText, obj);
                // Both checks run for every entry, so devices and nested zones appear together in
                // one list.
                DeskZone zone = objList[index] as DeskZone;
                if (zone != null)
                    AddItemToList(zone.зона.IconImage, zone.зона.DisplayName, zone);
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window shown with ShowDialog closes it and returns true to
            // the caller.
            this.DialogResult = true;
        }

        private void Объекты_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
        }

        private void tbFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            for (int index = 0; index < Объекты.Items.Count; ++index)
            {
                var listViewItem = Объекты.Items[index] as ListViewItem;
                // Only rows built by AddItemToList have this shape; any other row keeps its
                // visibility.
                if (listViewItem != null && listViewItem.Content is StackPanel content)
                {
                    if (content.Children[1] is TextBlock tb)
                    {
                        // string.Contains is ordinal and case-sensitive, so the filter "zone" does
                        // not match "Zone". An empty filter matches every row and shows them all
                        // again.
                        listViewItem.Visibility = tb.Text.Contains(tbFilter.Text)
                            ? Visibility.Visible
                            : Visibility.Collapsed;
                    }
                }
            }
        }

        private void Объекты_PreviewMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.ClickCount >= 1)
            {
                // Marking the event handled stops it from going further. The double click then
                // confirms the current selection, just as the OK button does.
                e.Handled = true;
                DialogResult = true;
                this.Close();
            }
        }
    }
}
