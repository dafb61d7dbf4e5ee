/*
 * An ItemsControl that hosts desk tiles in two wrap panels, wpНечетные and wpЧетные. Membership
 * checks look in both panels, while clearing, adding and removing touch only wpНечетные.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Constructor.Desk
{
    /// <summary>
    /// Логика взаимодействия для DeskFiled.xaml
    /// </summary>
    public partial class DeskFiled: ItemsControl
    {
        public static readonly DependencyProperty FieldNameProperty =
                            DependencyProperty.Register("FieldName", typeof(string), typeof(DeskFiled));

        public string FieldName
        {
            get { return (string)GetValue(FieldNameProperty); }
            set { SetValue(FieldNameProperty, value); }
        }

        public DeskFiled()
        {
            InitializeComponent();
        }

        /// <summary>
        /// True if the element is a direct child of either panel.
        /// </summary>
        public bool IsElementOf(UIElement element)
        {
            return wpНечетные.Children.Contains(element) || wpЧетные.Children.Contains(element);
        }

        /// <summary>
        /// Clears wpНечетные only, so any children of wpЧетные remain.
        /// </summary>
        public void Clear()
        {
            wpНечетные.Children.Clear();
        }

        /// <summary>
        /// New tiles always go to wpНечетные.
        /// </summary>
        public void AddUIElement(UIElement element)
        {
            wpНечетные.Children.Add(element);
        }

        public void RemoveUIElement(UIElement element)
        {
            wpНечетные.Children.Remove(element);
        }
    }
}
