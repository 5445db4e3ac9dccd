// Stand-in for the MessageBox.Avalonia 2.x library (not served by any registry): a standard
// message box window with a title, an optional header, the message and OK or Yes/No buttons,
// whose ShowDialog completes with the button pressed.
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;
using MessageBox.Avalonia.BaseWindows.Base;
using MessageBox.Avalonia.DTO;
using MessageBox.Avalonia.Enums;

namespace MessageBox.Avalonia.Enums
{
    /// <summary>
    /// Only the OK and Yes/No button sets exist in this stub; MessageBox.Avalonia also offers
    /// OkCancel, OkAbort, YesNoCancel and YesNoAbort.
    /// </summary>
    public enum ButtonEnum { Ok, YesNo }

    public enum ButtonResult { Ok, Yes, No, None }

    public enum Icon { None, Error, Success, Info, Question }
}

namespace MessageBox.Avalonia.DTO
{
    public class MessageBoxStandardParams
    {
        public ButtonEnum ButtonDefinitions { get; set; } = ButtonEnum.Ok;
        public string ContentTitle { get; set; } = "";
        public string ContentHeader { get; set; }
        public string ContentMessage { get; set; } = "";
        /// <summary>
        /// This Icon is stored but never read in this stub, so the box shows no icon, unlike
        /// MessageBox.Avalonia, which draws the chosen icon in the box.
        /// </summary>
        public Icon Icon { get; set; } = Icon.None;
        public WindowStartupLocation WindowStartupLocation { get; set; } = WindowStartupLocation.CenterScreen;
        public bool CanResize { get; set; }
        public double MaxWidth { get; set; } = double.PositiveInfinity;
        public double MaxHeight { get; set; } = double.PositiveInfinity;
        public SizeToContent SizeToContent { get; set; } = SizeToContent.WidthAndHeight;
        public bool ShowInCenter { get; set; } = true;
        public bool Topmost { get; set; }
    }
}

namespace MessageBox.Avalonia.BaseWindows.Base
{
    public interface IMsBoxWindow<T>
    {
        Task<T> ShowDialog(Window ownerWindow);
    }
}

namespace MessageBox.Avalonia
{
    public static class MessageBoxManager
    {
        public static IMsBoxWindow<ButtonResult> GetMessageBoxStandardWindow(MessageBoxStandardParams @params)
            => new MsBoxStandardWindow(@params);

        public static IMsBoxWindow<ButtonResult> GetMessageBoxStandardWindow(string title, string text,
            ButtonEnum @enum = ButtonEnum.Ok, Icon icon = Icon.None,
            WindowStartupLocation windowStartupLocation = WindowStartupLocation.CenterScreen)
            => new MsBoxStandardWindow(new MessageBoxStandardParams
            {
                ContentTitle = title, ContentMessage = text, ButtonDefinitions = @enum,
                Icon = icon, WindowStartupLocation = windowStartupLocation,
            });
    }

    class MsBoxStandardWindow : IMsBoxWindow<ButtonResult>
    {
        readonly Window _window;
        ButtonResult _result = ButtonResult.None;

        public MsBoxStandardWindow(MessageBoxStandardParams p)
        {
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8, Margin = new global::Avalonia.Thickness(16), HorizontalAlignment = HorizontalAlignment.Right };
            StackPanel content = new StackPanel { Margin = new global::Avalonia.Thickness(16, 16, 16, 0), Spacing = 12 };
            if (!string.IsNullOrEmpty(p.ContentHeader))
                content.Children.Add(new TextBlock { Text = p.ContentHeader, FontWeight = FontWeight.Bold, FontSize = 16 });
            content.Children.Add(new TextBlock { Text = p.ContentMessage, TextWrapping = TextWrapping.Wrap });
            DockPanel.SetDock(buttons, Dock.Bottom);
            _window = new Window
            {
                Title = p.ContentTitle,
                Content = new DockPanel { Children = { buttons, new ScrollViewer { Content = content } } },
                WindowStartupLocation = p.WindowStartupLocation,
                CanResize = p.CanResize,
                MaxWidth = p.MaxWidth,
                MaxHeight = p.MaxHeight,
                SizeToContent = p.SizeToContent,
                Topmost = p.Topmost,
            };
            if (p.ButtonDefinitions == ButtonEnum.YesNo)
            {
                AddButton(buttons, "Yes", ButtonResult.Yes);
                AddButton(buttons, "No", ButtonResult.No);
            }
            else AddButton(buttons, "OK", ButtonResult.Ok);
        }

        void AddButton(StackPanel buttons, string text, ButtonResult result)
        {
            Button button = new Button { Content = text, Name = "Btn" + text, MinWidth = 70, HorizontalContentAlignment = HorizontalAlignment.Center };
            button.Click += (_, _) => { _result = result; _window.Close(); };
            buttons.Children.Add(button);
        }

        public async Task<ButtonResult> ShowDialog(Window ownerWindow)
        {
            await _window.ShowDialog(ownerWindow);
            return _result;
        }
    }
}
