/*
 * Waits for a TM key to be read through the main window's USB connection and returns it unless it
 * is already in use. On load it sends a key request through the monitor window's handle. If that
 * succeeds, it starts a background worker that polls the device status and reads R_TM packets into
 * KeyChars. Progress reports drive the bar and, on the UI thread, a duplicate check against
 * existing identifiers. Completion decides the outcome: a cancelled worker closes the window, and
 * normal completion sets DialogResult true.
 */
using Constructor.USB;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System;
using System.Threading;

using System.Runtime.InteropServices;

namespace Constructor.UIForms
{
    public partial class USBGetTMKey : Window
    {
        /// <summary>
        /// Shared by all instances; progress counts poll passes for the progress bar.
        /// </summary>
        public static int progress;
        public static string error;

        private BackgroundWorker _backgroundWorker;
        private Constructor.DeskItems.Идентификатор идентификатор;
        /// <summary>
        /// Set by the worker on the second R_TM packet and by the progress handler for a new key;
        /// cleared again for a duplicate key.
        /// </summary>
        private bool _IsKeyReceived;
        public bool IsKeyReceived 
        { 
            get
            {
                return _IsKeyReceived;
            }
    }
        private Char[] _KeyChars;
        public char[] KeyChars
        {
            get
            {
                return _KeyChars;
            }
        }

        public USBGetTMKey(Constructor.DeskItems.Идентификатор идентификатор)
        {
            _IsKeyReceived = false;
            _backgroundWorker = new BackgroundWorker();

            _backgroundWorker.WorkerReportsProgress = true;
            _backgroundWorker.WorkerSupportsCancellation = true;

            _backgroundWorker.DoWork += BackgroundWorker_DoWork;
            _backgroundWorker.ProgressChanged += BackgroundWorker_ProgressChanged;
            _backgroundWorker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;
            this.идентификатор = идентификатор;


            InitializeComponent();
        }

        /// <summary>
        /// Polls until cancelled or until the handle is gone. Every 50 ms it sends an EXT_STT
        /// status request, then reads status replies until one of them ends the inner loop.
        /// </summary>
        private void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            USBHIDWindow USBWnd = e.Argument as USBHIDWindow;
            progress = 0;

            UsbRequest req;
            byte[] input = new byte[512];
            
            Boolean doRead;
            Boolean MarkerReceived = false;

            while (true)
            {

                Thread.Sleep(50);

                // Stopping with a key in hand breaks out, so the worker completes normally and the
                // dialog returns true; otherwise it ends as cancelled, which closes the window.
                if (_backgroundWorker.CancellationPending || USBWnd.USBHandle == null)
                {
                    if (_IsKeyReceived == true)
                        break;
                    else
                    {
                        e.Cancel = true;
                        return;
                    }                        
                }
                else
                {

                    if (USBCommands.SetNetRequest(USBWnd.USBHandle, 1, 0, UchCmds.REQ, EXUCHCMDS.EXT_STT, 0) == true)
                    {
                        if (USBCommands.WriteData(USBWnd.USBHandle, new byte[] { }, 0) == true)
                        {

                            doRead = true;

                            while (doRead) 
                            {
                                //Get Status
                                if (!USBCommands.GetNetRequest(USBWnd.USBHandle, out req))
                                {
                                    doRead = false;
                                }

                                // The low byte of dwAddr carries the USART status.
                                switch ((UsartStatus)(byte)(req.dwAddr & 0xFF))
                                {
                                    case UsartStatus.Idle:
                                    case UsartStatus.Timeout:
                                        doRead = false;                                           
                                        break;
                                    case UsartStatus.RxReady:
                                        doRead = false;
                                        if (USBCommands.ReadData(USBWnd.USBHandle, input, 0) == true)
                                        {
                                            VtsCtr ctr = input.ToStructure<VtsCtr>();
                                            // Key characters follow the VtsCtr header, so they
                                            // start at its marshalled size. The first R_TM packet
                                            // only sets MarkerReceived and the next one marks the
                                            // key received. MarkerReceived is never reset, so
                                            // after a duplicate key one more packet is enough.
                                            if (ctr.CMD == UchCmds.R_TM)
                                            {
                                                this._KeyChars = USBCommands.TMKeyToCharArray(input, Marshal.SizeOf(typeof(VtsCtr)));

                                                //Повторная проверка на последний маркер, для USB ручной настройки
                                                if (MarkerReceived == false)
                                                    MarkerReceived = true;
                                                else
                                                    _IsKeyReceived = true;
                                            }
                                        }
                                        
                                        break;
                                    case UsartStatus.RxData:
                                    // Transfers still in progress keep the inner loop reading
                                    // status.
                                    case UsartStatus.RxInProgress:
                                    case UsartStatus.TxInProgress:
                                        break;
                                }                                    
                            };
                        }
                    }

                    // Wraps to 0 once it passes 100, so reported values stay between 0 and 100.
                    progress += 1;

                    if (progress > 100)
                        progress = 0;
                    error = null;
                    _backgroundWorker.ReportProgress(progress);
                }
            }

    }

