/*
 * Shows the about dialog bound to its own view model; its close button closes it, and pressing its
 * border drags the window.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using SyviZo.ViewModels;

namespace SyviZo.Views;

public partial class AboutWindow : Window
{
    public AboutWindow()
    {
        InitializeComponent();
        DataContext = new AboutWindowViewModel();
    }

    private void CloseBtn_Click(object? sender, RoutedEventArgs e) => Close();

    private void Border_PointerPressed(object? sender, PointerPressedEventArgs e) => BeginMoveDrag(e);
}
