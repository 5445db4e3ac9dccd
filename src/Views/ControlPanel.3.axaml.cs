/*
 * Builds the control panel's whole visual tree in code: styles, inputs, status rows and device
 * labels, all added into one vertical stack inside a DockPanel. Local helper functions share the
 * font, the name scope and the panel, so each named element is registered once and buttons get the
 * panel's click handler. Most content and visibility come from bindings to the DataContext, such
 * as IsSpectrumAnalysisMode, IsStartStopInputEnabled and StatusBarVisibility. Construction runs
 * between BeginInit and EndInit, and the name scope is attached to the panel and completed only
 * after every element exists.
 */
using System;
using System.ComponentModel;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;

namespace FenraLia.Views;

public partial class ControlPanel : UserControl
{
    /// <summary>
    /// Passes a null service provider, so Populate builds the tree without a base URI for resource
    /// lookups.
    /// </summary>
    private void InitializeComponent()
    {
        Populate(null, this);
    }

    internal static void Populate(IServiceProvider serviceProvider, ControlPanel panel)
    {
        // With a null provider, or one with no IUriContext, baseUri stays null and "Roboto" is
        // resolved without a base address.
        var baseUri = (serviceProvider?.GetService(typeof(IUriContext)) as IUriContext)?.BaseUri;
        var roboto = new FontFamily(baseUri, "Roboto");
        var nameScope = new NameScope();

        // Sets the element's Name and registers it in the shared scope, so controls can later be
        // found by name on the panel. Each name must differ from the others, because the scope
        // maps one name to one element.
        T Named<T>(T element, string name) where T : StyledElement
        {
            element.Name = name;
            nameScope.Register(name, element);
            return element;
        }

        // Unnamed caption label with fixed text. Its foreground follows the AppForeground
        // resource.
        Label TextLabel(string text, int column, Thickness padding)
        {
            var label = new Label { FontFamily = roboto, Content = text, Padding = padding };
            Grid.SetColumn(label, column);
            BindAppForeground(label);
            return label;
        }

        // Named label whose Content is bound to a DataContext property, for example
        // "SerialNumberUi". It uses the same font and AppForeground brush as TextLabel.
        Label ValueLabel(string name, string path, int column, Thickness padding)
        {
            var label = Named(new Label { FontFamily = roboto, Padding = padding }, name);
            Grid.SetColumn(label, column);
            label.Bind(ContentControl.ContentProperty, new Binding(path));
            BindAppForeground(label);
            return label;
        }

        // The "small" class picks up the rounded button styles added below. Every button built
        // here shares panel.btn_OnClick as its Click handler.
        Button SmallButton(string name, int column, Thickness margin, string content)
        {
            var button = Named(new Button { Margin = margin, Content = content }, name);
            button.Classes.Add("small");
            Grid.SetColumn(button, column);
            button.Click += panel.btn_OnClick;
            return button;
        }

        // Two-column row: a "Show" button in column 0 and a count label in column 1. The whole row
        // is shown only when StatusBarVisibility is true. The label uses a fixed white brush
        // rather than AppForeground.
        Grid CountRow(string buttonName, string labelName, string path, Thickness buttonMargin, Thickness labelPadding)
        {
            var grid = AutoColumnGrid(2);
            grid.Bind(Visual.IsVisibleProperty, new Binding("StatusBarVisibility"));
            grid.Children.Add(SmallButton(buttonName, 0, buttonMargin, "Show"));
            var label = Named(new Label
            {
                Foreground = new ImmutableSolidColorBrush(0xFFFFFFFF),
                HorizontalAlignment = HorizontalAlignment.Left,
                Padding = labelPadding
            }, labelName);
            Grid.SetColumn(label, 1);
            label.Bind(ContentControl.ContentProperty, new Binding(path));
            grid.Children.Add(label);
            return grid;
        }

        // The caption's visibility has three cases. If captionBoundToMaxHold is true, it follows
        // IsSpectrumAnalysisMode and captionVisible is ignored. Otherwise captionVisible false
        // hides it, and true leaves it visible. Example: Baseline passes (false, false), so its
        // caption is hidden.
        StackPanel NumericRow(string caption, bool captionBoundToMaxHold, bool captionVisible, NumericUpDown numeric)
        {
            var caption_ = new TextBlock { HorizontalAlignment = HorizontalAlignment.Left, Text = caption };
            if (captionBoundToMaxHold)
            {
                caption_.Bind(Visual.IsVisibleProperty, new Binding("IsSpectrumAnalysisMode"));
            }
            else if (!captionVisible)
            {
                caption_.IsVisible = false;
            }

            return new StackPanel { Spacing = 1, Children = { caption_, numeric } };
        }

        // Spinner-free numeric box 150 wide. Its Value is two-way bound by path, and it is enabled
        // only while IsStartStopInputEnabled is true.
        NumericUpDown Numeric(string name, string valuePath)
        {
            var numeric = Named(new NumericUpDown
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                Width = 150,
                ShowButtonSpinner = false
            }, name);
            numeric.Bind(NumericUpDown.ValueProperty, new Binding(valuePath));
            numeric.Bind(InputElement.IsEnabledProperty, new Binding("IsStartStopInputEnabled"));
            return numeric;
        }

