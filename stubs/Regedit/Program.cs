// Stand-in for Windows' regedit.exe, which is not on this machine: "/e file HKEY_LOCAL_MACHINE\branch"
// exports the branch with its subkeys to the .reg text format, and "/s file" imports such a file into
// the registry. Only string and DWORD values, the two kinds the program stores, are written and read.
using System;
using System.IO;
using System.Text;
using Microsoft.Win32;

namespace RegeditStandIn
{
    static class Program
    {
        const string HEADER = "Windows Registry Editor Version 5.00";
        const string HKLM = "HKEY_LOCAL_MACHINE\\";

        static int Main(string[] args)
        {
            if (args.Length >= 3 && args[0] == "/e")
            {
                StringBuilder text = new StringBuilder(HEADER + "\r\n\r\n");
                // Only HKEY_LOCAL_MACHINE branches work here; regedit.exe also exports other
                // hives, and the whole registry when no key is given.
                string branch = args[2].Substring(HKLM.Length);
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(branch))
                {
                    if (key != null)
                    {
                        Export(key, HKLM + branch, text);
                    }
                }
                // Written with the UTF-8 default of WriteAllText; regedit.exe writes this format
                // as UTF-16.
                File.WriteAllText(args[1], text.ToString());
                return 0;
            }
            if (args.Length >= 2 && args[0] == "/s")
            {
                Import(File.ReadAllLines(args[1]));
                return 0;
            }
            Console.Error.WriteLine("usage: regedit /e file HKEY_LOCAL_MACHINE\\branch | regedit /s file");
            return 1;
        }

        static void Export(RegistryKey key, string name, StringBuilder text)
        {
            text.Append("[" + name + "]\r\n");
            foreach (string value_name in key.GetValueNames())
            {
                object value = key.GetValue(value_name);
                string data = value is int ? "dword:" + ((int)value).ToString("x8") : "\"" + Escape(value.ToString()) + "\"";
                // The default value, whose name is empty, comes out as ""= here; regedit.exe
                // writes it as @=, which Import skips.
                text.Append("\"" + Escape(value_name) + "\"=" + data + "\r\n");
            }
            text.Append("\r\n");
            foreach (string sub_name in key.GetSubKeyNames())
            {
                using (RegistryKey sub = key.OpenSubKey(sub_name))
                {
                    Export(sub, name + "\\" + sub_name, text);
                }
            }
        }

        static void Import(string[] lines)
        {
            RegistryKey key = null;
            foreach (string raw in lines)
            {
                string line = raw.Trim();
                // A [-key] line is not acted on here; regedit.exe deletes that key.
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    if (key != null)
                    {
                        key.Close();
                    }
                    string name = line.Substring(1, line.Length - 2);
                    key = name.StartsWith(HKLM) ? Registry.LocalMachine.CreateSubKey(name.Substring(HKLM.Length)) : null;
                }
                else if (key != null && line.StartsWith("\""))
                {
                    int name_end = ClosingQuote(line, 1);
                    string value_name = Unescape(line.Substring(1, name_end - 1));
                    string data = line.Substring(name_end + 2);
                    if (data.StartsWith("dword:"))
                    {
                        key.SetValue(value_name, Convert.ToInt32(data.Substring(6), 16));
                    }
                    else
                    {
                        key.SetValue(value_name, Unescape(data.Substring(1, ClosingQuote(data, 1) - 1)));
                    }
                }
            }
            if (key != null)
            {
                key.Close();
            }
        }

        static int ClosingQuote(string text, int start)
        {
            for (int i = start; i < text.Length; i++)
            {
                if (text[i] == '\\')
                {
                    i++;
                }
                else if (text[i] == '"')
                {
                    return i;
                }
            }
            return text.Length;
        }

        static string Escape(string text)
        {
            return text.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }

        static string Unescape(string text)
        {
            StringBuilder result = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '\\' && i + 1 < text.Length)
                {
                    i++;
                }
                result.Append(text[i]);
            }
            return result.ToString();
        }
    }
}
