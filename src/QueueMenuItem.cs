/*
 * Builds a nested Windows Forms menu that mirrors a QueueTreeNode tree and reports which node the
 * user picks. The constructor stores the root and calls Reload. Reload clears the items and
 * recursively adds, at each level, a "Choose this path" entry tagged with that level's node,
 * followed by one submenu per child. Clicking a tagged entry stores its node in SelectedNode and
 * raises MenuClicked. EnableDragNode walks every item and sets each tagged entry's Enabled flag
 * from whether its node accepts the dragged object.
 */
using System;
using System.Windows.Forms;

namespace SyneRio
{
    public class QueueMenuItem : MenuItem
    {
        /// <summary>
        /// Kept so that Reload can rebuild the whole menu from the same tree.
        /// </summary>
        private QueueTreeNode _root;        // корень, от которого строим меню
        private QueueTreeNode _selected_node; // выбранный пользователем node

        public QueueTreeNode SelectedNode
        {
            get { return _selected_node; }
        }

        public delegate void DelegateQueueMenuClicked(QueueTreeNode node);
        public event DelegateQueueMenuClicked MenuClicked;

        // установить свойство enabled=true для тех пунктов меню, на которые можно записать пациентов для Ticket'ов для драг_энд_дропа
        public void EnableDragNode(SearchListDragObject dragged)
        {
            // Only direct children are visited here; EnableSubMenus recurses into deeper levels.
            foreach (MenuItem m in this.MenuItems)
            {
                EnableSubMenus(m, dragged);
            }
        }

        // проверяем нужно ли включить этот конкретный пункт меню
        private void EnableSubMenus(MenuItem menu, SearchListDragObject dragged)
        {
            foreach (MenuItem m in menu.MenuItems)
            {
                // Children are handled before this item, so a failure on this item does not stop
                // its subtree.
                EnableSubMenus(m, dragged);
            }

            // An exception here, such as a Tag that is not a QueueTreeNode or a throwing
            // EnableDrag, is swallowed and the item keeps its previous Enabled state.
            try
            {
                // Only "Choose this path" entries carry a Tag; submenu headers are untagged and
                // are left unchanged.
                if (menu.Tag != null)
                {
                    QueueTreeNode node = (QueueTreeNode)menu.Tag;
                    menu.Enabled = node.EnableDrag(dragged);
                }
            }
            catch { }
        }

        // перегрузить меню с учетом внесенных изменений
        public void Reload()
        {
            // Clearing first keeps repeated reloads from stacking duplicate entries.
            this.MenuItems.Clear();
            PopulateMenu(this, _root);
        }

        public QueueMenuItem(QueueTreeNode root)
        {
            _root = root;
            this.Text = _root.Text;
            Reload();
        }

        /// <summary>
        /// Example: a root with children A and B, where B has child C, gives [Choose this
        /// path(root), A → [Choose this path(A)], B → [Choose this path(B), C → [Choose this
        /// path(C)]]].
        /// </summary>
        private void PopulateMenu(MenuItem menu_parent, QueueTreeNode node_parent) // menu parent
        {
            // путь который надо отобразить
            MenuItem path = new MenuItem();
            path.Text = @"Choose this path"; // Main path
            path.Tag = node_parent;
            path.Click += new System.EventHandler(new_item_Click);
            menu_parent.MenuItems.Add(path);
            MenuItem child;
            
            foreach (QueueTreeNode node in node_parent.Nodes)
            {
                child = new MenuItem();
                child.Text = node.Text; //сформировать текст пункта меню
                menu_parent.MenuItems.Add(child);
                PopulateMenu(child, node);
            }
        }

        private void new_item_Click(object sender, EventArgs e)
        {
            try
            {
                // The handler is attached only to tagged path entries, so the Tag holds the node
                // for that level.
                _selected_node = (QueueTreeNode)((MenuItem)sender).Tag;
                // The event is raised only when there is at least one subscriber.
                if(MenuClicked != null)
                {
                    MenuClicked(_selected_node);
                }
            }
            catch
            { }
        }

    }
}
