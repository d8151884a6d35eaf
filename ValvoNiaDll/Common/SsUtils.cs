/*
 * Collects WPF helpers for the application: turning a clipboard bitmap into an image,
 * shallow-copying objects through reflection, exporting a DataGrid to CSV, message boxes titled
 * with the application name, URL normalizing and a per-user application folder. It also sends a
 * one-time first-run request on an STA thread and records success with a flag file in that folder,
 * so later runs skip it. The clipboard image path relies on two header structs laid out to match
 * the Windows bitmap format, and on two marshalling helpers that copy between bytes and structs.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using ValvoNia.Common.Properties;
using SimpleBrowser;
using System.Threading.Tasks;
using System.Threading.Tasks.Schedulers;

namespace ValvoNia.Common
{
    public static class SsUtils
    {
        /// <summary>
        /// Pack 2 removes the padding after bfType, so this header marshals to 14 bytes: 2 + 4 + 2
        /// + 2 + 4.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        private struct BITMAPFILEHEADER
        {
            /// <summary>
            /// Static fields are not marshalled, so this value does not change the header size.
            /// </summary>
            public static readonly short BM = 0x4d42; // BM
            public short bfType;
            public int bfSize;
            public short bfReserved1;
            public short bfReserved2;
            public int bfOffBits;
        }

        /// <summary>
        /// Matches the 40-byte info header at the start of a DIB; with these field sizes the
        /// default sequential layout needs no padding.
        /// </summary>
        private struct BITMAPINFOHEADER
        {
            public int biSize;
            public int biWidth;
            public int biHeight;
            public short biPlanes;
            public short biBitCount;
            public int biCompression;
            public int biSizeImage;
            public int biXPelsPerMeter;
            public int biYPelsPerMeter;
            public int biClrUsed;
            public int biClrImportant;
        }

        /// <summary>
        /// Copies the first Marshal.SizeOf(T) bytes of the array into unmanaged memory and reads a
        /// T from there, so the array must be at least that long. The buffer is freed even when a
        /// step throws.
        /// </summary>
        private static T ByteArrayToStructure<T>(byte[] bytes) where T : struct
        {
            int size = 0;
            IntPtr ptr = IntPtr.Zero;

            try
            {
                size = Marshal.SizeOf(typeof(T));

                ptr = Marshal.AllocHGlobal(size);
                Marshal.Copy(bytes, 0, ptr, size);
                object obj = Marshal.PtrToStructure(ptr, typeof(T));
                return (T)obj;
            }
            finally
            {
                if (ptr != IntPtr.Zero)
                    Marshal.FreeHGlobal(ptr);
            }
        }

        /// <summary>
        /// Marshals the struct into a new unmanaged buffer of its marshalled size, then copies that
        /// buffer into a new byte array of the same length.
        /// </summary>
        private static byte[] StructureToByteArray<T>(T obj) where T : struct
        {
            int length = 0;
            IntPtr ptr = IntPtr.Zero;

            try
            {
                length = Marshal.SizeOf(typeof(T));

                ptr = Marshal.AllocHGlobal(length);

                Marshal.StructureToPtr(obj, ptr, true);
                byte[] bytes = new byte[length];
                Marshal.Copy(ptr, bytes, 0, length);

                return bytes;
            }
            finally
            {
                if (ptr != IntPtr.Zero)
                    Marshal.FreeHGlobal(ptr);
            }
        }

        /// <summary>
        /// Returns null when the clipboard has no DIB stream. Otherwise it puts a file header in
        /// front of the raw DIB so that BitmapFrame can decode it as a bitmap file.
        /// </summary>
        public static ImageSource GetImageSourceFromClipboard()
        {
            MemoryStream ms = System.Windows.Clipboard.GetData("Dib") as MemoryStream;

            if (ms != null)
            {
                byte[] dibBuffer = new byte[ms.Length];
                ms.Read(dibBuffer, 0, dibBuffer.Length);

                // A DIB starts with its info header, so the struct is read directly from offset 0.
                var infoHeader = ByteArrayToStructure<BITMAPINFOHEADER>(dibBuffer);

                int fileHeaderSize = Marshal.SizeOf(typeof(BITMAPFILEHEADER));
                int infoHeaderSize = infoHeader.biSize;
                // Example: a 14-byte file header, a 40-byte info header and 30000 bytes of image
                // data give a bfSize of 30054.
                int fileSize = fileHeaderSize + infoHeader.biSize + infoHeader.biSizeImage;

                // bfOffBits points past both headers and a color table of biClrUsed four-byte
                // entries, for example 14 + 40 + 0 = 54 when there is no palette.
                var fileHeader = StructureToByteArray(new BITMAPFILEHEADER()
                {
                    bfType = BITMAPFILEHEADER.BM,
                    bfSize = fileSize,
                    bfReserved1 = 0,
                    bfReserved2 = 0,
                    bfOffBits = fileHeaderSize + infoHeaderSize + infoHeader.biClrUsed * 4
                });

                var newBin = new MemoryStream();
                newBin.Write(fileHeader, 0, fileHeaderSize);
                newBin.Write(dibBuffer, 0, dibBuffer.Length);
                // Rewinds so BitmapFrame decodes from the start of the assembled file.
                newBin.Seek(0, SeekOrigin.Begin);

                return BitmapFrame.Create(newBin);

            }

            return null;
        }


        /// <summary>
        /// Creates a new instance through the type's parameterless constructor and copies every
        /// public writable property value across. Reference values are shared rather than copied,
        /// and fields and read-only properties keep their constructor values.
        /// </summary>
        public static object CloneObject(object itemCloned)
        {
            Type myType = itemCloned.GetType();

            System.Reflection.PropertyInfo[] myPropArray =
                myType.GetProperties();

            object objTemp = myType.InvokeMember(string.Empty,
                System.Reflection.BindingFlags.CreateInstance, null,
                itemCloned, null);

            for (int iCounter = 0; iCounter < myPropArray.Length; iCounter++)
            {
                System.Reflection.PropertyInfo myPropInfo = myPropArray[iCounter];

                if (myPropInfo.CanWrite)
                {
                    myPropInfo.SetValue(objTemp, myPropInfo.GetValue(itemCloned, null),
                        null);
                }
            }

            return objTemp;
        }

        /// <summary>
        /// Copies every cell, with headers, to the clipboard and writes the CSV text from there to
        /// the chosen file. The grid's selection mode is restored afterwards. The clipboard is
        /// cleared on every path, including the empty-grid warning and a cancelled dialog.
        /// </summary>
        public static void ExportDataGridToCsv(DataGrid dataGrid)
        {
            try
            {
                if (!dataGrid.HasItems)
                {
                    System.Windows.MessageBox.Show(Resources.UtilsNoItemsExportWarning, Resources.AppTitle,
                                                     MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }

                var saveDialog = new SaveFileDialog
                {
                    Filter = Resources.UtilsCsvFilesExtension,
                    DefaultExt = Resources.CsvFileExtension,
                    CheckFileExists = false
                };

                bool? saveResult = saveDialog.ShowDialog();

                if (saveResult.HasValue && saveResult.Value)
                {
                    var mode = dataGrid.SelectionMode;
                    // Selecting every cell needs Extended mode, so the mode is switched for the
                    // length of the copy.
                    dataGrid.SelectionMode = DataGridSelectionMode.Extended;

                    dataGrid.SelectAllCells();
                    dataGrid.ClipboardCopyMode = DataGridClipboardCopyMode.IncludeHeader;

                    System.Windows.Input.ApplicationCommands.Copy.Execute(null, dataGrid);
                    dataGrid.UnselectAllCells();
                    dataGrid.SelectionMode = mode;

                    // The Copy command puts the grid content on the clipboard in several formats;
                    // only the CSV one is read back.
                    string content = (string)System.Windows.Clipboard.GetData(DataFormats.CommaSeparatedValue);

                    // File.Create overwrites any existing file at the chosen path.
                    using (var sw = new StreamWriter(File.Create(saveDialog.FileName)))
                    {
                        sw.Write(content);
                    }
                }


            }

            finally { System.Windows.Clipboard.Clear(); }
        }

        public static MessageBoxResult InfoBox(string messageBoxText)
        {
            return System.Windows.MessageBox.Show(messageBoxText, Resources.AppTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        public static MessageBoxResult WarningBox(string messageBoxText)
        {
            return System.Windows.MessageBox.Show(messageBoxText, Resources.AppTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        public static MessageBoxResult ErrorBox(string messageBoxText)
        {
            return System.Windows.MessageBox.Show(messageBoxText, Resources.AppTitle, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public static string GetValidUrl(this string url)
        {
            Uri uri;

            if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
                if (!Uri.TryCreate("http://" + url, UriKind.Absolute, out uri))
                    throw new UriFormatException("Invalid Url entered");

            return uri.ToString();
        }

        public static bool IsUrlValid(this string url)
        {
            try
            {
                SsUtils.GetValidUrl(url);

                return true;
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// A folder under the user's local application data. Each read creates it if it is missing,
        /// so callers can write into it directly.
        /// </summary>
        public static string ApplicationFolder
        {
            get
            {
                string userAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                string appFolder = Path.Combine(userAppData, @"ValvoNia");

                if (!Directory.Exists(appFolder))
                {
                    Directory.CreateDirectory(appFolder);
                }

                return appFolder;
            }
        }

        /// <summary>
        /// Runs on the STA worker started by FirstRunAnnouncement, makes one page request and
        /// discards the browser and the response.
        /// </summary>
        private static void FirstRunAnnounceFunc()
        {
            //we need to load a page to let the server register that we've
            //been here already.
            var browser = new Browser();
            browser.Navigate("http://talvizo.com/ss/first?v=4");
        }

        /// <summary>
        /// Attached only as a fault continuation, so t.Exception is set here. The entry is logged
        /// under the FirstRun source and the user is not prompted.
        /// </summary>
        private static void FirstRunServerTaskFail(Task t)
        {
            SsLogger.ErrorException("Failed to contact the announcement server",
                t.Exception, "FirstRun");
        }

        /// <summary>
        /// Returns without waiting. The flag file is created only after the request task finishes
        /// without a fault, so a failed announcement is tried again on the next call.
        /// </summary>
        public static void FirstRunAnnouncement()
        {
            string flagFilePath = Path.Combine(SsUtils.ApplicationFolder, @"first");

            if (!File.Exists(flagFilePath))
            {

                Task task = Task.Factory.StartNewSta(FirstRunAnnounceFunc);
                task.ContinueWith(FirstRunServerTaskFail,
                    TaskContinuationOptions.OnlyOnFaulted);

                task.ContinueWith(t => File.Create(flagFilePath).Dispose(), TaskContinuationOptions.OnlyOnRanToCompletion);

            }
        }
    }
}