        ((ISupportInitialize)panel).BeginInit();
        // The panel itself joins the scope too, under "CtrlPnl1".
        Named(panel, "CtrlPnl1");

        // The two StartStop styles switch the toggle's text between "Start" (unchecked) and "Stop"
        // (checked) with a different background for each, so the button's Content comes only from
        // these styles.
        panel.Styles.Add(CreateStyle(x => x.OfType<ToggleButton>().Class("StartStop").Class(":unchecked"),
            new Setter(ContentControl.ContentProperty, "Start"),
            new Setter(TemplatedControl.BackgroundProperty, new ImmutableSolidColorBrush(0xFF006400))));
        panel.Styles.Add(CreateStyle(x => x.OfType<ToggleButton>().Class("StartStop").Class(":checked"),
            new Setter(ContentControl.ContentProperty, "Stop"),
            new Setter(TemplatedControl.BackgroundProperty, new ImmutableSolidColorBrush(0xFFFF0000))));
        panel.Styles.Add(CreateStyle(x => x.OfType<CheckBox>().Class("stringency"),
            new Setter(TemplatedControl.FontFamilyProperty, roboto),
            new Setter(TextBlock.ForegroundProperty, new ImmutableSolidColorBrush(0xFFFFFFFF))));
        // Targets a Border named "NormalRectangle" inside the CheckBox template. This only takes
        // effect if the active theme's template contains a Border with that name.
        panel.Styles.Add(CreateStyle(x => x.OfType<CheckBox>().Class("stringency").Template().OfType<Border>().Name("NormalRectangle"),
            new Setter(Border.BorderBrushProperty, new ImmutableSolidColorBrush(0xFFFFFFFF))));
        panel.Styles.Add(CreateStyle(x => x.OfType<CheckBox>().Class("stringency").Class(":pointerover").Template().OfType<ContentPresenter>(),
            new Setter(TextBlock.ForegroundProperty, new ImmutableSolidColorBrush(0xFF1E90FF))));
        panel.Styles.Add(CreateStyle(x => x.OfType<CheckBox>().Class("stringency").Class(":pointerover").Template().OfType<Border>().Name("NormalRectangle"),
            new Setter(Border.BackgroundProperty, new ImmutableSolidColorBrush(0xFF000000)),
            new Setter(Border.BorderBrushProperty, new ImmutableSolidColorBrush(0xFF808080))));
        // Background comes from the "BrightBlueBrush" dynamic resource, so it changes when that
        // resource changes.
        panel.Styles.Add(CreateStyle(x => x.OfType<Button>().Class("small"),
            new Setter(TemplatedControl.FontSizeProperty, 12.0),
            new Setter(TemplatedControl.ForegroundProperty, new ImmutableSolidColorBrush(0xFFFFFFFF)),
            new Setter(TemplatedControl.BackgroundProperty, new DynamicResourceExtension("BrightBlueBrush")),
            new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(20)),
            new Setter(TemplatedControl.PaddingProperty, new Thickness(7, 2, 7, 2)),
            new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Left)));
        panel.Styles.Add(CreateStyle(x => x.OfType<Button>().Class("small").Class(":pointerover").Template().OfType<ContentPresenter>(),
            new Setter(ContentPresenter.BackgroundProperty, new ImmutableSolidColorBrush(0xFF808080)),
            new Setter(TextBlock.ForegroundProperty, new ImmutableSolidColorBrush(0xFFFFFFFF))));

        // The panel's only content is the DockPanel. Everything else goes into mainPanel.
        var dockPanel = new DockPanel();
        panel.Content = dockPanel;

        var mainPanel = new StackPanel
        {
            Orientation = Orientation.Vertical,
            Spacing = 10,
            Margin = new Thickness(10)
        };
        dockPanel.Children.Add(mainPanel);

        // Each placeholder is fully transparent (alpha 0x00), so it takes up a line of space
        // without showing any text.
        mainPanel.Children.Add(new StackPanel { Spacing = 1, Children = { PlaceholderText() } });
        mainPanel.Children.Add(new StackPanel { Spacing = 1, Children = { PlaceholderText() } });

        // Visible only in spectrum analysis mode. It is also disabled along with the other inputs
        // when IsStartStopInputEnabled is false.
        var chkMaxhold = Named(new CheckBox
        {
            Margin = new Thickness(0, 10, 0, 0),
            Content = "Show MaxHold Trace"
        }, "chkMaxhold");
        chkMaxhold.Classes.Add("stringency");
        chkMaxhold.Bind(Visual.IsVisibleProperty, new Binding("IsSpectrumAnalysisMode"));
        chkMaxhold.Bind(InputElement.IsEnabledProperty, new Binding("IsStartStopInputEnabled"));
        chkMaxhold.Bind(ToggleButton.IsCheckedProperty, new Binding("IsMaxholdChecked"));
        mainPanel.Children.Add(new StackPanel { Spacing = 1, Children = { chkMaxhold } });

        // Only a lower limit of 400 is set here. The box and its caption are both hidden outside
        // spectrum analysis mode.
        var numStartFreq = Numeric("NumStartFreq", "StartFreqMHz");
        numStartFreq.Minimum = 400m;
        numStartFreq.Bind(Visual.IsVisibleProperty, new Binding("IsSpectrumAnalysisMode"));
        // Non-breaking spaces keep the double gap in the caption from collapsing or wrapping.
        mainPanel.Children.Add(NumericRow("Start\u00A0\u00A0(>= 400 MHz)", true, true, numStartFreq));

        // Only an upper limit of 700 is set on the stop frequency.
        var numStopFreq = Numeric("NumStopFreq", "StopFreqMHz");
        numStopFreq.Maximum = 700m;
        numStopFreq.Bind(Visual.IsVisibleProperty, new Binding("IsSpectrumAnalysisMode"));
        mainPanel.Children.Add(NumericRow("Stop\u00A0\u00A0(<= 700 MHz)", true, true, numStopFreq));

        // Always visible, with a visible caption, regardless of mode.
        var numThreshold = Numeric("NumThreshold", "ThresholdDbm");
        mainPanel.Children.Add(NumericRow("Threshold (dB)", false, true, numThreshold));

        // Hidden here and in NumericRow, yet still bound to BaselineDB.
        var numBaseline = Numeric("NumBaseline", "BaselineDB");
        numBaseline.IsVisible = false;
        mainPanel.Children.Add(NumericRow("Baseline (dB)", false, false, numBaseline));

        // IsChecked starts false, so the "Start" style applies first.
        var startStopToggleButton = Named(new ToggleButton
        {
            Width = 150,
            IsChecked = false,
            HorizontalContentAlignment = HorizontalAlignment.Center
        }, "StartStopToggleButton");
        startStopToggleButton.Classes.Add("StartStop");
        startStopToggleButton.Bind(Button.CommandProperty, new Binding("ToggleClicked"));
        // The parameter is bound to the toggle's own IsChecked through a Self RelativeSource, so
        // ToggleClicked receives the checked state.
        startStopToggleButton.Bind(Button.CommandParameterProperty,
            new Binding("IsChecked") { RelativeSource = new RelativeSource(RelativeSourceMode.Self) });
        mainPanel.Children.Add(startStopToggleButton);

        // Groups the separator, the generate buttons, the score and the lock checkbox, so that
        // StatusBarVisibility hides them all together.
        var statusPanel = new StackPanel();
        statusPanel.Bind(Visual.IsVisibleProperty, new Binding("StatusBarVisibility"));
        statusPanel.Children.Add(new Separator());

        var generateGrid = AutoColumnGrid(2);
        // Recompute and Shuffle both start hidden, and both are routed to btn_OnClick.
        var btnGenerate = SmallButton("btn_Generate", 0, new Thickness(0, 10, 0, 0), "Recompute");
        btnGenerate.HorizontalAlignment = HorizontalAlignment.Left;
        btnGenerate.HorizontalContentAlignment = HorizontalAlignment.Center;
        btnGenerate.Height = 25;
        btnGenerate.Width = 100;
        btnGenerate.FontSize = 14;
        btnGenerate.IsVisible = false;
        generateGrid.Children.Add(btnGenerate);
        var btnShuffle = SmallButton("btn_Shuffle", 1, new Thickness(5, 10, 0, 0), "Shuffle");
        btnShuffle.HorizontalAlignment = HorizontalAlignment.Right;
        btnShuffle.IsVisible = false;
        generateGrid.Children.Add(btnShuffle);
        statusPanel.Children.Add(generateGrid);

        // The score caption and its bound value both start hidden.
        var scoreGrid = AutoColumnGrid(2);
        var scoreCaption = TextLabel("Relative Score:", 0, new Thickness(0, 5, 0, 0));
        scoreCaption.IsVisible = false;
        scoreGrid.Children.Add(scoreCaption);
        var lblRelativeScore = ValueLabel("lblRelativeScore", "RelativeScoreUi", 1, new Thickness(5, 5, 0, 0));
        lblRelativeScore.IsVisible = false;
        scoreGrid.Children.Add(lblRelativeScore);
        statusPanel.Children.Add(scoreGrid);

        // Starts hidden and unchecked. Its Click goes to OnLockChanged rather than btn_OnClick.
        var chkGenLock = Named(new CheckBox
        {
            IsEnabled = true,
            IsChecked = false,
            IsVisible = false,
            Content = "Lock Frequency Set"
        }, "chkGenLock");
        chkGenLock.Classes.Add("stringency");
        chkGenLock.Click += panel.OnLockChanged;
        statusPanel.Children.Add(chkGenLock);
        mainPanel.Children.Add(statusPanel);

        // The first count row overrides its margin to zero. The later rows add a top offset of 5
        // through their button margin and label padding.
        var frequencySetRow = CountRow("btnShowFrequencySet", "lblCountFrequencySet", "CountFrequencySet",
            new Thickness(0, 0, 5, 0), new Thickness(0));
        frequencySetRow.Margin = new Thickness(0);
        mainPanel.Children.Add(frequencySetRow);
        mainPanel.Children.Add(CountRow("btnShowChannelBands", "lblCountChannelBands", "CountChannelBands",
            new Thickness(0, 5, 5, 0), new Thickness(0, 5, 0, 0)));
        mainPanel.Children.Add(CountRow("btnShowLockoutBands", "lblCountLockoutBands", "CountLockoutBands",
            new Thickness(0, 5, 5, 0), new Thickness(0, 5, 0, 0)));

        // Only the separator is named ("Sep5"). Its wrapping StackPanel is not.
        mainPanel.Children.Add(new StackPanel { Children = { Named(new Separator(), "Sep5") } });

        // This status text is a fixed string, not a binding.
        mainPanel.Children.Add(TextLabel("RTLSDR: Connected", 0, new Thickness(0)));

        var serialGrid = AutoColumnGrid(2);
        serialGrid.Children.Add(TextLabel("Serial #:", 0, new Thickness(0)));
        serialGrid.Children.Add(ValueLabel("lblSerialNumber", "SerialNumberUi", 1, new Thickness(5, 0, 0, 0)));
        mainPanel.Children.Add(serialGrid);

        var radioGrid = AutoColumnGrid(2);
        radioGrid.Children.Add(TextLabel("Radio:", 0, new Thickness(0)));
        radioGrid.Children.Add(ValueLabel("lblRadioModule", "RadioModuleUi", 1, new Thickness(10, 0, 0, 0)));
        mainPanel.Children.Add(radioGrid);

        // Three columns: caption, bound value, and a fixed "MHz" unit label.
        var minFreqGrid = AutoColumnGrid(3);
        minFreqGrid.Children.Add(TextLabel("Min Freq:", 0, new Thickness(0)));
        minFreqGrid.Children.Add(ValueLabel("lblMinFreq", "SweepStartFrequencyValueString", 1, new Thickness(10, 0, 0, 0)));
        minFreqGrid.Children.Add(TextLabel("MHz", 2, new Thickness(10, 0, 0, 0)));
        mainPanel.Children.Add(minFreqGrid);

        var maxFreqGrid = AutoColumnGrid(3);
        maxFreqGrid.Children.Add(TextLabel("Max Freq:", 0, new Thickness(0)));
        maxFreqGrid.Children.Add(ValueLabel("lblMaxFreq", "SweepStopFrequencyValueString", 1, new Thickness(10, 0, 0, 0)));
        maxFreqGrid.Children.Add(TextLabel("MHz", 2, new Thickness(10, 0, 0, 0)));
        mainPanel.Children.Add(maxFreqGrid);

        var versionGrid = AutoColumnGrid(2);
        versionGrid.Children.Add(TextLabel("SW Version:", 0, new Thickness(0)));
        versionGrid.Children.Add(ValueLabel("lblVersion", "VersionUi", 1, new Thickness(10, 0, 0, 0)));
        mainPanel.Children.Add(versionGrid);

        // Both bad-data labels use a fixed foreground brush instead of AppForeground, so they do
        // not follow theme changes.
        var badDataGrid = AutoColumnGrid(2);
        var badDataCaption = new Label
        {
            FontFamily = roboto,
            Content = "# Bad Data:",
            Foreground = new ImmutableSolidColorBrush(0xFFFF0000),
            Padding = new Thickness(0)
        };
        Grid.SetColumn(badDataCaption, 0);
        badDataGrid.Children.Add(badDataCaption);
        var lblBadDataPoints = Named(new Label
        {
            FontFamily = roboto,
            Foreground = new ImmutableSolidColorBrush(0xFFFF0000),
            Padding = new Thickness(10, 0, 0, 0)
        }, "lblBadDataPoints");
        Grid.SetColumn(lblBadDataPoints, 1);
        lblBadDataPoints.Bind(ContentControl.ContentProperty, new Binding("BadDataPointsUi"));
        badDataGrid.Children.Add(lblBadDataPoints);
        mainPanel.Children.Add(badDataGrid);

        ((ISupportInitialize)panel).EndInit();
        // The scope is attached after EndInit, once every Named call has run. Complete then marks
        // the scope as finished.
        NameScope.SetNameScope(panel, nameScope);
        nameScope.Complete();
    }

    /// <summary>
    /// The selector function is passed to the Style constructor, which supplies the starting
    /// selector. Setters are added in argument order.
    /// </summary>
    private static Style CreateStyle(Func<Selector?, Selector> selector, params Setter[] setters)
    {
        var style = new Style(selector);
        foreach (var setter in setters)
        {
            style.Setters.Add(setter);
        }

        return style;
    }

    /// <summary>
    /// Every column is Auto-sized. With 0 columns the grid has no definitions and uses its single
    /// implicit column.
    /// </summary>
    private static Grid AutoColumnGrid(int columns)
    {
        var grid = new Grid();
        for (var i = 0; i < columns; i++)
        {
            grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
        }

        return grid;
    }

    /// <summary>
    /// The text is created only to occupy layout space. Its zero-alpha brush keeps it invisible.
    /// </summary>
    private static TextBlock PlaceholderText()
    {
        return new TextBlock
        {
            HorizontalAlignment = HorizontalAlignment.Left,
            Foreground = new ImmutableSolidColorBrush(0x00FFFFFF),
            Text = "Empty"
        };
    }

    /// <summary>
    /// A dynamic resource reference keeps the label's foreground in step when AppForeground is
    /// replaced, for example by a theme change.
    /// </summary>
    private static void BindAppForeground(Label label)
    {
        label.Bind(TemplatedControl.ForegroundProperty, new DynamicResourceExtension("AppForeground"));
    }
}
