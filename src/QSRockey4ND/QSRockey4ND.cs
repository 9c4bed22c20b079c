using System;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;

using System.Windows.Forms;

using QSRockeyInternals;



namespace QSRockey4ND {
    internal class QSRockey4ND {

        /// <summary>
        /// Each product's licence data starts at its own offset, 100 bytes after the previous one.
        /// </summary>
        private enum ROCKEY_LICENCE_INDEX { ROCK_QSR = 0, ROCK_QSP = 100, ROCK_OMINA = 200, ROCK_MANAGER = 300 };
        /// <summary>
        /// Values start at 1 and follow declaration order, so WEB_PRODUCT_Omina_full is 11.
        /// Inserting a member renumbers every later one.
        /// </summary>
        private enum WEB_PRODUCT_TYPES {
            WEB_PRODUCT_QSP = 1,
            WEB_PRODUCT_QSR ,
            WEB_PRODUCT_QSTutor ,
            WEB_PRODUCT_QSP_Maint ,
            WEB_PRODUCT_QSR_Maint ,
            WEB_PRODUCT_QSTutor_Maint ,
            WEB_PRODUCT_TEST ,
            WEB_PRODUCT_QSPDeluxe ,
            WEB_PRODUCT_QSPDeluxeMaint ,
            WEB_PRODUCT_SpanTel ,
            WEB_PRODUCT_Omina_full ,
            WEB_PRODUCT_QSR_ANNUAL_LEASE,
            WEB_PRODUCT_QSR_MONTHLY_LEASE,
            WEB_PRODUCT_QSP_ANNUAL_LEASE,
            WEB_PRODUCT_QSP_MONTHLY_LEASE,
            WEB_PRODUCT_Omina_ANNUAL_LEASE,
            WEB_PRODUCT_Omina_MONTHLY_LEASE,
            WEB_PRODUCT_Manager_MONTHLY_LEASE,
        };

        #region Private Constants
        private const ushort pass1 = 0x0000;  //Can be any value you desire, as long
                                              //as you use the same value as your Vendor Code Generator
        private const ushort pass2 = 0x0000;  //Same rule as with passwd1 password
        private const ushort pass3 = 0x0000;  //Same rule as with passwd1 password
        private const ushort pass4 = 0x0000;  //Same rule as with passwd1 password
        #endregion

        static private ArrayList _detected_rockeys = new ArrayList();
        static public int NumRockeys { get { return _detected_rockeys.Count; } }
        static public QSRockey4ND GetRockey(int index) {
            QSRockey4ND result = null;
            // An out-of-range index gives null rather than throwing.
            if (index >= 0 && index < NumRockeys) result = (QSRockey4ND)_detected_rockeys[index];
            return result;
        }

        static public bool LoadRockeys() {
            // Clearing first means repeated calls rescan rather than add duplicates.
            _detected_rockeys.Clear();
            //Allocate a buffer that can be used with our API.  The buffer must be at least 1000 bytes.
            byte[] buffer = new byte[1000];
            try {
                //Assign our passwords.  These can be any value that you desire, but they must match 
                //the values that you passed to your Rockey Vendor Code Generator.
                ushort passwd1 = pass1;
                ushort passwd2 = pass2;
                ushort passwd3 = pass3;
                ushort passwd4 = pass4;
                uint dummy = 0;
                uint hid = 0;
                ushort handle = 0;

                //Find any attached Rockey dongles that use our passwords.
                //hid will contain the unique HID for the activated Rockey if it's found.
                //handle will contain the handle that will be needed by all subsequent Rockey calls.
                Ry4ErrCode rv = Rockey4NDInternals.CallRockey(Ry4Cmd.RY_FIND, ref handle, ref hid, ref dummy,
                    ref passwd1, ref passwd2, ref passwd3, ref passwd4, buffer);
                // RY_FIND_NEXT continues from the state left in handle and hid by RY_FIND, so it
                // only runs after a successful first find.
                if (rv == Ry4ErrCode.ERR_SUCCESS) {
                    // no error so we have a rockey
                    _detected_rockeys.Add(new QSRockey4ND(hid));
                    // now see if there's another
                    do {
                        rv = Rockey4NDInternals.CallRockey(Ry4Cmd.RY_FIND_NEXT, ref handle, ref hid, ref dummy,
                            ref passwd1, ref passwd2, ref passwd3, ref passwd4, buffer);
                        if (rv == Ry4ErrCode.ERR_SUCCESS) {
                            _detected_rockeys.Add(new QSRockey4ND(hid));
                        }
                    } while (rv == Ry4ErrCode.ERR_SUCCESS);
                }
            } catch (Exception ex) {
                // An exception is shown to the user, and the keys found before it are still kept
                // and counted.
                MessageBox.Show(ex.Message);
            }
            // True means at least one key was found, not that any key was opened.
            return (NumRockeys > 0);
        }

