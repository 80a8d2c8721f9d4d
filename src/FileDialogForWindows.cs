/*
 * Shows the native Windows open and save dialogs through the comdlg32 calls and returns the chosen
 * path, or null when the dialog returns false. Each public method fills one DialogConfig, builds a
 * filter string from bare extensions, and sets a 256-character name buffer and an owner window. It
 * then reads the name back from the same object once the native call has written into it. Save
 * names are cleaned by GetValidFileName before they go into the buffer.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;

namespace SolraDor
{
    public static class FileDialogForWindows
    {
        #region win api
        [DllImport("user32.dll")] private static extern IntPtr GetForegroundWindow();
        /// <summary>
        /// The config is a class passed [In, Out], so the native call writes the selected name back
        /// into the same managed object that the caller reads afterwards.
        /// </summary>
        [DllImport("Comdlg32.dll", CharSet = CharSet.Auto, SetLastError = true, ThrowOnUnmappableChar = true)]
        private static extern bool GetOpenFileName([In, Out] DialogConfig dialog);
        [DllImport("Comdlg32.dll", CharSet = CharSet.Auto, SetLastError = true, ThrowOnUnmappableChar = true)]
        private static extern bool GetSaveFileName([In, Out] DialogConfig dialog);

        /// <summary>
        /// https://msdn.microsoft.com/en-us/library/windows/desktop/ms646839(v=vs.85).aspx
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public class DialogConfig
        {
            /// <summary>
            /// Must hold the marshalled size of this object before any call. Sequential layout maps
            /// each field onto the native structure by position, so the field order must stay as it
            /// is.
            /// </summary>
            public int structSize = 0;
            public IntPtr dlgOwner = IntPtr.Zero;
            public IntPtr instance = IntPtr.Zero;

            public String filter = null;
            public String customFilter = null;
            public int maxCustFilter = 0;
            public int filterIndex = 0;

            public String file = null;
            public int maxFile = 0;

            public String fileTitle = null;
            public int maxFileTitle = 0;

            public String initialDir = null;

            public String title = null;

            public int flags = 0;
            public short fileOffset = 0;
            public short fileExtension = 0;

            public String defExt = null;

            public IntPtr custData = IntPtr.Zero;
            public IntPtr hook = IntPtr.Zero;

            public String templateName = null;
            public IntPtr reservedPtr = IntPtr.Zero;
            public int reservedInt = 0;
            public int flagsEx = 0;
        }
        #endregion
        /// <summary>
        /// Extensions are given without the dot, e.g. "json" becomes "*.json". All of them share
        /// one filter entry, so the dialog lists them together.
        /// </summary>
        public static string OpenFileDialog(string title, params string[] extensions)
        {
            var ofn = new DialogConfig();
            ofn.structSize = Marshal.SizeOf(ofn);

            ofn.filter = OpenFileFilter(extensions.Select(ext => "*." + ext).ToArray());

            ofn.filterIndex = 1;

            // 256 null characters give the dialog room for a path of up to 256 characters,
            // terminator included.
            ofn.file = new string(new char[256]); // 存放返回的文件名的缓冲区
            ofn.maxFile = ofn.file.Length;

            ofn.fileTitle = new string(new char[64]); // 存放返回的文件名的缓冲区
            ofn.maxFileTitle = ofn.fileTitle.Length;

            ofn.initialDir = Application.dataPath;//默认路径

            ofn.title = title;//窗口名

            ofn.flags = 0x00080000 | 0x00001000 | 0x00000800 | 0x00000200 | 0x00000008;

            ofn.dlgOwner = GetForegroundWindow();

            bool result = GetOpenFileName(ofn);
            // A false result means the dialog closed without a choice or the call failed; both
            // give null.
            if (!result)
                return null;
            return ofn.file;
        }

        /// <summary>
        /// Each extension gets its own filter entry here, and the first one also becomes the
        /// default extension, so extensions needs at least one item.
        /// </summary>
        public static string SaveFileDialog(string title, string directory, string defaultName, params string[] extensions)
        {
            var ofn = new DialogConfig();
            ofn.structSize = Marshal.SizeOf(ofn);

            ofn.filter = SaveFileFilter(extensions.Select(ext => "*." + ext).ToArray());

            ofn.filterIndex = 1;

            // 防止文件名怪异
            defaultName = GetValidFileName(defaultName);

            // The cleaned name, padded with nulls, both prefills the name box and serves as the
            // 256-character output buffer.
            ofn.file = defaultName.PadRight(256, '\0'); // 存放返回的文件名的缓冲区
            ofn.maxFile = 256;

            ofn.fileTitle = new string(new char[64]); // 存放返回的文件名的缓冲区
            ofn.maxFileTitle = ofn.fileTitle.Length;

            ofn.initialDir = System.IO.Path.GetDirectoryName(directory);//默认路径

            ofn.title = title;//窗口名

            ofn.flags = 0x00080000 | 0x00001000 | 0x00000800 | 0x00000200 | 0x00000008;

            // The dialog appends this extension when a typed name has none.
            ofn.defExt = extensions[0] ?? ""; // 显示文件的类型

            ofn.dlgOwner = GetForegroundWindow();

            bool result = GetSaveFileName(ofn);
            if (!result)
                return null;
            return ofn.file;
        }

        //格式:(*.xlsx,*.xls) \0*.xlsx;*.xls\0
        static string OpenFileFilter(params string[] filters)
        {
            // Builds a single description-and-pattern pair, joining patterns with commas in the
            // label and semicolons in the list, e.g. {"*.json","*.txt"} gives "(*.json,*.txt)
            // \0*.json;*.txt\0".
            var data = new StringBuilder();

            data.Append("(");
            for (var i = 0; i < filters.Length; i++)
            {
                var filter = i == filters.Length - 1 ? filters[i] : filters[i] + ",";
                data.Append(filter);
            }

            data.Append(") \0");

            for (var i = 0; i < filters.Length; i++)
            {
                var filter = i == filters.Length - 1 ? filters[i] : filters[i] + ";";
                data.Append(filter);
            }

            data.Append("\0");

            return data.ToString();
        }

        //格式:(*.xlsx) \0*.xlsx;\0(*.xls) \0*.xls\0
        static string SaveFileFilter(params string[] filters)
        {
            // Builds one pair per pattern, so each extension is a separate type choice, e.g.
            // {"*.json","*.txt"} gives "(*.json) \0*.json;\0(*.txt) \0*.txt\0".
            var data = new StringBuilder();

            for (var i = 0; i < filters.Length; i++)
            {
                var filter = filters[i];

                var result = i == filters.Length - 1 ? $"({filter}) \0{filter}\0" : $"({filter}) \0{filter};\0";
                data.Append(result);
            }

            return data.ToString();
        }
        /// <summary>
        /// Drops each character the platform forbids in file names instead of replacing it, e.g.
        /// "show:1/2" becomes "show12".
        /// </summary>
        private static string GetValidFileName(string fileName)
        {
            var invalidFileNameChars = System.IO.Path.GetInvalidFileNameChars();
            var sanitized = new StringBuilder();
            foreach (char c in fileName.Where(c => !invalidFileNameChars.Contains(c)))
            {
                sanitized.Append(c);
            }
            return sanitized.ToString();
        }
    }
}
