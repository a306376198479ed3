/*
 * A modal dialog with a message, an OK button and an optional Cancel button. ShowAsync fills it
 * in, shows it over a parent window and returns a task that completes with the chosen button once
 * the dialog closes.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using System.Threading.Tasks;

namespace SyviZo.Views
{
    public partial class MessageBox : Window
    {
        /// <summary>
        /// Cancel is 0, the default, so Result stays Cancel when the dialog is closed any way other
        /// than OK.
        /// </summary>
        public enum MessageBoxResult
        {
            Cancel = 0,
            Ok = 1
        }
        public MessageBox()
        {
            InitializeComponent();

            OkButton.Click += (sender, args) =>
            {
                Result = MessageBoxResult.Ok;
                this.Close();
            };

            CancelButton.Click += (sender, args) =>
            {
                Result = MessageBoxResult.Cancel;
                this.Close();
            };
        }

        public static Task<MessageBoxResult> ShowAsync(Window parent, string message, string title = "Message", bool showCancel = false, string okButtonText = "OK")
        {
            var msgBox = new MessageBox();
            // Title here is the TextBlock found by name in InitializeComponent, not the window
            // caption.
            msgBox.Title.Text = title;
            msgBox.MessageText.Text = message;
            msgBox.CancelButton.IsVisible = showCancel;
            msgBox.OkButton.Content = okButtonText;

            var tcs = new TaskCompletionSource<MessageBoxResult>();
            // The task completes from Closed and reads Result, so it finishes however the dialog
            // closes; the task from ShowDialog is not awaited.
            msgBox.Closed += (s, e) => tcs.TrySetResult(msgBox.Result);
            msgBox.ShowDialog(parent);
            return tcs.Task;
        }

        public MessageBoxResult Result { get; private set; }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
            Title = this.FindControl<TextBlock>("Title");
            MessageText = this.FindControl<TextBlock>("MessageText");
            OkButton = this.FindControl<Button>("OkButton");
            CancelButton = this.FindControl<Button>("CancelButton");
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Border_PointerPressed(object sender, Avalonia.Input.PointerPressedEventArgs e)
        {
            // Pressing on the border starts a drag that moves the window.
            this.BeginMoveDrag(e);
        }
    }
}
