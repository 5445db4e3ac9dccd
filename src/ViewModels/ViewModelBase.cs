/*
 * ViewModelBase adds no members, and deriving from UserControl makes each subclass an Avalonia
 * control.
 */
using Avalonia.Controls;

namespace FenraLia.ViewModels;

public class ViewModelBase : UserControl
{
}
