/*
 * Looks up where a product is installed by reading the PATH value under its key in the local
 * machine registry, and starts that program on a file. Static helpers map each enum member to a
 * key suffix and to a display name. An instance holds one product type, and OpenFile looks up the
 * path again on every call, so an install or removal between calls is picked up.
 */
using System.Diagnostics;
using Microsoft.Win32;

namespace SyneRio
{
    public class OpenWithQSProduct
    {
        private const string PRODUCT_REG_PREFIX = @"SOFTWARE\Obnozo\";
        private const string PATH_KEY = "PATH";

        /// <summary>
        /// MAX_PRODUCT_NAME has no key suffix and no display name, so it resolves to the bare
        /// prefix key and to an empty name.
        /// </summary>
        public enum PRODUCT_TYPE
        {
            QSRecorder,
            QSPlayer,
            QSViewer,
            MAX_PRODUCT_NAME
        }
        private PRODUCT_TYPE _product_type;

        private static string GetProductRegKey(PRODUCT_TYPE product_type)
        {
            string reg_key_suffix = "";
            // QSPlayer, for example, maps to the prefix followed by QSP; an unmatched value leaves
            // the suffix empty.
            switch (product_type)
            {
                case PRODUCT_TYPE.QSRecorder:
                    reg_key_suffix = "QSR";
                    break;
                case PRODUCT_TYPE.QSPlayer:
                    reg_key_suffix = "QSP";
                    break;
                case PRODUCT_TYPE.QSViewer:
                    reg_key_suffix = "QSViewer";
                    break;
            }
            return PRODUCT_REG_PREFIX + reg_key_suffix;
        }

        /// <summary>
        /// True only when a non-empty PATH string was read, so a missing key, a missing value or a
        /// non-string value each count as not installed.
        /// </summary>
        public static bool ProductHasPath(PRODUCT_TYPE product_type)
        {
            string path =  GetProductPath(product_type);
            return string.IsNullOrEmpty(path) == false;
        }

        private static string GetProductPath(PRODUCT_TYPE product_type)
        {
            string path = "";
            string reg_key_name = GetProductRegKey(product_type);
            // Always true because the prefix is never empty, so the key is always opened.
            if (reg_key_name != "")
            {
                // Opened for reading only; a product that is not installed has no key.
                RegistryKey reg_key = Registry.LocalMachine.OpenSubKey(reg_key_name);
                // With a missing key, OpenSubKey returns null and GetValue throws, and the cast
                // also throws on a non-string value; the empty catch turns both into an empty
                // path. A missing value yields null, which callers treat the same as empty.
                try
                {
                    path = (string)reg_key.GetValue(PATH_KEY);
                }
                catch
                {
                }
                if (reg_key != null)
                    reg_key.Close();
            }

            return path;
        }

        public static string GetProductName(PRODUCT_TYPE product_type)
        {
            string product_name = "";
            switch (product_type)
            {
                case PRODUCT_TYPE.QSRecorder:
                    product_name = "Obnozo Recorder";
                    break;
                case PRODUCT_TYPE.QSPlayer:
                    product_name = "Obnozo Player";
                    break;
                case PRODUCT_TYPE.QSViewer:
                    product_name = "Obnozo Viewer";
                    break;
            }

            return product_name;
        }


        public OpenWithQSProduct(PRODUCT_TYPE product_type)
        {
            _product_type = product_type;
        }


        public bool OpenFile(string filename)
        {
            bool file_opened = false;
            string path = GetProductPath(_product_type);
            if (string.IsNullOrEmpty(path) == false)
            {
                ProcessStartInfo start = new ProcessStartInfo();
                start.FileName = path;
                // Quoted, so a path containing spaces arrives as one argument.
                start.Arguments = "\"" + filename + "\"";
                // With shell execution on, the path is started through the Windows shell; an
                // exception from Process.Start is not caught here and reaches the caller instead
                // of producing false.
                start.UseShellExecute = true;
                Process.Start(start);

                file_opened = true;
            }

            return file_opened;
        }

    }
}