        /// <summary>
        /// Runs on the UI thread for each report. It moves the bar, cancels the worker when the
        /// main window's download button is disabled, and checks a received key against keys
        /// already in use.
        /// </summary>
        private void BackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            progressBar.Value = e.ProgressPercentage;

            Window win = GetWindow(Application.Current.MainWindow);
            MainWindow mwin = (win as MainWindow);
            if (!mwin.btnUsbDownload.IsEnabled)
                _backgroundWorker.CancelAsync();

            if(_IsKeyReceived==true)
            {
                Desk.DeskID deskId = UI.UIHelpers.FindDeskIDByTMKey(this._KeyChars, this.идентификатор);
                // A desk ID found means the key is already taken; the message names its owner, and
                // the flag is cleared so the worker keeps listening.
                if (deskId is object)
                {
                    String receivedTMKeyString = new String(this._KeyChars);

                    //Setting flag false to allow receiving TM key again
                    _IsKeyReceived = false;
                    
                    errText.Text = String.Format((string)Application.Current.Resources["m_textErrКлючУжеСодержиться"], receivedTMKeyString, "\"" + deskId.идентификатор.DisplayName + "\"");
                    errText.Visibility = Visibility.Visible;

                    UI.UIHelpers.ReportStatus(errText.Text);

                }
                else
                {
                    // For a new key, cancelling while the flag is set lets the worker break out
                    // and complete without the cancelled state.
                    _IsKeyReceived = true;
                    _backgroundWorker.CancelAsync();
                }
            }
        }

        /// <summary>
        /// Cancelled closes the window with no result, and a worker exception is only reported.
        /// Normal completion sets DialogResult true and leaves KeyChars for the caller.
        /// </summary>
        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled == true)
            {
                this.Close();
            }
            else if (e.Error != null)
            {
                UI.UIHelpers.ReportStatus(e.Error.Message);
            }
            else
            {
                this.DialogResult = true;
            }
        } 

        /// <summary>
        /// A running worker is only asked to stop; the window then closes from RunWorkerCompleted
        /// when no key was received.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            _backgroundWorker.CancelAsync();
            if (_backgroundWorker.IsBusy == false)
                this.Close();
        }

        private void This_Loaded(object sender, RoutedEventArgs e)
        {
            Window win = GetWindow(Application.Current.MainWindow);
            MainWindow mwin = (win as MainWindow);

            USBHIDWindow USBWnd = mwin.m_MonitorWindow;

            // The worker starts only if the device accepts the key request; otherwise the window
            // closes at once.
            if (USBCommands.SetRequest(USBWnd.USBHandle, new UsbTMKey()) == true)
            {
                _backgroundWorker.RunWorkerAsync(USBWnd);
            }
            else
                this.Close();
        }
    }    
}
