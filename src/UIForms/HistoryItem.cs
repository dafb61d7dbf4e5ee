/*
 * Holds one undo/redo history entry: its description, the undo and redo actions and an optional
 * icon. It also carries an Id unique to the instance and the local time at which it was created.
 */
using System;
using System.Windows.Media;

namespace Constructor.UIForms
{
    public class HistoryItem
    {
        public Guid Id { get; } = Guid.NewGuid();
        public DateTime Timestamp { get; set; } = DateTime.Now;
        public string ActionDescription { get; set; } = string.Empty;

        public Action UndoAction { get; set; }  // Отменить действие
        public Action RedoAction { get; set; }  // Выполнить действие

        public ImageSource ActionIcon { get; set; } // Свойство для иконки

        public HistoryItem(string description, Action undoAction, Action redoAction, ImageSource icon = null)
        {
            ActionDescription = description;
            UndoAction = undoAction;
            RedoAction = redoAction;
            ActionIcon = icon; // Присваиваем иконку
        }
    }
}
