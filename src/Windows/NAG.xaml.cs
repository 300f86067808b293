/*
 * Code-behind for a modal reminder window that offers to begin registration or remind later. The
 * constructor reads a value from a native bridge into NoOfDays, positions RemainingLabel depending
 * on whether that value is empty, picks an image path by IsBel, and makes the window its own
 * DataContext. Execute gives the window a native owner and shows it modally. The two buttons set
 * BeginRegistration or RemindMeLater and close the window, so callers read those flags after
 * Execute returns. OnLoaded clears the system-menu style to hide the close box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using ManagedCommon.Utils.Tracing;
using ManagedCommon.Utils;





namespace Reg.Windows
{
    /// <summary>
    /// Interaction logic for NAG.xaml
    /// </summary>
    public partial class NAG : Window
    {
        // Disable Close button of NAG Window: Windows Interop
        [DllImport("user32.dll", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);
        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
        /// <summary>
        /// GWL_STYLE selects the window style for GetWindowLong and SetWindowLong. Clearing the
        /// WS_SYSMENU bit removes the title-bar menu together with the close button.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int WS_SYSMENU = 0x80000;//Used for closebox: WS_SYSMENU style 0x00080000L

        // FeaturesBridge functions
        [DllImport("FeaturesBridge.DLL")]
        public static extern void SetValueGlobalCache([MarshalAs(UnmanagedType.LPStr)]string ndvName, [MarshalAs(UnmanagedType.LPStr)]string value);

        [DllImport("FeaturesBridge.DLL")]
        public static extern bool IsBel();

        /// <summary>
        /// This import is declared Cdecl, unlike the other imports here. Its string result is shown
        /// directly as NoOfDays.
        /// </summary>
        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern string GetQBInstallDate();

        [DllImport("FeaturesBridge.dll")]
        public static extern IntPtr GetQBMainWindow();

        #region Properties

        public string NoOfDays { get; set; }
        public bool BeginRegistration
        {
            get; 
            private set;
        }
        public bool RemindMeLater
        {
            get; 
            private set;
        }

        public string HandshakeWiz
        { get; private set; }

        #endregion

        public NAG()
        {
            InitializeComponent();
            String QBDate = String.Empty;
            try
            {
                ProxyToQb ptqb = new ProxyToQb();
                QBDate = GetQBInstallDate();
                Thickness margin = RemainingLabel.Margin;
                // With an empty value "0 day" is shown and RemainingLabel sits 43 units right of
                // DaysLabel's left margin; otherwise it sits 59 units right. Top is set to 75 in
                // both cases.
                if (String.IsNullOrEmpty(QBDate))
                {
                    NoOfDays = "0 day";
                    margin.Left = DaysLabel.Margin.Left + 43;
                    margin.Top = 75;
                    RemainingLabel.Margin = margin;
                }
                else
                {
                    NoOfDays = QBDate;
                    margin.Left = DaysLabel.Margin.Left + 59;
                    margin.Top = 75;
                    RemainingLabel.Margin = margin;
                }

                HandshakeWiz = "/Reg;component/Resources/Images/handshake_wiz.bmp";
                if (IsBel())
                {
                    HandshakeWiz = "/Reg;component/Resources/Images/handshake_wiz_es_arrow_logo.bmp";
                }
                // This is assigned after NoOfDays and HandshakeWiz have their values, and those
                // properties raise no change events, so bindings see only these values. If any
                // earlier step throws, the DataContext is never set and the error is only logged.
                DataContext = this;
            }
            catch (Exception e)
            {
                TraceMessage.Error("Error in NAG:" + e.Message);

            }
        }
        #region METHODS
        /// <summary>
        /// ShowDialog blocks until StartRegistration or RemindLater closes the window. If the close
        /// box has been hidden, both flags may remain false when the dialog is closed some other
        /// way.
        /// </summary>
        public void Execute()
        {
            //<START: Code for Alert bubble when Reg page opens> must be,
            // BEFORE ShowDialog() & setting Owner first, otherwise the alert bubble will be covered behind our main window.
            WindowInteropHelper helper = new WindowInteropHelper(this);
            helper.Owner = GetQBMainWindow();
            
            // END.
            
            ShowDialog();
        }
        #endregion

        #region METHODS: EVENT HANDLERS
        private void StartRegistration(Object sender, RoutedEventArgs e)
        {
            this.BeginRegistration = true; 
            this.Close();
        }
        private void RemindLater(Object sender, RoutedEventArgs e)
        {
            this.RemindMeLater = true;
            this.Close();
        }
        private void LearnMore_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ProxyToQb proxyToQb = new ProxyToQb();
                if (proxyToQb != null)
                {
                    string learnMoreCommand = "qbw:qbhelp?action=show&hapid=HAP_REGISTER_QB_BEGIN_REG&F1=y";
                    proxyToQb.ExecQBCommand(learnMoreCommand);
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("NAG: unable to navigate on click of Learn More, message:" + ex.Message);
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                IntPtr hwnd = new WindowInteropHelper(this).Handle;
                // Reads the current style, clears only the WS_SYSMENU bit and writes the style
                // back, leaving the other bits as they were. It runs on Loaded because the window
                // handle exists by then.
                SetWindowLong(hwnd, GWL_STYLE, (GetWindowLong(hwnd, GWL_STYLE) & (~WS_SYSMENU)));//Hide Close box
            }
            catch (Exception ex)
            {
                TraceMessage.Error("NAG: Window OnLoaded removal of close button, message:" + ex.Message);
            }
        }
        #endregion
    }
}
