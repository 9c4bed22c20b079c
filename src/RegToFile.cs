/*
 * Copies a registry branch under HKEY_CURRENT_USER to and from a .reg file by running regedit.exe
 * and waiting for it to exit. The constructor resolves the file path, putting a bare file name in
 * the application-data folder. SaveRegKeys exports the current-user branch to that file.
 * LoadRegKeys imports the file when it exists. Otherwise it exports the same branch from
 * HKEY_LOCAL_MACHINE to a temporary ".loc" file, rewrites its key headers to HKEY_CURRENT_USER,
 * writes the result to the target file and calls itself to import it.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace SyneRio
{
    class RegToFile
    {
        /// <summary>
        /// Character capacity of the buffer handed to GetShortPathName.
        /// </summary>
        private const int MAX_PATH = 255;
        private string _filename;
        private string _reg_path;

        [DllImport("kernel32", CharSet = CharSet.Auto)]
        public static extern int GetShortPathName(
            [MarshalAs(UnmanagedType.LPTStr)] string path,
            [MarshalAs(UnmanagedType.LPTStr)] System.Text.StringBuilder shortPath,
            int shortPathLength);

        /// <summary>
        /// Asks Windows for the short (8.3) form of the path, filling a buffer of MAX_PATH
        /// characters.
        /// </summary>
        private static string GetShortPath(string path)
        {
            System.Text.StringBuilder shortPath = new System.Text.StringBuilder(MAX_PATH);
            GetShortPathName(path, shortPath, MAX_PATH);
            return shortPath.ToString();
        }

    public RegToFile(string filename, string reg_path)
        {
            // GetFileName returns its input unchanged only when there is no directory part, e.g.
            // "dview.reg" matches while "C:\temp\dview.reg" does not.
            if (string.Equals(Path.GetFileName(filename), filename))
            {
                // если имя файла задано без полного пути, то выбираем папку "Application data" (C:\Documents and Settings\<user>\Application Data\)
                _filename = GetShortPath(ConsoleSettings.ApplicationDataPath) + Path.DirectorySeparatorChar + filename;
            }
            else
            {
                _filename = filename;
            }
            _reg_path = reg_path;
        }

        public bool SaveRegKeys()
        {
            bool res = true;
            // _reg_path is relative to the hive, e.g. "Software\X" becomes
            // "HKEY_CURRENT_USER\Software\X".
            string regpath = "HKEY_CURRENT_USER\\" + _reg_path;
            // для сохранения ветки надо экспортировать файл настроек
            // команды regedit.exe /e c:\temp\1.reg "HKEY_CURRENT_USER\Software\QS_LIST\QS_9TH_QUEUE\DVIEW"

            Process proc = Process.Start("regedit.exe", "/e \"" + _filename + "\" \"" + regpath + "\"");
            // Waiting ensures the export has finished before returning; the exit code is not read,
            // so true is returned whenever Process.Start does not throw.
            proc.WaitForExit();
            return res;
        }

        public bool LoadRegKeys()
        {
            // Stays false if any step throws, because the catch below swallows every exception.
            bool b = false;
            try
            {
                string regpath = "HKEY_CURRENT_USER\\" + _reg_path;
                // если существует тот же файл что будет сохранятся, то загружаем его сразу
                if (File.Exists(_filename))
                {
                    // команда: regedit.exe /s c:\temp\1.reg "HKEY_CURRENT_USER\Software\QS_LIST\QS_9TH_QUEUE\DVIEW"
                    // альтернативная команда: reg.exe import filename.reg
                    Process proc = Process.Start("regedit.exe", "/s \"" + _filename + "\" \"" + regpath + "\"");
                    proc.WaitForExit();
                    // Set after regedit exits, whatever its exit code.
                    b = true;
                }
                else
                {
                    // cохраняем в системную папку, т.к. там доступ смогут иметь все пользователи, и затем конвертируем в пользовательский
                    string regpath_loc = "HKEY_LOCAL_MACHINE\\" + _reg_path;
                    // The temporary export sits next to the target file with ".loc" appended.
                    string filename_tmp = _filename + ".loc";
                    Process proc1 = Process.Start("regedit.exe", "/e \"" + filename_tmp + "\" \"" + regpath_loc + "\"");
                    proc1.WaitForExit();
                    StreamReader sr = File.OpenText(filename_tmp);
                    string s = sr.ReadToEnd();
                    // Only section headers beginning with a bracket are rewritten, e.g.
                    // "[HKEY_LOCAL_MACHINE\Software\X]" becomes "[HKEY_CURRENT_USER\Software\X]";
                    // value lines are untouched.
                    s = s.Replace("[HKEY_LOCAL_MACHINE", "[HKEY_CURRENT_USER");
                    sr.Close();

                    StreamWriter sw = File.CreateText(_filename);
                    sw.Write(s);
                    sw.Close();
                    if (File.Exists(_filename))
                    {
                        File.Delete(filename_tmp);
                        // The file now exists, so the recursive call takes the import branch and
                        // recurses no further.
                        b = LoadRegKeys();
                    }
                }

            }
            catch
            {}
            
            return b;
        }


    }
}
