/*
 * A user control whose constructor loads its companion XAML through AvaloniaXamlLoader when the
 * control is created.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace FenraLia.Controls
{
    public class TestControl : UserControl
    {
        public TestControl()
        {
            InitializeComponent();
        }

        public void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
            {
                AvaloniaXamlLoader.Load(this);
            }
        }
    }
}
