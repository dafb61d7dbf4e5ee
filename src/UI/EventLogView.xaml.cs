/*
 * Loads the device event log, either as a fixed block of bytes read over USB or from a chosen
 * file, and shows it in the dgEvents grid. Both paths end in ParseBinaryDump, which checks a
 * header at offset 64000, reads a record count and cuts the start of the buffer into 32-byte
 * records that ParseSingleEvent decodes through EventTranslator. The search box filters whatever
 * list the grid holds through its default collection view, and the clear button empties it.
 */
using Constructor.Model;
using Constructor.USB;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Xml.Serialization;

namespace Constructor.UI
{
    public partial class EventLogView : UserControl
    {
        public EventLogView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The header starts at byte 64000 and one 128-byte page follows, so EVT_ADR_END is 64128,
        /// which is also the byte count requested over USB.
        /// </summary>
        private static int EVT_HDR_BASE = 64000;
        private static int I2C_PAGE_LEN = 128;
        private static int EVT_ADR_END = EVT_HDR_BASE + I2C_PAGE_LEN;

        /// <summary>
        /// Returns an empty list, never null, when the buffer is too short or the signature does
        /// not match; records are taken from offset 0, 32 bytes each, not from the header area.
        /// </summary>
        public static List<EventRecord> ParseBinaryDump(byte[] fileData)
        {
            List<EventRecord> list = new List<EventRecord>();

            // Проверяем минимальный размер
            if (fileData.Length < 64020) return list;

            // Проверяем сигнатуру заголовка (0x52435545)
            uint signature = BitConverter.ToUInt32(fileData, EVT_HDR_BASE);
            if (signature != 0x52435545) return list;

            // Читаем текущий индекс событий (пишется блоком по 32 байта)
            int evsCount = BitConverter.ToInt32(fileData, 64012);
            // A negative count makes the loop run zero times; counts above 2000 are cut to 2000,
            // which is 64000 bytes and ends exactly where the header begins.
            if (evsCount > 2000) evsCount = 2000; // Контроль разрядности

            for (int i = 0; i < evsCount; i++)
            {
                int offset = i * 32;
                if (offset + 32 > fileData.Length) break;

                byte[] evRecord = new byte[32];
                Array.Copy(fileData, offset, evRecord, 0, 32);

                // Numbers are 1-based slot positions assigned before filtering, so dropped slots
                // leave gaps in the Number column.
                EventRecord ev = ParseSingleEvent(evRecord, i + 1);
                // Keeps a record whose ticks, read as unsigned, reach the fixed threshold or are
                // zero; -1 becomes a huge unsigned value and is kept, while small positive ticks
                // are dropped.
                if ((ulong)ev.RawTicks >= 638869866080862268UL || ev.RawTicks == 0)
                {
                    list.Add(ev);
                }
            }

            return list;
        }

        private static EventRecord ParseSingleEvent(byte[] data, int index)
        {
            // Record layout: bytes 0–7 ticks, 8–23 comment, 24–27 type field, 28–31 reason word,
            // read in the machine's byte order by BitConverter.
            long ticks = BitConverter.ToInt64(data, 0);

            byte[] comBytes = new byte[16];
            Array.Copy(data, 8, comBytes, 0, 16);
            // The comment is decoded with code page 1251 and trailing NUL padding is removed, so a
            // 16-byte field of NULs gives an empty string.
            string comment = System.Text.Encoding.GetEncoding(1251).GetString(comBytes, 0, 16).TrimEnd('\0');

            uint typesField = BitConverter.ToUInt32(data, 24);
            // The low 12 bits give the event type and bits 12–13 the reason type; a field of
            // 0x00001005 gives event 5 with reason type 1.
            int evttType = (int)(typesField & 0xFFF);
            int evtrType = (int)((typesField >> 12) & 3);

            uint reason = BitConverter.ToUInt32(data, 28);

            // Определяем тревожные события для подсветки строк
            bool isAlarm = false;
            switch (evttType)
            {
                case (int)EventsLogType.EVT_ERR_NA: // Error Link
                case (int)EventsLogType.EVT_STT_ALR: // Alarm
                case (int)EventsLogType.EVT_STT_INV: // Fault
                case (int)EventsLogType.EVT_STT_FIRE: // Fire
                case (int)EventsLogType.EVT_STT_NBAT: // Battery
                case (int)EventsLogType.EVT_CASE_OPEN:
                    isAlarm = true;
                    break;
            }

            return new EventRecord
            {
                Number = index,
                RawTicks = ticks,
                DateTime = EventTranslator.ConvertTicksToDateTime(ticks),
                Comment = comment,
                EventName = EventTranslator.GetEventName(evttType),
                ContextInfo = EventTranslator.GetEventCntxString(evtrType, reason),
                IsAlarm = isAlarm
            };
        }

