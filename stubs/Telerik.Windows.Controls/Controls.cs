// Stand-in for Telerik UI for WPF controls (Telerik.Windows.Controls): each control is the plain WPF control
// of the nearest kind, with the properties, events and attached properties the client sets or reads.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsPrefix("http://schemas.telerik.com/2008/xaml/presentation", "telerik")]
[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]
[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls.GridView")]
[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Data")]
[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows")]

namespace Telerik.Windows
{
    public class RadRoutedEventArgs : RoutedEventArgs
    {
        public RadRoutedEventArgs() { }
        public RadRoutedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source) { }
    }
}

namespace Telerik.Windows.Controls
{
    public class Theme
    {
    }

    public class Expression_DarkTheme : Theme
    {
    }

    public static class StyleManager
    {
        public static Theme ApplicationTheme { get; set; }

        public static readonly DependencyProperty ThemeProperty =
            DependencyProperty.RegisterAttached("Theme", typeof(Theme), typeof(StyleManager));

        public static Theme GetTheme(DependencyObject element) => (Theme)element.GetValue(ThemeProperty);
        public static void SetTheme(DependencyObject element, Theme value) => element.SetValue(ThemeProperty, value);
    }

    public class RadButton : Button
    {
    }

    public class RadRibbonButton : Button
    {
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(RadRibbonButton),
                new PropertyMetadata(null, (d, e) => ((RadRibbonButton)d).Content = e.NewValue));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
    }

    public class RadComboBox : ComboBox
    {
    }

    public class RadListBox : ListBox
    {
    }

    public class RadToolTip : ToolTip
    {
    }

    public class RadMenuItem : MenuItem
    {
    }

    public class RadContextMenu : ContextMenu
    {
        public static readonly DependencyProperty ContextMenuProperty =
            DependencyProperty.RegisterAttached("ContextMenu", typeof(RadContextMenu), typeof(RadContextMenu));

        public static RadContextMenu GetContextMenu(DependencyObject element) => (RadContextMenu)element.GetValue(ContextMenuProperty);
        public static void SetContextMenu(DependencyObject element, RadContextMenu value) => element.SetValue(ContextMenuProperty, value);
    }

    public class RadNumericUpDown : TextBox
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double?), typeof(RadNumericUpDown),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public double? Value
        {
            get { return (double?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public double Minimum { get; set; } = double.MinValue;
        public double Maximum { get; set; } = double.MaxValue;
        public int NumberDecimalDigits { get; set; }
    }

    public enum MaskType { None, Standard, Numeric, DateTime, Simple }

    public class RadMaskedTextInput : TextBox
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(string), typeof(RadMaskedTextInput),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    (d, e) => ((RadMaskedTextInput)d).Text = (string)e.NewValue));

        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            Value = Text;
        }

        public string Mask { get; set; }
        public MaskType MaskType { get; set; }
        public object EmptyContent { get; set; }
        public SelectionOnFocus SelectionOnFocus { get; set; }
        public bool ExerciseMaskOnPreview { get; set; }
        public bool RefreshOnMaskChanged { get; set; }
    }

    public enum SelectionOnFocus { Unchanged, SelectAll, CaretToBeginning, CaretToEnd, CaretToBeginField, Default }

    public class RadDateTimePicker : DatePicker
    {
        public static readonly DependencyProperty SelectedValueProperty =
            DependencyProperty.Register("SelectedValue", typeof(DateTime?), typeof(RadDateTimePicker),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    (d, e) => ((RadDateTimePicker)d).SelectedDate = (DateTime?)e.NewValue));

        public DateTime? SelectedValue
        {
            get { return (DateTime?)GetValue(SelectedValueProperty); }
            set { SetValue(SelectedValueProperty, value); }
        }

        public event SelectionChangedEventHandler SelectionChanged;

        protected override void OnSelectedDateChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectedDateChanged(e);
            SelectedValue = SelectedDate;
            SelectionChanged?.Invoke(this, e);
        }

        public System.Globalization.CultureInfo Culture { get; set; }
        public SelectionOnFocus SelectionOnFocus { get; set; }

        public DatePickerFormat DatePickerFormat
        {
            get { return SelectedDateFormat; }
            set { SelectedDateFormat = value; }
        }

        public DateTime? SelectableDateStart
        {
            get { return DisplayDateStart; }
            set { DisplayDateStart = value; }
        }
    }

    public class RadDatePicker : RadDateTimePicker
    {
    }
}
