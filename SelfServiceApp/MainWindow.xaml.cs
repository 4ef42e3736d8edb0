using System;
using System.Diagnostics;
using System.IO; // For Directory.GetCurrentDirectory()
using System.Text.Json;
using System.Windows;
using Microsoft.Web.WebView2.Core;

namespace SelfServiceApp
{
    public class MainWindow : Window, System.Windows.Markup.IComponentConnector
    {
        private string _passwordFromBlazor = null;

        public MainWindow()
        {
            InitializeComponent();
            webView.Source = new Uri(System.Configuration.ConfigurationManager.AppSettings["SelfServiceUrl"]);
            this.Width = System.Windows.SystemParameters.PrimaryScreenWidth;
            this.Height = System.Windows.SystemParameters.PrimaryScreenHeight;
            this.Topmost = true;
            this.Top = 0;
            this.Left = 0;
        }

        private void webView_CoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
        {
            if (e.IsSuccess)
            {
                if (webView.CoreWebView2 != null)
                {
                    try
                    {
                        webView.CoreWebView2.WebMessageReceived += CoreWebView2_WebMessageReceived;
                        webView.CoreWebView2.Profile.ClearBrowsingDataAsync();
                        webView.CoreWebView2.Settings.AreBrowserAcceleratorKeysEnabled = false;
                        webView.CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;
                        webView.CoreWebView2.Settings.IsSwipeNavigationEnabled = false;
                        webView.CoreWebView2.Settings.IsBuiltInErrorPageEnabled = false;
                        webView.CoreWebView2.Settings.IsZoomControlEnabled = false;
                        webView.CoreWebView2.Settings.IsPinchZoomEnabled = false;
                        webView.CoreWebView2.ExecuteScriptAsync("document.addEventListener('contextmenu', event => event.preventDefault(), true);");
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("WebView init error: " + ex);
                    }
                }
            }
            else
            {
                Console.WriteLine("WebView2 initialization failed");
            }
        }

        // Handle JS->C# call requests and password setter
        private void CoreWebView2_WebMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs e)
        {
            try
            {
                using var doc = System.Text.Json.JsonDocument.Parse(e.WebMessageAsJson);
                var root = doc.RootElement;

                // Handle call command
                if (root.TryGetProperty("action", out var actionElem) && actionElem.GetString() == "call" && root.TryGetProperty("number", out var numberElem))
                {
                    var numberToCall = numberElem.GetString();
                    if (!string.IsNullOrWhiteSpace(numberToCall))
                    {
                        var psi = new ProcessStartInfo { FileName = $"tel:{numberToCall}", UseShellExecute = true };
                        Process.Start(psi);
                    }
                }

                // Blazor sends {type: 'setPassword', value: '...'}
                if (root.TryGetProperty("type", out var typeElem) && typeElem.GetString() == "setPassword" && root.TryGetProperty("value", out var valueElem))
                {
                    _passwordFromBlazor = valueElem.GetString();
                }

                // Blazor sends {command: 'request-password', password: '...'}
                if (root.TryGetProperty("command", out var cmdElem) && root.TryGetProperty("password", out var passElem))
                {
                    _passwordFromBlazor = passElem.GetString();
                    if (cmdElem.GetString() == "request-password")
                    {
                        // Show the password dialog
                        this.Dispatcher.Invoke(() =>
                        {
                            var dlg = new PasswordDialog { Owner = this, Topmost = true };
                            bool? result = dlg.ShowDialog();
                            if (result == true)
                            {
                                if (dlg.Password.Equals(_passwordFromBlazor))
                                {
                                    // Password correct, reboot
                                    Process.Start("shutdown", "/r /f /t 0");
                                }
                                else
                                {
                                    MessageBox.Show("Parolă greșită!", "Administrare terminal - Eroare", MessageBoxButton.OK, MessageBoxImage.Warning);
                                    webView.CoreWebView2?.PostWebMessageAsJson("{\"command\":\"hide-restart\"}");
                            }
                        }
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error handling call request: " + ex.Message);
            }
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            this.Topmost = true;
            this.Activate();
        }

        private void webView_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            if (!e.IsSuccess)
            {
                string currentDir = Directory.GetCurrentDirectory();
                try
                {
                    webView.CoreWebView2.Navigate($"file:///{currentDir}\\www\\loading.html");
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }
            }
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
            System.Uri resourceLocater = new System.Uri("/SelfServiceApp;V1.0.0;component/mainwindow.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "9.0.4.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    ((MainWindow)(target)).Deactivated += new System.EventHandler(this.Window_Deactivated);
                    return;
                case 2:
                    this.webView = ((Microsoft.Web.WebView2.Wpf.WebView2)(target));
                    this.webView.CoreWebView2InitializationCompleted += new System.EventHandler<Microsoft.Web.WebView2.Core.CoreWebView2InitializationCompletedEventArgs>(this.webView_CoreWebView2InitializationCompleted);
                    this.webView.NavigationCompleted += new System.EventHandler<Microsoft.Web.WebView2.Core.CoreWebView2NavigationCompletedEventArgs>(this.webView_NavigationCompleted);
                    return;
                default:
                    this._contentLoaded = true;
                    return;
            }
        }

        internal Microsoft.Web.WebView2.Wpf.WebView2 webView;
        private bool _contentLoaded;
    }
}