        private void ReadUsbEvents()
        {
            try
            {
            
                int totalBytes = EVT_ADR_END;
                int pct = -1;
                // The buffer holds one PAGE_IN_SIZE beyond EVT_ADR_END because each ReadData call
                // gets the current offset recd, and that offset advances by a whole page while it
                // is still below totalBytes.
                byte[] msgdata = new byte[EVT_ADR_END + Constructor.USB.USBCommands.PAGE_IN_SIZE];

                // Получаем USB-дескриптор главного окна
                var mainWindow = Application.Current.MainWindow as MainWindow;
                bool canRead = mainWindow.m_MonitorWindow.USBHandle != null && !mainWindow.m_MonitorWindow.USBHandle.IsInvalid;

                if (canRead)
                {
                    ProgressManager.Show();
                    canRead = Hid.HidD_FlushQueue(mainWindow.m_MonitorWindow.USBHandle);

                    if (canRead && totalBytes > 0 && USBCommands.SetRequest(mainWindow.m_MonitorWindow.USBHandle, UsbCmd.DEV_CMD_GET_EVENTS, totalBytes))
                    {

                        int recd = 0;
                        while (recd < totalBytes & canRead)
                        {
                            if (!USBCommands.ReadData(mainWindow.m_MonitorWindow.USBHandle, msgdata, recd))
                            {
                                canRead = false;
                                break;
                            }

                            // Percentage of bytes received before this page, reported only when it
                            // changes; at recd 32000 of 64128 it is 49.
                            int newPercent = (int)(((double)recd / totalBytes) * 100);
                            if (newPercent != pct)
                            {
                                pct = newPercent;
                                ProgressManager.Update(newPercent, $"Выполнение процесса... {newPercent}%");
                            }

                            recd += USBCommands.PAGE_IN_SIZE;
                        }


                        if (canRead)
                        {
                            mainWindow.ThreadSafe(new System.Windows.Forms.MethodInvoker(delegate
                            {
                                UIHelpers.ReportStatus((string)Application.Current.Resources["m_имяРегистраторВыгружен"], -1, -1);
                            }));
                        }
                    }
                    else
                        canRead = false;
                }

                // Failure at any stage, including a missing USB handle, reports the error status
                // and leaves the grid's current contents unchanged.
                if (!canRead)
                {
                    mainWindow.ThreadSafe(new System.Windows.Forms.MethodInvoker(delegate
                    {
                        UIHelpers.ReportStatus((string)Application.Current.Resources["m_имяНеУдалосьВыгрузитьРегистратор"], -1, -1);
                    }));
                    return;
                }

                dgEvents.ItemsSource = ParseBinaryDump(msgdata);
            }
            finally
            {
                // Runs on success, early return or exception, including when Show was never called
                // because the handle was missing.
                ProgressManager.Close(); // Всегда закрываем окно
            }
        }

        private void BtnUSBRead_Click(object sender, RoutedEventArgs e)
        {
            ReadUsbEvents();
        }

        private void BtnRead_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog();
            if (dialog.ShowDialog() == true)
            {
                byte[] bytes = File.ReadAllBytes(dialog.FileName);
                dgEvents.ItemsSource = ParseBinaryDump(bytes);
            }
        }

        private void BtnClear_Click(object sender, RoutedEventArgs e)
        {
            // Only a List<EventRecord>, which both loaders set, is cleared; with nothing loaded
            // the button does nothing.
            var list = dgEvents.ItemsSource as List<EventRecord>;
            if (list != null)
            {
                list.Clear();
                dgEvents.ItemsSource = null;
                lblCount.Text = "0";
            }
        }

        private void TxtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            string searchText = txtSearch.Text.ToLower();
            if (dgEvents.ItemsSource == null) return;

            var view = CollectionViewSource.GetDefaultView(dgEvents.ItemsSource);
            if (view != null)
            {
                // The filter is attached to the default view of the current list; a list loaded
                // later gets its own view without this filter until the text changes again.
                view.Filter = (object obj) =>
                {
                    if (string.IsNullOrWhiteSpace(searchText)) return true;
                    var evt = obj as EventRecord;
                    if (evt == null) return false;

                    return evt.EventName.ToLower().Contains(searchText) ||
                           evt.Comment.ToLower().Contains(searchText) ||
                           evt.ContextInfo.ToLower().Contains(searchText);
                };
            }
        }
    }
}
