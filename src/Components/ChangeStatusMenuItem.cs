/*
 * Builds a "Set Status" submenu with three child items (Unlocked, Locked, Complete). Each click
 * turns into the matching FILE_STATUS value cast to int and is raised through MenuClicked. The
 * menu changes no status itself; a subscriber decides what to do with the number.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using SyneRio.Library.File.Enums;

namespace SyneRio.Components
{
    class ChangeStatusMenuItem : System.Windows.Forms.MenuItem
    {

        public ChangeStatusMenuItem()
            : base()
        {
            this.Text = "Set Status";

            MenuItem unlocked = new MenuItem("Unlocked");
            this.MenuItems.Add(unlocked);
            unlocked.Click += new EventHandler(unlocked_Click);

            MenuItem locked = new MenuItem("Locked");
            this.MenuItems.Add(locked);
            locked.Click += new EventHandler(locked_Click);

            MenuItem complete = new MenuItem("Complete");
            this.MenuItems.Add(complete);
            complete.Click += new EventHandler(complete_Click);
        }

        void complete_Click(object sender, EventArgs e)
        {
            SendStatus((int)FILE_STATUS.COMPLETE);
        }

        void locked_Click(object sender, EventArgs e)
        {
            SendStatus((int)FILE_STATUS.LOCKED);
        }

        private void unlocked_Click(object sender, EventArgs e)
        {
            SendStatus((int)FILE_STATUS.UNLOCKED);
        }

        /// <summary>
        /// All three click handlers funnel into this method. With no subscriber attached, the click
        /// is silently dropped.
        /// </summary>
        private void SendStatus(int status)
        {
            if (MenuClicked != null)
            {
                MenuClicked.Invoke(status);
            }
        }


        public event DelegateStatusMenuClicked MenuClicked;

        public delegate void DelegateStatusMenuClicked(int status);


    }
}
