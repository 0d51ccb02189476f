/*
 * Starts the WPF application by hand: Main creates the App, sets MainWindow.xaml as the startup
 * window, then runs it.
 */
using System;
using System.Windows;

namespace Callalin.MGrammar {
    public class App: Application {
        [System.Diagnostics.DebuggerNonUserCode()]
        public void InitializeComponent() {
            this.StartupUri = new System.Uri("MainWindow.xaml", System.UriKind.Relative);
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.STAThreadAttribute()]
        public static void Main() {
            App app = new App();
            app.InitializeComponent();
            app.Run();
        }
    }
}
