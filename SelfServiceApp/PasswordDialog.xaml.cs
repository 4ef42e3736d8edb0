using System;
using System.Diagnostics;
using System.Windows;

namespace SelfServiceApp
{
    public partial class PasswordDialog : Window, System.Windows.Markup.IComponentConnector
    {
        private Process _oskProcess;

        internal System.Windows.Controls.PasswordBox passwordBox;
        private bool _contentLoaded;

        public string Password => passwordBox.Password;

        public PasswordDialog()
        {
            InitializeComponent();
            ShowKeyboard();
        }

        private void ShowKeyboard()
        {
            try
            {
                var psi = new ProcessStartInfo("osk.exe") { UseShellExecute = true, Verb = "open" };
                _oskProcess = Process.Start(psi);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Eroare la deschiderea tastaturii: " + ex.Message);
            }
        }

        private void HideKeyboard()
        {
            try
            {
                if (_oskProcess != null && !_oskProcess.HasExited)
                {
                    _oskProcess.Kill();
                    _oskProcess.Dispose();
                    _oskProcess = null;
                }
                else
                {
                    _oskProcess?.Dispose();
                    _oskProcess = null;
                    foreach (var proc in Process.GetProcessesByName("osk"))
                        using (proc)
                            proc.Kill();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Eroare la închiderea tastaturii: " + ex.Message);
            }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            HideKeyboard();
            this.DialogResult = true;
            this.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            HideKeyboard();
            this.DialogResult = false;
            this.Close();
        }

        protected override void OnClosed(EventArgs e)
        {
            HideKeyboard();
            base.OnClosed(e);
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "9.0.4.0")]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/SelfServiceApp;V1.0.0;component/passworddialog.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    this.passwordBox = ((System.Windows.Controls.PasswordBox)(target));
                    return;
                case 2:
                    ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OkButton_Click);
                    return;
                case 3:
                    ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.CancelButton_Click);
                    return;
                default:
                    this._contentLoaded = true;
                    return;
            }
        }
    }
}
