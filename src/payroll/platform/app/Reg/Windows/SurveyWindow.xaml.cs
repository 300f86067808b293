/*
 * Shows a modal survey dialog bound to a new SurveyViewModel. Execute makes a native window handle
 * from FeaturesBridge.dll its owner, then blocks until the dialog closes.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using Reg.ViewModel;

namespace Reg.Windows
{
    public partial class SurveyWindow : Window
    {
        [DllImport("FeaturesBridge.dll")]
        public static extern IntPtr GetQBMainWindow();

        public SurveyWindow()
        {
            InitializeComponent();
            SurveyViewModel model = new SurveyViewModel();
            this.DataContext = model;
        }
        public void Execute()
        {
            WindowInteropHelper windowInteropHelper = new WindowInteropHelper(this);
            // The owner is set before ShowDialog so it applies when the window opens.
            windowInteropHelper.Owner = GetQBMainWindow();
            this.ShowDialog();
        }
    }
};
