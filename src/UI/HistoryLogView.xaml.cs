/*
 * Shows an observable undo history supplied by the caller in the dgHistory grid and filters it by
 * action description as the user types.
 */
using Constructor.UIForms;
using System;
using System.Windows.Controls;
using System.Windows.Data;
using System.Collections.ObjectModel;

namespace Constructor.UI
{
    public partial class HistoryLogView : UserControl
    {
        public HistoryLogView()
        {
            InitializeComponent();
        }

        public void BindHistory(ObservableCollection<HistoryItem> undoList)
        {
            dgHistory.ItemsSource = undoList;
        }

        private void TxtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            string searchText = txtSearch.Text.ToLower();
            if (dgHistory.ItemsSource == null) return;

            var view = CollectionViewSource.GetDefaultView(dgHistory.ItemsSource);
            if (view != null)
            {
                // The filter replaces any earlier one on the collection's default view; blank text
                // shows every item, and otherwise a substring match on the lowercased
                // ActionDescription decides.
                view.Filter = (object obj) =>
                {
                    if (string.IsNullOrWhiteSpace(searchText)) return true;
                    var item = obj as HistoryItem;
                    if (item == null) return false;

                    return item.ActionDescription.ToLower().Contains(searchText);
                };
            }
        }
    }
}
