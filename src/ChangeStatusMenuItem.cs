/*
 * Builds a "Set Status" menu item with three children, Unlocked, Locked and Complete. A click on
 * any child is turned into a single MenuClicked event carrying a status number, so a listener
 * handles one integer instead of three click handlers.
 */
using System;
using System.Windows.Forms;

namespace SyneRio
{
    class ChangeStatusMenuItem : MenuItem
    {
        /// <summary>
        /// The int passed is 0 for Unlocked, 1 for Locked and 2 for Complete; those numbers are
        /// fixed in the click handlers below.
        /// </summary>
        public delegate void DelegateStatusMenuClicked(int status);

        public event DelegateStatusMenuClicked MenuClicked;

        public ChangeStatusMenuItem()
        {
            Text = "Set Status";
            MenuItem unlocked_item = new MenuItem("Unlocked");
            MenuItems.Add(unlocked_item);
            unlocked_item.Click += new EventHandler(unlocked_Click);

            MenuItem locked_item = new MenuItem("Locked");
            MenuItems.Add(locked_item);
            locked_item.Click += new EventHandler(locked_Click);

            MenuItem complete_item = new MenuItem("Complete");
            MenuItems.Add(complete_item);
            complete_item.Click += new EventHandler(complete_Click);
        }

        void complete_Click(object sender, EventArgs e)
        {
            SendStatus(2);
        }

        void locked_Click(object sender, EventArgs e)
        {
            SendStatus(1);
        }

        void unlocked_Click(object sender, EventArgs e)
        {
            SendStatus(0);
        }

        /// <summary>
        /// With no subscriber the click is dropped without error; otherwise subscribers are called
        /// synchronously inside the click handler.
        /// </summary>
        private void SendStatus(int status)
        {
            if (MenuClicked != null)
            {
                MenuClicked(status);
            }
        }
    }
}
