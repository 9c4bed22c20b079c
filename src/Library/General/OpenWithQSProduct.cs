/*
 * Opens a file in one of three installed products. It reads the product's executable path from a
 * PATH value under a LocalMachine registry key chosen by PRODUCT_TYPE, then starts that executable
 * with the file as its argument. Static helpers map a product type to its registry key and display
 * name. An instance keeps only the product type and looks the path up again on each OpenFile call.
 * A type with no mapping yields an empty key and name, so it has no path and cannot be opened.
 */
using System;
using Microsoft.Win32;
using System.Diagnostics;
using SyneRio.Library.General.Enums;

namespace SyneRio.Library.General
{
    public class OpenWithQSProduct
    {
        private PRODUCT_TYPE _product_type;

        private const string PRODUCT_REG_PREFIX = "SOFTWARE\\Obnozo\\";

        private const string PATH_KEY = "PATH";

        private static string GetProductRegKey(PRODUCT_TYPE product_type)
        {
            string key = "";
            // A product type with no case here leaves the key empty, and GetProductPath treats
            // that as no product.
            switch (product_type)
            {
                case PRODUCT_TYPE.QSRecorder:
                    key = "SOFTWARE\\Obnozo\\QSR";
                    break;
                case PRODUCT_TYPE.QSPlayer:
                    key = "SOFTWARE\\Obnozo\\QSP";
                    break;
                case PRODUCT_TYPE.QSViewer:
                    key = "SOFTWARE\\Obnozo\\QSViewer";
                    break; 
            }

            return key;
        }

        public static bool ProductHasPath(PRODUCT_TYPE product_type)
        {
            // This reads the registry on every call; a null or an empty path both count as absent.
            return !String.IsNullOrEmpty(OpenWithQSProduct.GetProductPath(product_type));
        }


        private static string GetProductPath(PRODUCT_TYPE product_type)
        {
            string path = "";
            string key = GetProductRegKey(product_type);

            if (key != "")
            {
                // Opened for reading only; a product that is not installed has no key, and a missing
                // PATH value returns null.
                RegistryKey rk   = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(key);
                try
                {
                    // A missing key leaves rk null, so GetValue throws and the catch keeps "". A
                    // non-string value fails the cast and also keeps "". A missing PATH value sets
                    // path to null. Callers therefore test with IsNullOrEmpty.
                    path = (string)rk.GetValue(PATH_KEY);
                }
                catch
                {}
                // Only a key that was actually opened is closed.
                if (rk != null)
                    rk.Close();
            }

            return path;

        }

        /// <summary>
        /// An unmapped product type returns an empty name.
        /// </summary>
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
            bool st = false;
            string path = OpenWithQSProduct.GetProductPath(_product_type);

            // With no registered path, nothing is started and the method returns false.
            if (!String.IsNullOrEmpty(path))
            {
                ProcessStartInfo psi = new ProcessStartInfo();
                psi.FileName = path;
                // Quoted, so a path with spaces reaches the product as one argument.
                psi.Arguments = "\"" + filename + "\"";
                // Exceptions from Process.Start, such as a registered path that no longer exists,
                // are not caught here and reach the caller.
                psi.UseShellExecute = true;

                Process.Start(psi);
                
                // True means the start call returned, not that the product has opened the file.
                st = true;
            }

            return st;
        }


    }
}
