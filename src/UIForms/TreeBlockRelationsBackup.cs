using Constructor.TreeItems;

namespace Constructor.UIForms
{
    // Дополнительный класс для истории действий в окне "Идентификаторы-устройства"
    public class TreeBlockRelationsBackup
    {
        // Что перетаскивали
        public BaseTreeViewItemClass TargetBlock { get; set; }

        // Из какого блока перемещали
        public BaseTreeViewItemClass ParentNode { get; set; }

        // Позиция в блоке до перемещения
        public int OldVisualIndex { get; set; }

        /// <summary>
        /// Each pair is a device and the object it was bound to, in binding order, so restore can
        /// replay them in sequence.
        /// </summary>
        private System.Collections.Generic.List<(BaseDevContextClass device, object oldParent)> _deviceRelations =
            new System.Collections.Generic.List<(BaseDevContextClass device, object oldParent)>();
        // Последовательность привязки для каждого устройства
        public System.Collections.Generic.List<(BaseDevContextClass device, object oldParent)> DeviceRelations
        {
            get { return _deviceRelations; }
            set { _deviceRelations = value; }
        }
    }
}
