/*
 * A tree node of context type Клапан that keeps a display name taken from the application
 * resources and a filter object, selects itself whenever its context menu opens, and can undo its
 * links to the node held in Tag and to a parent Клапан.
 */
namespace Constructor.TreeItems
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Constructor.Desk;
    using Constructor.UI;
    using Constructor.UIForms;

    public class BaseValveContextClass : BaseDevContextClass
    {
        string _basename = "";
        public string BaseName { get => this._basename; set { this._basename = value; } }
        private AddFromValveFilters _vfilter;
        public AddFromValveFilters VFilter => _vfilter;
        public BaseValveContextClass(string baseNameKey, AddFromValveFilters vfilter) : base()
        {
            _vfilter = vfilter;
            contextType = SerializeContextType.Клапан;
            // The key is looked up in the application resources, so a missing key or a value that
            // is not a string leaves BaseName null.
            BaseName = Application.Current.Resources[baseNameKey] as string;

            this.ContextMenuOpening += BaseValveContextClass_ContextMenuOpening;
        }

        private void BaseValveContextClass_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            this.IsSelected = true;
        }

        /// <summary>
        /// The node in Tag loses its ParentAccessor first, then this node leaves a Клапан parent's
        /// Items; a ParentAccessor of any other type is left set.
        /// </summary>
        public void RemoveSelf()
        {
            if (this.Tag != null)
            {
                if (this.Tag is BaseDevContextClass bdc)
                    bdc.ParentAccessor = null;
            }
            this.Tag = null;
            if (this.ParentAccessor != null)
            {
                if (this.ParentAccessor is Клапан к)
                {
                    this.ParentAccessor = null;
                    к.Items.Remove(this);
                }
            }
        }
    }
}
