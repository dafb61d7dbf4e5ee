/*
 * Lets the user pick a firmware package, find devices on a bus reached through a USB HID
 * connection, and flash the master controller and the selected devices from that package. The
 * window is its own DataContext, so the change-notifying properties drive the view and the
 * per-device rows live in NetworkDevices. A package is parsed and CRC-checked when it is chosen,
 * and again when an update starts. Scanning fills NetworkDevices by sending an identity query to
 * each address, and updating reads the chosen rows. Both run their USB work on a pool thread,
 * touch the device list through the Dispatcher, and can be stopped through their own cancellation
 * token source.
 */
using Constructor.UI;
using Constructor.USB;
using Microsoft.Win32;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices; // Необходимо для CallerMemberName
using System.Runtime.InteropServices; // Необходимо для Marshal
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Constructor.UIForms
{
    public partial class UpdateForm : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Text shown for the master controller's update; it is written from the update worker
        /// through UpdateMainProgress.
        /// </summary>
        public string MasterStatusText
        {
            get => _masterStatusText;
            set
            {
                _masterStatusText = value;
                OnPropertyChanged(nameof(MasterStatusText));
            }
        }

        private int _masterProgress;

        /// <summary>
        /// Percentage for the master controller; UpdateMainProgress sets it only for values from 1
        /// to 100, so a new run does not reset it to 0 by itself.
        /// </summary>
        public int MasterProgress
        {
            get => _masterProgress;
            set
            {
                _masterProgress = value;
                OnPropertyChanged(nameof(MasterProgress));
            }
        }

        private bool _updateMaster;

        /// <summary>
        /// When true, StartUpdate flashes the master controller before any bus device, and the
        /// update may start with no rows selected; it raises a change only when the value really
        /// changes.
        /// </summary>
        public bool UpdateMaster
        {
            get => _updateMaster;
            set
            {
                if (_updateMaster != value)
                {
                    _updateMaster = value;
                    OnPropertyChanged(nameof(UpdateMaster));
                }
            }
        }

        // --- Вспомогательные классы ---
        public class PackageInfo
        {
            /// <summary>
            /// Result of ParseFirmwarePackage; when IsValid is false only ErrorMessage is
            /// meaningful, and Header or the data arrays may be unset.
            /// </summary>
            public bool IsValid { get; set; }
            public string ErrorMessage { get; set; }
            public FirmwareHeader Header { get; set; }
            public byte[] MainData { get; set; }
            public byte[] BlocksData { get; set; }
            /// <summary>
            /// The high byte is the major number and the low byte the minor, so a stored 0x0203 is
            /// shown as "2.3".
            /// </summary>
            public string MasterVersionStr => $"{Header.MasterVersion >> 8}.{Header.MasterVersion & 0xFF}";
            public string BlocksVersionStr => $"{Header.BlocksVersion >> 8}.{Header.BlocksVersion & 0xFF}";
        }

        /// <summary>
        /// One row of the device table, created by the scan and changed by the update worker only
        /// through the Dispatcher.
        /// </summary>
        public class NetworkDevice : INotifyPropertyChanged
        {
            private bool _isSelected;
            private string _currentVersion;
            private int _progressValue;
            public bool IsSelected
            {
                get => _isSelected;
                set
                {
                    _isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                }
            }
            /// <summary>
            /// Bus address from 0 to 64; address 0 is sent with destination byte 1, every other
            /// address with 0.
            /// </summary>
            public int Address { get; set; }
            public string DeviceType { get; set; }

            public string CurrentVersion
            {
                get => _currentVersion;
                set
                {
                    if (_currentVersion != value)
                    {
                        _currentVersion = value;
                        OnPropertyChanged(nameof(CurrentVersion));
                    }
                }
            }

            public int ProgressValue
            {
                get => _progressValue;
                set
                {
                    _progressValue = value;
                    OnPropertyChanged(nameof(ProgressValue));
                }
            }

            private string _status = "Ожидание";

            public string Status
            {
                get => _status;
                set
                {
                    _status = value;
                    OnPropertyChanged(nameof(Status));
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;

            protected void OnPropertyChanged([CallerMemberName] string name = null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Packet for one 256-byte flash block sent with EXT_FLH_W; with Pack = 1 it is 1 + 1 + 2 +
        /// 256 = 260 bytes with no padding.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct VTS_PGM
        {
            public byte DFT;
            public byte CPU;
            public ushort NUM;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public byte[] Data;

            /// <summary>
            /// Gives a packet with CPU 3, DFT 0, NUM 0 and a zeroed 256-byte buffer; the update
            /// reuses one such packet and refills Data and NUM for every block.
            /// </summary>
            public static VTS_PGM CreateDefault()
            {
                return new VTS_PGM
                {
                    CPU = 0x3,
                    DFT = 0x00,
                    NUM = 0x00,
                    Data = new byte[256]
                };
            }
        }

        /// <summary>
        /// Layout of the start of a package file, read straight from the stream; with Pack = 1 it
        /// is 42 bytes, and the main image and then the block image follow it directly.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct FirmwareHeader
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)]
            public byte[] Signature;

            public uint MainCrc;
            public uint BlocksCrc;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] HwVersion;

            public uint MainSize;
            public uint BlocksSize;
            public uint KeyX;
            public ushort MasterVersion;
            public ushort BlocksVersion;
        }

        // --- Поля ---
        private string _masterStatusText = "Готов к работе";

        /// <summary>
        /// Token source of the running update; it is null while no update runs, and StopUpdate
        /// cancels it.
        /// </summary>
        private CancellationTokenSource _cts;
        /// <summary>
        /// Token source of the running scan; it is null between scans, and a second press of the
        /// scan button cancels it.
        /// </summary>
        private CancellationTokenSource _scanCts;

        private bool _isScanning;

        /// <summary>
        /// Source of the USB handle used by every command here; CheckDeviceConnection refuses to
        /// work while that handle is null.
        /// </summary>
        public Constructor.USB.USBHIDWindow m_MonitorWindow;

        private string _packagePath;

        public ObservableCollection<NetworkDevice> NetworkDevices { get; set; } = new ObservableCollection<NetworkDevice>();
        private string _scanStatus = "Готов к работе";

        /// <summary>
        /// The dash means no valid package is loaded; SelectPackage_Click puts it back when a
        /// package fails to parse.
        /// </summary>
        private string _masterVersionInPackage = "—";
        private string _blocksVersionInPackage = "—";

        private bool _isUpdating;

        /// <summary>
        /// True from the start of StartUpdate until FinalizeInterface; it switches the button
        /// between start and stop and blocks closing the window.
        /// </summary>
        public bool IsUpdating
        {
            get => _isUpdating;
            set
            {
                _isUpdating = value;
                OnPropertyChanged(nameof(IsUpdating));
            }
        }

        // --- Конструктор ---
        public UpdateForm(USBHIDWindow MonitorWindow)
        {
            InitializeComponent();
            m_MonitorWindow = MonitorWindow;
            // Binding to the window itself lets the XAML reach the properties and NetworkDevices
            // without a separate view model.
            this.DataContext = this;
        }

        /// <summary>
        /// Checks a package in a fixed order: path, minimum size, signature, then both CRCs. The
        /// first failure ends the check with its message, and any exception is turned into an
        /// invalid result instead of reaching the caller.
        /// </summary>
        private PackageInfo ParseFirmwarePackage(string filePath)
        {
            PackageInfo info = new PackageInfo();
            try
            {
                if (filePath == null || filePath == "")
                    return Error(info, "Выберите файл обновления");
                using (FileStream stream = File.OpenRead(filePath))
                {
                    // A file shorter than the 42-byte header cannot hold even the header, so it is
                    // rejected before any struct is read.
                    if (stream.Length < Marshal.SizeOf(typeof(FirmwareHeader))) return Error(info, "Файл слишком мал");

                    info.Header = FileHelper.ReadStruct<FirmwareHeader>(stream);

                    // The 14-byte field holds the first 14 characters of the signature text, so
                    // those are compared, after trailing NULs are trimmed.
                    string sigStr = Encoding.ASCII.GetString(info.Header.Signature).TrimEnd('\0');
                    if (!sigStr.Contains("BratadorUpd_v2")) return Error(info, "Неверная сигнатура");

                    // The image sizes come from the header itself, so the two arrays take exactly
                    // MainSize and BlocksSize bytes read in that order after the header.
                    info.MainData = new byte[(int)info.Header.MainSize];
                    stream.Read(info.MainData, 0, info.MainData.Length);

                    info.BlocksData = new byte[(int)info.Header.BlocksSize];
                    stream.Read(info.BlocksData, 0, info.BlocksData.Length);

                    STM_CRC32 crc32Calc = new STM_CRC32();
                    // The word count passed is the length divided by four, for example 250 for a
                    // 1000-byte image, and each result must equal the CRC stored in the header.
                    if (info.Header.MainCrc != crc32Calc.Calc(0, info.MainData, info.MainData.Length / 4) ||
                        info.Header.BlocksCrc != crc32Calc.Calc(0, info.BlocksData, info.BlocksData.Length / 4))
                        return Error(info, "Ошибка контрольной суммы");

                    info.IsValid = true;
                    return info;
                }
            }
            catch (Exception ex)
            {
                return Error(info, ex.Message);
            }
        }

        /// <summary>
        /// Marks the result invalid and stores the message, so every failure path can end with a
        /// single return statement.
        /// </summary>
        private PackageInfo Error(PackageInfo info, string msg)
        {
            info.IsValid = false;
            info.ErrorMessage = msg;
            return info;
        }

        /// <summary>
        /// Parsing runs on a pool thread so the window stays responsive while a large file is read
        /// and checked; the results are applied after the await, back on the UI thread.
        /// </summary>
        private async void SelectPackage_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog
            {
                Filter = "Файлы обновления (*.bin)|*.bin",
                Title = "Выберите пакет обновления"
            };

            if (dialog.ShowDialog() == true)
            {
                ScanStatus = "Анализ пакета...";
                var info = await Task.Run(() => ParseFirmwarePackage(dialog.FileName));
                if (info.IsValid)
                {
                    // The path is kept only for a package that passed every check, and StartUpdate
                    // parses it again from this path.
                    PackagePath = dialog.FileName;
                    MasterVersionInPackage = info.MasterVersionStr;
                    BlocksVersionInPackage = info.BlocksVersionStr;
                    ScanStatus = "Пакет успешно загружен";
                }
                else
                {
                    // An invalid package clears the path and the versions, so StartUpdate gets no
                    // leftover path from an earlier good package.
                    PackagePath = "";
                    ScanStatus = "Ошибка: " + info.ErrorMessage;
                    MasterVersionInPackage = "—";
                    BlocksVersionInPackage = "—";
                    MessageBox.Show(info.ErrorMessage, "Ошибка пакета", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        // --- Свойства ---
        public string ScanStatus
        {
            get => _scanStatus;
            set { _scanStatus = value; OnPropertyChanged(nameof(ScanStatus)); }
        }

        public bool IsScanning
        {
            get => _isScanning;
            set
            {
                _isScanning = value;
                OnPropertyChanged(nameof(IsScanning));
            }
        }

        public string PackagePath
        {
            get => _packagePath;
            set { _packagePath = value; OnPropertyChanged(nameof(PackagePath)); }
        }

        public string MasterVersionInPackage
        {
            get => _masterVersionInPackage;
            set { _masterVersionInPackage = value; OnPropertyChanged(nameof(MasterVersionInPackage)); }
        }

        public string BlocksVersionInPackage
        {
            get => _blocksVersionInPackage;
            set { _blocksVersionInPackage = value; OnPropertyChanged(nameof(BlocksVersionInPackage)); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        // --- СКАНИРОВАНИЕ ---

        private void CheckDeviceConnection()
        {
            // Thrown before any HID call, so scan and update both report "device not connected"
            // through their own catch blocks instead of using a null handle.
            if (m_MonitorWindow.USBHandle == null)
                throw new Exception("Прибор не подключен.");
        }

        private async Task StartScanWorkerAsync()
        {
            // A running scan makes this a no-op; ScanNetwork already routes a second press to
            // cancel instead.
            if (IsScanning) return;

            // Empty request payload for R_IDD; dataout is the 512-byte buffer each reply is
            // written into and is reused for every address.
            byte[] datain = new byte[0];
            byte[] dataout = new byte[512];

            _scanCts = new CancellationTokenSource();
            var token = _scanCts.Token;

            IsScanning = true;
            ScanStatus = "Инициализация USB-порта...";
            // Rows from an earlier scan are dropped, so the table only lists devices that answered
            // this scan.
            NetworkDevices.Clear();

            // Progress is created on the UI thread, so reports from the worker reach ScanStatus on
            // that thread.
            IProgress<string> progress = new Progress<string>(status => ScanStatus = status);

            try
            {
                CheckDeviceConnection();
                // The HID input queue is flushed first, so no stale report is read as an answer to
                // the first query.
                Hid.HidD_FlushQueue(m_MonitorWindow.USBHandle);
                await Task.Run(async () =>
                {
                    // 1. Параметры транзакции
                    USBCommands.SetRequest(m_MonitorWindow.USBHandle, UsbCmd.CLF_VTS, VtsProtocolExtensions.TRANSPORT_SCAN_TIME);

                    // Addresses 0 through 64 are tried, 65 in all, one query each, with the scan
                    // timeout set just before.
                    progress.Report($"Поиск устройств по адресам (0..64)...");

                    // 2. Перебор адресов в заданном диапазоне
                    for (int iAddress = 0; iAddress <= 64; iAddress++)
                    {
                        // A false result is taken as "nothing at this address", and the loop goes
                        // on to the next one.
                        progress.Report($"Сканирование адреса {iAddress}...");

                        // 3. Передача данных (Команда GetIdd для проверки наличия)
                        bool result = USBCommands.TransportTxData(
                            m_MonitorWindow.USBHandle,
                            token,
                            (byte)(iAddress == 0 ? 1 : 0),
                            (byte)iAddress,
                            UchCmds.R_IDD,
                            EXUCHCMDS.EXT_STT,
                            datain,
                            0,
                            0,
                            dataout);

                        if (result)
                        {
                            // 4. Разбор ответа (структура VTS_CTR + VTS_IDD)
                            VtsCtr response = dataout.ToStructure<VtsCtr>(0);
                            // The reply holds a control header followed directly by the identity
                            // record, so the record starts at the header's marshalled size.
                            VtsIdd iddData = dataout.ToStructure<VtsIdd>(Marshal.SizeOf(typeof(VtsCtr)));

                            // 5. Обновление UI. Используем Dispatcher для корректной работы с ObservableCollection
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                // A new row starts selected only when the header checkbox is fully
                                // checked; the header state is then worked out again from all
                                // rows.
                                NetworkDevices.Add(new NetworkDevice
                                {
                                    Address = iAddress,
                                    DeviceType = iddData.DFT.GetFriendlyName(), // Расширение обработки типа прибора
                                    CurrentVersion = $"{iddData.APP_R.ToString()}.{iddData.APP_S.ToString()}",
                                    IsSelected = chkSelectAll.IsChecked == true,
                                    Status = "Найден"
                                });
                                UpdateHeaderCheckBoxState();
                            });
                        }
                    }
                }, token);

                // Set after the await, back on the UI thread; the count is the number of rows
                // added by this scan.
                ScanStatus = $"Сканирование завершено. Найдено устройств: {NetworkDevices.Count}";
            }
            catch (Exception ex)
            {
                // Covers a missing connection, a USB error, and a cancelled token that makes
                // Task.Run or the worker throw.
                ScanStatus = "Ошибка сканирования: " + ex.Message;
            }
            finally
            {
                // Clearing the flag and the token source here lets the next press start a new scan
                // whatever way this one ended.
                IsScanning = false;
                _scanCts?.Dispose();
                _scanCts = null;
            }
        }

        /// <summary>
        /// The same button starts a scan, or cancels the one running; the scan then ends through
        /// its own catch and finally blocks.
        /// </summary>
        private async void ScanNetwork(object sender, RoutedEventArgs e)
        {
            if (IsScanning)
            {
                _scanCts?.Cancel();
            }
            else
            {
                await StartScanWorkerAsync();
            }
        }

        private void This_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void StartBtn_Click(object sender, RoutedEventArgs e)
        {
            // The same button stops a running update; StartUpdate itself is async void, so this
            // handler returns at once.
            if (IsUpdating)
            {
                StopUpdate();
                return;
            }
            StartUpdate();
        }

        /// <summary>
        /// Values from 1 to 100 change both text and percentage; 0, -1 and anything out of range
        /// change only the text, so UpdateMainProgress("Ошибка", -1) leaves the bar where it
        /// stopped.
        /// </summary>
        private void UpdateMainProgress(string Comment, int progress = -1)
        {
            if (progress > 0 && progress <= 100)
            {
                MasterStatusText = Comment;
                MasterProgress = progress;
            }
            else
            {
                MasterStatusText = Comment;
            }
        }

        /// <summary>
        /// Same rule as UpdateMainProgress, but the row is changed through Dispatcher.Invoke
        /// because the update worker calls it from a pool thread.
        /// </summary>
        private static void UpdateBlockProgress(NetworkDevice device, string Comment, int progress = -1)
        {
            if (progress > 0 && progress <= 100)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    device.Status = Comment;
                    device.ProgressValue = progress;
                });
            }
            else
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    device.Status = Comment;
                });
            }
        }

        /// <summary>
        /// Runs the whole update: checks and parses, then on a pool thread the master controller
        /// first, if asked, then each selected device in turn. A master failure ends the run; a
        /// device failure is recorded on its row and the next device is tried.
        /// </summary>
        private async void StartUpdate()
        {
            IsUpdating = true;
            _cts = new CancellationTokenSource();
            var token = _cts.Token;
            byte[] dataout = new byte[512];
            byte[] datain = new byte[0];

            btnUpdate.Content = "Остановить";
            ScanStatus = Application.Current.Resources["m_UpdateStarted"] as string;

            IProgress<string> progress = new Progress<string>(status => ScanStatus = status);

            // The selection is copied now, so rows checked or unchecked during the update do not
            // change which devices are flashed.
            var devicesToProcess = NetworkDevices.Where(d => d.IsSelected).ToList();

            foreach (var device in devicesToProcess)
            {
                device.Status = "Ожидание";
                device.ProgressValue = 0;
            }

            try
            {
                CheckDeviceConnection();
                // There must be at least one selected device or the master option, otherwise the
                // update stops before any USB traffic.
                if (devicesToProcess.Count == 0 && UpdateMaster == false)
                    throw new Exception("Ни одно устройство не выбрано.");

                // The package is parsed again from disk, so a file changed after it was chosen is
                // checked once more before flashing.
                var pi = ParseFirmwarePackage(PackagePath);
                if (!pi.IsValid) throw new Exception(pi.ErrorMessage);

                Hid.HidD_FlushQueue(m_MonitorWindow.USBHandle);

                await Task.Run(async () =>
                {
                    progress.Report($"Обновление устройств...");

                    //----------------------------------------
                    //Главный контроллер
                    if (UpdateMaster == true)
                    {
                        // One counter of 80 tries serves both waits below; at 100 ms a try it
                        // bounds the two waits together at roughly 8 seconds plus the time of the
                        // calls.
                        bool IsFinished = false;
                        int retryCounter = 80;

                        UpdateMainProgress("Обновление...", 0);

                        // From the checks below, state 1 means the controller is in its loader and
                        // state 2 means it runs its application.
                        int inDFUstate = USBCommands.IsInDFU(m_MonitorWindow.USBHandle);
                        if (inDFUstate != 0x1)
                        {
                            IsFinished = false;
                            while (IsFinished == false)
                            {
                                if (USBCommands.IsInDFU(m_MonitorWindow.USBHandle) == 0x1)
                                {
                                    IsFinished = true;
                                }
                                else
                                {
                                    await Task.Delay(100);
                                    try
                                    {
                                        // A reset request that fails is ignored, and the next try
                                        // checks the state again.
                                        USBCommands.SetRequest(m_MonitorWindow.USBHandle, UsbCmd.CLF_RST, 0x00);
                                    }
                                    catch { }
                                    if (retryCounter-- <= 0)
                                    {
                                        UpdateMainProgress("Ошибка", -1);
                                        throw new Exception("Ошибка перехода в загрузчик");
                                    }
                                }
                            }
                        }

                        var buffer = pi.MainData;
                        // Pads the image up to a multiple of 512 bytes so the write loop below
                        // always sends whole pages; for example, 1000 bytes become (1000 + 511) &
                        // ~511 = 1024, 1024 stays 1024, and the extra bytes are zero.
                        Array.Resize(ref buffer, (buffer.Length + 511) & ~511);
                        // The declared size is MainSize from the header, not the padded length,
                        // even though whole padded pages are written.
                        if (USBCommands.SetRequest(m_MonitorWindow.USBHandle, UsbCmd.CLF_FIRMW_SIZE, (int)pi.Header.MainSize))
                        {
                            for (int i = 0; i < buffer.Length;)
                            {
                                if (!USBCommands.WriteData(m_MonitorWindow.USBHandle, buffer, i))
                                {
                                    UpdateMainProgress("Ошибка", -1);
                                    throw new Exception("Ошибка обновления");
                                }
                                else
                                {
                                    // The percentage is taken before the page is sent, so for a
                                    // 1024-byte image the calls report 0 and then 50; the bar only
                                    // reaches 100 once the application is confirmed.
                                    UpdateMainProgress("Обновление...", (i * 100) / buffer.Length);
                                    // The loop moves by PAGE_OUT_SIZE, and WriteData is handed the
                                    // whole buffer with the current offset.
                                    i = i + USBCommands.PAGE_OUT_SIZE;
                                }
                            }
                            await Task.Delay(200);
                        }
                        else
                        {
                            UpdateMainProgress("Ошибка", -1);
                            throw new Exception("Ошибка обновления");
                        }

                        // After the writes the controller is asked to start its application until
                        // it reports state 2, using what is left of the same retry counter.
                        inDFUstate = USBCommands.IsInDFU(m_MonitorWindow.USBHandle);
                        if (inDFUstate != 2)
                        {
                            IsFinished = false;
                            while (IsFinished == false)
                            {
                                if (USBCommands.IsInDFU(m_MonitorWindow.USBHandle) == 0x2)
                                {
                                    UpdateMainProgress("Успешно", 100);
                                    IsFinished = true;
                                }
                                else
                                {
                                    await Task.Delay(100);
                                    try
                                    {
                                        USBCommands.SetRequest(m_MonitorWindow.USBHandle, UsbCmd.CLF_START_APP, 0x00);
                                    }
                                    catch { }
                                    if (retryCounter-- <= 0)
                                    {
                                        // This exception leaves the worker, so no bus device is
                                        // flashed after a master that did not come back.
                                        throw new Exception("Ошибка выхода из загрузчика");
                                    }
                                }
                            }
                        }
                    }
                    //----------------------------------------

                    foreach (var device in devicesToProcess)
                    {
                        // Each device has its own try, so one failed device is marked "Ошибка" and
                        // the loop goes on; a cancellation thrown inside also lands here.
                        try
                        {
                            progress.Report($"Обновление устройства {device.Address}...");
                            UpdateBlockProgress(device, "Запись...", 0);

                            // The DFU timeout is set before the commands for this device; the
                            // finally block puts the default timeout back whatever happens.
                            if (USBCommands.SetRequest(m_MonitorWindow.USBHandle, UsbCmd.CLF_VTS, VtsProtocolExtensions.TRANSPORT_DFU_TIME) != true)
                                throw new Exception("Ошибка установки времени ожидания DFU");

                            byte destin = (byte)(device.Address == 0 ? 1 : 0);

                            // The device is told to clear first, then given the key from the
                            // header, and only then sent flash blocks.
                            if (!USBCommands.TransportTxData(m_MonitorWindow.USBHandle, token, destin, (byte)device.Address, UchCmds.EXT, EXUCHCMDS.EXT_CLR, datain, 0, 0, dataout))
                                throw new Exception("Ошибка очистки (EXT_CLR)");

                            // KeyX is sent as its four bytes in the machine's byte order, as
                            // BitConverter gives them.
                            var keyBuf = BitConverter.GetBytes(pi.Header.KeyX);
                            if (!USBCommands.TransportTxData(m_MonitorWindow.USBHandle, token, destin, (byte)device.Address, UchCmds.EXT, EXUCHCMDS.EXT_KEY, keyBuf, 0, keyBuf.Length, dataout))
                                throw new Exception("Ошибка передачи ключа");

                            VTS_PGM vts_pgm = VTS_PGM.CreateDefault();

                            // Blocks go out 256 bytes at a time; BlocksSize must be a multiple of
                            // 256, since a shorter last block makes the copy throw and the device
                            // is marked as failed.
                            for (int offset = 0; offset < (int)pi.Header.BlocksSize; offset += 256)
                            {
                                token.ThrowIfCancellationRequested();

                                Array.Copy(pi.BlocksData, offset, vts_pgm.Data, 0, 256);
                                // The block number is the offset divided by 256, so the block at
                                // offset 512 is sent with NUM 2.
                                vts_pgm.NUM = (ushort)(offset / 256);
                                var pgmData = FileHelper.StructureToByteArray<VTS_PGM>(vts_pgm);

                                if (!USBCommands.TransportTxData(m_MonitorWindow.USBHandle, token, destin, (byte)device.Address, UchCmds.EXT, EXUCHCMDS.EXT_FLH_W, pgmData, 0, pgmData.Length, dataout))
                                    throw new Exception($"Ошибка записи блока {vts_pgm.NUM}");

                                // The percentage uses the offset of the block just sent, so a
                                // 1024-byte image shows 0, 25, 50 and 75; 100 is set only after
                                // the version check.
                                UpdateBlockProgress(device, "Передача", (offset * 100) / (int)pi.Header.BlocksSize);
                            }

                            // The reset command runs with its own timeout and its result is not
                            // checked; the one-second delay gives the device time to restart
                            // before it is queried.
                            USBCommands.SetRequest(m_MonitorWindow.USBHandle, UsbCmd.CLF_VTS, VtsProtocolExtensions.TRANSPORT_DFURST_TIME);
                            USBCommands.TransportTxData(m_MonitorWindow.USBHandle, token, destin, (byte)device.Address, UchCmds.EXT, EXUCHCMDS.EXT_RST, datain, 0, 0, dataout);
                            await Task.Delay(1000);

                            bool resFin = USBCommands.TransportTxData(
                                m_MonitorWindow.USBHandle,
                                token,
                                (byte)(device.Address == 0 ? 1 : 0),
                                (byte)device.Address,
                                UchCmds.R_IDD,
                                EXUCHCMDS.EXT_STT,
                                datain,
                                0,
                                0,
                                dataout);

                            if (resFin)
                            {
                                VtsCtr response = dataout.ToStructure<VtsCtr>(0);
                                // Success means a reply to the R_IDD command with no error code;
                                // the version then shown is the one the device reports after the
                                // restart.
                                if (response.CMD == UchCmds.R_IDD && response.ERR == 0)
                                {
                                    VtsIdd iddData = dataout.ToStructure<VtsIdd>(Marshal.SizeOf(typeof(VtsCtr)));

                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        device.CurrentVersion = $"{iddData.APP_R.ToString()}.{iddData.APP_S.ToString()}";
                                        device.Status = "Готово";
                                        device.ProgressValue = 100;
                                    });
                                }
                                else throw new Exception("Ошибка доступа");
                            }
                            else throw new Exception("Ошибка доступа");
                        }
                        catch (Exception exUpd)
                        {
                            UpdateBlockProgress(device, "Ошибка", -1);
                            progress.Report($"Устройство {device.Address}: {exUpd.Message}");
                        }
                        finally
                        {
                            // Runs for every device, whether it succeeded or failed, so the next
                            // device and later scans start with the default timeout.
                            USBCommands.SetRequest(m_MonitorWindow.USBHandle, UsbCmd.CLF_VTS, VtsProtocolExtensions.TRANSPORT_DEF_TIME);
                        }
                    }
                }, token);

                // Reached also when some devices failed, since their errors are recorded on their
                // rows and not thrown out of the worker.
                ScanStatus = "Обновление завершено.";
            }
            catch (Exception ex)
            {
                // Covers the checks before the worker starts, a master-controller failure, and a
                // cancellation that stops Task.Run or the master stage.
                ScanStatus = "Критическая ошибка: " + ex.Message;
            }
            finally
            {
                // The interface is reset and the token source dropped on every path, so the button
                // can start a new run.
                FinalizeInterface();
                _cts?.Dispose();
                _cts = null;
            }
        }

        /// <summary>
        /// Only asks for cancellation; the worker notices it at its next token check, and
        /// StartUpdate's own finally block resets the interface.
        /// </summary>
        private void StopUpdate()
        {
            ScanStatus = "Остановка...";
            _cts?.Cancel();
        }

        private void FinalizeInterface()
        {
            IsUpdating = false;
            btnUpdate.Content = "ЗАПУСТИТЬ ОБНОВЛЕНИЕ";
            // Resets pbProgress, a control reached by name; MasterProgress and the device rows
            // keep their last values.
            pbProgress.Value = 0;
        }

        private void This_Closing(object sender, CancelEventArgs e)
        {
            // Closing is refused while USB work runs, since both workers keep using the handle and
            // the window's controls until they end.
            if (IsScanning || IsUpdating)
            {
                e.Cancel = true;
                MessageBox.Show("Пожалуйста, дождитесь завершения операции.", "Операция выполняется");
            }
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            var checkBox = sender as CheckBox;
            if (checkBox == null) return;

            // A click may leave a three-state box unset (null); that is treated as false, and the
            // box is set to the plain value before it is copied to every row.
            bool newState = checkBox.IsChecked == true;
            checkBox.IsChecked = newState;

            if (NetworkDevices != null)
            {
                foreach (var d in NetworkDevices)
                {
                    d.IsSelected = newState;
                }
            }
        }

        // Вызывается каждый раз при клике на чекбокс в конкретной строке
        private void RowCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // A single row change can move the header box between checked, unchecked and partial,
            // so its state is worked out again from every row.
            UpdateHeaderCheckBoxState();
        }

        /// <summary>
        /// Sets the header box from the rows: false for no rows or none selected, true when all are
        /// selected, and null for partial; for example, 2 of 5 selected gives null.
        /// </summary>
        private void UpdateHeaderCheckBoxState()
        {
            if (NetworkDevices == null || NetworkDevices.Count == 0)
            {
                chkSelectAll.IsChecked = false;
                return;
            }

            int selectedCount = 0;
            foreach (var device in NetworkDevices)
            {
                if (device.IsSelected) selectedCount++;
            }

            if (selectedCount == 0)
            {
                chkSelectAll.IsChecked = false;
            }
            else if (selectedCount == NetworkDevices.Count)
            {
                chkSelectAll.IsChecked = true;
            }
            else
            {
                // Состояние "частично выбрано"
                chkSelectAll.IsChecked = null;
            }
        }

        //Поднять состояние скрола таблицы до родительского
        private void DevicesDataGrid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Passes the wheel to the nearest ScrollViewer above the grid, so the outer page keeps
            // scrolling while the pointer is over the table.
            if (e.Handled == false)
            {
                // Ищем родительский ScrollViewer, к которому обратиться
                DependencyObject parent = VisualTreeHelper.GetParent((DependencyObject)sender);
                // The search starts at the grid's parent, so the grid's own inner ScrollViewer is
                // skipped and only an outer one is found.
                while (parent != null && !(parent is ScrollViewer))
                {
                    parent = VisualTreeHelper.GetParent(parent);
                }

                ScrollViewer scrollViewer = parent as ScrollViewer;
                if (scrollViewer != null)
                {
                    // The preview event is marked handled so the grid does not scroll itself, and
                    // a plain MouseWheel event with the same delta is raised on the found
                    // ScrollViewer instead.
                    e.Handled = true;
                    var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                    {
                        RoutedEvent = UIElement.MouseWheelEvent,
                        Source = sender
                    };
                    scrollViewer.RaiseEvent(eventArg);
                }
            }
        }
    }
}
