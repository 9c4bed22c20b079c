/*
 * Mirrors a QueueTreeNode tree as nested menus. Each level starts with a "Choose this path" item
 * tagged with that level's node, followed by one submenu per child node. Clicking a tagged item
 * records the node in SelectedNode and raises MenuClicked. EnableDragNode walks the same tree to
 * grey out nodes that refuse the current drag.
 */
using System;
using System.Windows.Forms;
using SyneRio.Library.General;
using SyneRio.Library.Queue;
using SyneRio.Library.Search;

namespace SyneRio.Components
{
    public class QueueMenuItem : System.Windows.Forms.MenuItem
    {
        
        /// <summary>
        /// Tree the menus are built from. It is kept so that Reload can rebuild from it after nodes
        /// change.
        /// </summary>
        QueueTreeNode _root;
        /// <summary>
        /// Null until the first successful click.
        /// </summary>
        QueueTreeNode _selected_node;

            public QueueTreeNode SelectedNode
            {
                get { return _selected_node; }
            }

        public event DelegateQueueMenuClicked MenuClicked;

        public delegate void DelegateQueueMenuClicked(QueueTreeNode node);



        public void EnableDragNode(SearchListDragObject dragged)
        {
            foreach (MenuItem m in this.MenuItems)
            {
                EnableSubMenus(m, dragged);
            }
        }


        /// <summary>
        /// Recurses into children first, then handles this item. Only tagged "Choose this path"
        /// items change state; untagged submenu headers stay enabled. Errors from EnableDrag are
        /// swallowed per item, so one failing node does not stop the rest.
        /// </summary>
        private void EnableSubMenus(MenuItem menu, SearchListDragObject dragged)
        {
            foreach(MenuItem m in menu.MenuItems)
            {
                EnableSubMenus(m, dragged);
            }
            try
            {
                if (menu.Tag != null)
                {
                    QueueTreeNode node = (QueueTreeNode)menu.Tag;
                    menu.Enabled = node.EnableDrag(dragged);
                }
            }catch{}
        }

        /// <summary>
        /// Clears and rebuilds the whole menu, dropping the old items together with their click
        /// handlers.
        /// </summary>
        public void Reload()
        {
            this.MenuItems.Clear();
            PopulateMenu(this, _root);
        }

        /// <summary>
        /// Reads root.Text right away, so a null root throws here.
        /// </summary>
        public QueueMenuItem(QueueTreeNode root)
            : base()
        {
            _root = root;
            this.Text = _root.Text;
            Reload();
        }

        /// <summary>
        /// For a root with children A and B, the result is: Choose this path (root), A › [Choose
        /// this path (A), …], then B › [Choose this path (B), …].
        /// </summary>
        private void PopulateMenu(MenuItem menu_parent, QueueTreeNode node_parent)
        {
            MenuItem mi_all_nodes = new MenuItem();
            mi_all_nodes.Text = "Choose this path";
            mi_all_nodes.Tag = node_parent;
            mi_all_nodes.Click += new EventHandler(new_item_Click);
            menu_parent.MenuItems.Add(mi_all_nodes);

            foreach (QueueTreeNode node in node_parent.Nodes)
            {
                MenuItem mi_child = new MenuItem();
                mi_child.Text = node.Text;
                menu_parent.MenuItems.Add(mi_child);
                PopulateMenu(mi_child, node);
            }
        }

        /// <summary>
        /// The sender's Tag is the node its level was built for. A failed cast leaves SelectedNode
        /// unchanged and raises nothing.
        /// </summary>
        private void new_item_Click(object sender, EventArgs e)
        {
            try
            {
                _selected_node = (QueueTreeNode)((MenuItem)sender).Tag;
                if (MenuClicked != null)
                {
                    MenuClicked.Invoke(_selected_node);
                }
            }
            catch { }
        }

    }
}
