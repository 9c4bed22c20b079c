/*
 * Builds an "Open With" submenu holding one child per product type, with the product stored in
 * each child's Tag. Clicking a child raises MenuClicked with that product. EnableMenu must run
 * before the menu is shown to match it to the current drag.
 */
using System;
using System.Windows.Forms;
using SyneRio.Library.General;
using Enums = SyneRio.Library.General.Enums;
using SyneRio.Library;
using SyneRio.Library.Search;

namespace SyneRio.Components
{
    class OpenWithMenuItem : System.Windows.Forms.MenuItem
    {

        public OpenWithMenuItem()
            : base()
        {
            this.Text = "Open With";

            // Casts the integers 0, 1 and 2 to PRODUCT_TYPE, so the children are the first three
            // enum values in numeric order.
            for (int i = 0; i < 3;++i)
            {
                Enums.PRODUCT_TYPE prod = (Enums.PRODUCT_TYPE)i;

                MenuItem menu_item = new MenuItem(OpenWithQSProduct.GetProductName(prod));
                this.MenuItems.Add(menu_item);
                menu_item.Tag = prod;
                menu_item.Click += new EventHandler(open_with_Click);
            }
        }

        /// <summary>
        /// Any failure reading the Tag is swallowed, and the click then raises nothing.
        /// </summary>
        void open_with_Click(object sender, EventArgs e)
        {
            try
            {
                Enums.PRODUCT_TYPE product_type = (Enums.PRODUCT_TYPE)((MenuItem)sender).Tag;
                SendProduct(product_type);
            }
            catch { }
        }

        private void SendProduct(Enums.PRODUCT_TYPE product_type)
        {
            if (this.MenuClicked != null)
            {
                MenuClicked.Invoke(product_type);
            }
        }

        public event DelegateOpenWithMenuClicked MenuClicked;

        public delegate void DelegateOpenWithMenuClicked(Enums.PRODUCT_TYPE product_type);

        /// <summary>
        /// A null drag object throws inside the try and is swallowed, leaving every Enabled state
        /// as it was before the call.
        /// </summary>
        public void EnableMenu(SearchListDragObject dragged)
        {
            try
            {
                // If more than one file is Dragged the menu is not available to the user
                this.Enabled = (dragged.Filenames.Length == 1);

                // Each submenu is enabled only if its product has a path
                foreach (MenuItem m in this.MenuItems)
                {
                    Enums.PRODUCT_TYPE prod_type = (Enums.PRODUCT_TYPE)m.Tag;
                    m.Enabled = OpenWithQSProduct.ProductHasPath(prod_type);
                }
            }
            catch { }
        }


    }
}
