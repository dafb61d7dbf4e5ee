/*
 * Shows a control group attached to a parent accessor, usually a DeskID, as a selectable element
 * on the desk. The constructor binds the group as DataContext, registers the accessor on it and
 * hooks Save into serialization. Selecting the element opens the group in the main window's
 * property panel and shows the selection border. RemoveSelf detaches the element from its panel,
 * from the group's accessors and from its accessor. MiSeize_Click runs that removal as an undoable
 * history command whose undo restores the visual position and the accessor links.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

using Constructor.UI;
using System.Collections.Generic;

namespace Constructor.Desk
{
    public partial class DeskIDContext : BaseDeskClass
    {
        /// <summary>
        /// Holds the group whose группаУправления is bound as DataContext and passed to the
        /// property window.
        /// </summary>
        public DeskControlGroup deskControlGroup;
        public object ParentAccessor
        {
            get { return this.GetValue(ParentAccessorProperty); }
            set { this.SetValue(ParentAccessorProperty, value); }
        }
        public static readonly DependencyProperty ParentAccessorProperty =
            DependencyProperty.Register("ParentAccessor", typeof(object), typeof(DeskIDContext));

        /// <summary>
        /// Only this CLR setter opens the property window and toggles the border; WPF bindings or
        /// styles that set IsSelectedProperty directly skip both.
        /// </summary>
        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set
            {
                SetValue(IsSelectedProperty, value);
                if (value)
                    (Window.GetWindow(Application.Current.MainWindow) as MainWindow).ItemToPropertyWindow(ref deskControlGroup.группаУправления, true);
                brSelectionBorder.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(DeskIDContext));

        public void Save()
        {
            SaveCfg.CreateContextObject(this, SaveCfg.ElementAt(deskControlGroup));
        }

        /// <summary>
        /// A zero-length gap makes the stroke look solid; {2, 2} alternates equal dashes and gaps
        /// while the mouse is directly over the zone.
        /// </summary>
        private readonly DoubleCollection dcNormal = new DoubleCollection() { 2, 0 };
        private readonly DoubleCollection dcDotted = new DoubleCollection() { 2, 2 };
        /// <summary>
        /// The accessor is added to the group before ParentAccessor is set. InitializeComponent
        /// runs last, after DataContext is already assigned.
        /// </summary>
        public DeskIDContext(DeskControlGroup deskControlGroup, object accessor = null)
        {
            serialize = new SaveCfg.SaveMethod(Save);
            contextType = SerializeContextType.DeskIDCtrlGrContext;
            DataContext = deskControlGroup.группаУправления;
            deskControlGroup.группаУправления.AddAccessor(accessor);
            this.deskControlGroup = deskControlGroup;
            ParentAccessor = accessor;
            InitializeComponent();
        }

        private void Button_Click(object sender, MouseButtonEventArgs e)
        {
            IsSelected = true;
            // Marking the event handled stops it bubbling to enclosing elements.
            e.Handled = true;
        }

        private void BrZoneFiled_IsMouseDirectlyOverChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            bool isMouseDirectlyOver = (bool)e.NewValue;
            brZoneFiled.StrokeDashArray = isMouseDirectlyOver ? dcDotted : dcNormal;
        }

        private void ContextMenu_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Acts only when the menu goes from hidden to visible. Other selections are cleared
            // first, so right-clicking leaves this element as the only selection.
            if ((bool)e.NewValue)
            {
                if(!(bool)e.OldValue)
                {
                    UIHelpers.ClearSelection();
                    IsSelected = true;
                }
            }
        }

        /// <summary>
        /// A null argument means this element. Parents other than StackPanel or WrapPanel keep the
        /// child.
        /// </summary>
        public void RemoveSelf(DeskIDContext remove = null)
        {
            if (remove == null)
                remove = this;
            DependencyObject elementParent = LogicalTreeHelper.GetParent(remove);
            if (elementParent is StackPanel)
                (elementParent as StackPanel).Children.Remove(remove);
            else if (elementParent is WrapPanel)
                (elementParent as WrapPanel).Children.Remove(remove);
            // The accessor is read before it is cleared at the end. Group and counter cleanup runs
            // only when the accessor is a DeskID.
            var old = remove.ParentAccessor;
            if (old is DeskID)
            {
                // Remove from DeskItem
                (remove.DataContext as Constructor.DeskItems.ГруппаУправления)?.RemoveAccessor(old as DeskID);
                (old as DeskID).InvalidateCounters();

                // A DeskID that can no longer be maximized after losing this group is collapsed.
                if (!(old as DeskID).CanMaximized() && !(old as DeskID).IsMinimized)
                    (old as DeskID).IsMinimized = true;
            }
            remove.ParentAccessor = null;
        }
        private void MiSeize_Click(object sender, RoutedEventArgs e)
        {
            var targetContext = this;

            // The backup is taken before RemoveSelf detaches the element. Without a parent panel
            // the method returns and records no history.
            var visualBackup = Constructor.UIForms.ConfigHistoryManager.BackupVisualPosition(targetContext);
            if (visualBackup.parentPanel == null) return;

            // Captured now because RemoveSelf sets ParentAccessor to null.
            var oldParentAccessor = targetContext.ParentAccessor;
            var currentDataContext = targetContext.DataContext;

            RemoveSelf();
            UIHelpers.ClearSelection();

            string name = currentDataContext is Constructor.DeskItems.ГруппаУправления ctrlGroup
                ? $"группы управления \"{ctrlGroup.DisplayName}\""
                : "объекта";

            // Arguments are the description, the undo action, the redo action that repeats the
            // removal, and the identifier's icon, which is null when the accessor is not a DeskID.
            Constructor.UIForms.ConfigHistoryManager.PlaceCommand(
                $"отвязки {name} из идентификатора",
                () =>
                {
                    // Undo reverses RemoveSelf: reattach the accessor, put the element back in
                    // its panel, re-register it on the group, then refresh counters and expand
                    // the identifier.
                    targetContext.ParentAccessor = oldParentAccessor;
                    Constructor.UIForms.ConfigHistoryManager.RestoreVisualPosition(visualBackup);
                    if (oldParentAccessor is DeskID desk)
                    {
                        if (currentDataContext is Constructor.DeskItems.ГруппаУправления group)
                            group.AddAccessor(desk);
                        desk.InvalidateCounters();
                        // Undo always expands the identifier, even if it was minimized before the
                        // removal.
                        desk.IsMinimized = false;
                    }
                    targetContext.IsSelected = true;
                },
                () =>
                {
                    targetContext.RemoveSelf();
                    UIHelpers.ClearSelection();
                },
                (oldParentAccessor as DeskID)?.идентификатор?.IconImage
            );
        }

    }
}