        /// <summary>
        /// Set by Open through ref and reused by ReadData and Close, so Close must run on the same
        /// instance that was opened.
        /// </summary>
        ushort _handle;
        uint _hid;
        public uint HID { get { return _hid; } }

        public QSRockey4ND(uint hid) {
            _hid = hid;
        }
        public bool WriteData(int product, byte[] buffer, int buf_len) {
            return false;
        }

        public bool Open() {
            //Allocate a buffer that can be used with our API.  The buffer must be at least 1000 bytes.
            byte[] buffer = new byte[1000];

            //Assign our passwords.  These can be any value that you desire, but they must match 
            //the values that you used with your Rockey Programmer.
            ushort passwd1 = pass1;
            ushort passwd2 = pass2;
            ushort passwd3 = pass3;
            ushort passwd4 = pass4;
            uint hid = _hid;
            uint dummy = 0;


            //Open the Rockey using the hid returned from the Find call.
            return Rockey4NDInternals.CallRockey(Ry4Cmd.RY_OPEN, ref _handle, ref hid, ref dummy,
                    ref passwd1, ref passwd2, ref passwd3, ref passwd4, buffer) == Ry4ErrCode.ERR_SUCCESS;
        }

        public bool Close() {
            //Allocate a buffer that can be used with our API.  The buffer must be at least 1000 bytes.
            byte[] buffer = new byte[1000];

            //Assign our passwords.  These can be any value that you desire, but they must match 
            //the values that you used with your Rockey Programmer.
            ushort passwd1 = pass1;
            ushort passwd2 = pass2;
            ushort passwd3 = pass3;
            ushort passwd4 = pass4;
            uint hid = _hid;
            uint dummy = 0;


            //Close the Rockey that was opened with this handle.
            return Rockey4NDInternals.CallRockey(Ry4Cmd.RY_CLOSE, ref _handle, ref hid, ref dummy,
                    ref passwd1, ref passwd2, ref passwd3, ref passwd4, buffer) == Ry4ErrCode.ERR_SUCCESS;
        }
        public string ReadDataString(int product, int max_len) {

            //Allocate a buffer that can be used to receive your data from your Rockey.
            string result = "";
            // The buffer is exactly max_len bytes, and a negative max_len throws here.
            byte[] buffer = new byte[max_len];
            // On any read failure the result stays an empty string, so callers cannot tell a
            // failure from an empty licence.
            if (ReadData(product, ref buffer, max_len)) {
                result = Encoding.ASCII.GetString(buffer);
                // Keeps only letters, digits, spaces and hyphens. Unused trailing zero bytes are
                // dropped, so "AB-12" followed by zeros gives "AB-12".
                result = Regex.Replace(result, "[^a-z0-9 -]", "", RegexOptions.IgnoreCase);
            }
            return result;

        }
        public bool ReadData(int product, ref byte[] buffer, int buff_len) {
            ushort offset = 0;
            // Only WEB_PRODUCT_Omina_full has a storage offset, so every other product number,
            // including undefined ones, returns false without touching the key.
            WEB_PRODUCT_TYPES prod = (WEB_PRODUCT_TYPES)product;
            switch (prod) {
                case WEB_PRODUCT_TYPES.WEB_PRODUCT_Omina_full:
                    offset = (ushort)ROCKEY_LICENCE_INDEX.ROCK_OMINA;
                    break;
                default:
                    return false;
            }
            // For RY_READ the start offset goes in the first word and the length in the second, so
            // 200 and buff_len land there. A length over 65535 wraps, so 70000 becomes 4464.
            ushort _count = (ushort)offset;
            ushort _mod = (ushort)buff_len;
            ushort dummy1 = 0;
            ushort dummy2 = 0;
            uint hid = offset;
            uint dummy3 = (ushort)buff_len;

            // Uses the handle set by Open, so Open must succeed before any read.
            return Rockey4NDInternals.CallRockey(Ry4Cmd.RY_READ, ref _handle, ref hid, ref dummy3,
                  ref _count, ref _mod, ref dummy1, ref dummy2, buffer) == Ry4ErrCode.ERR_SUCCESS;
        }



    }
}
