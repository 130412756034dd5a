// Stand-in for Telerik UI for WPF controls (Telerik.Windows.Controls): each control is the plain WPF control
// of the nearest kind, with the properties, events and attached properties the client sets or reads.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Telerik.Windows;

[assembly: XmlnsPrefix("http://schemas.telerik.com/2008/xaml/presentation", "telerik")]
[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]
[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls.GridView")]
[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Data")]
[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows")]

namespace Telerik.Windows
{
    public delegate void RadRoutedEventHandler(object sender, RadRoutedEventArgs e);

    public class RadRoutedEventArgs : RoutedEventArgs
    {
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
        /// <summary>
        /// Only stored here, so no theme is applied; Telerik restyles its controls with the theme
        /// that is set.
        /// </summary>
        public static Theme ApplicationTheme { get; set; }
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

    public class RadMenuItem : HeaderedItemsControl
    {
        public static readonly RoutedEvent ClickEvent =
            EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(RadMenuItem));

        public event RadRoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        protected override void OnMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            RaiseEvent(new RadRoutedEventArgs(ClickEvent, this));
            if (ItemsControlFromItemContainer(this) is ContextMenu menu) menu.IsOpen = false;
        }
    }

    public class RadContextMenu : ContextMenu
    {
        protected override bool IsItemItsOwnContainerOverride(object item) => item is RadMenuItem || base.IsItemItsOwnContainerOverride(item);

        // Set on an element, the menu becomes that element's context menu, so it opens over it and takes its DataContext.
        public static readonly DependencyProperty ContextMenuProperty =
            DependencyProperty.RegisterAttached("ContextMenu", typeof(RadContextMenu), typeof(RadContextMenu),
                new PropertyMetadata(null, (d, e) => { if (d is FrameworkElement fe) fe.ContextMenu = (ContextMenu)e.NewValue; }));

        public static RadContextMenu GetContextMenu(DependencyObject element) => (RadContextMenu)element.GetValue(ContextMenuProperty);
        public static void SetContextMenu(DependencyObject element, RadContextMenu value) => element.SetValue(ContextMenuProperty, value);
    }

    // A text box whose number is Value: what the user types, or spins with the Up and Down keys (by 1).
    public class RadNumericUpDown : TextBox
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double?), typeof(RadNumericUpDown),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((RadNumericUpDown)d).ShowValue()));

        public double? Value
        {
            get { return (double?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private double? TypedValue => double.TryParse(Text, NumberStyles.Any, CultureInfo.CurrentCulture, out double number) ? number : (double?)null;

        private void ShowValue()
        {
            if (TypedValue != Value) Text = Value?.ToString(CultureInfo.CurrentCulture) ?? "";
        }

        // Text that is not a number leaves Value as it was; empty text clears it.
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (string.IsNullOrWhiteSpace(Text)) Value = null;
            else if (TypedValue.HasValue) Value = TypedValue;
        }

        protected override void OnPreviewKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Key != System.Windows.Input.Key.Up && e.Key != System.Windows.Input.Key.Down) return;
            Value = (Value ?? 0) + (e.Key == System.Windows.Input.Key.Up ? 1 : -1);
            e.Handled = true;
        }
    }

    public enum MaskType { Simple }

    public class RadMaskedTextInput : TextBox
    {
        public string Value => Text;

        /// <summary>
        /// Mask, MaskType and the settings below are only stored; typed text is not checked against
        /// the mask, while the Telerik control enforces it.
        /// </summary>
        public string Mask { get; set; }
        public MaskType MaskType { get; set; }
        public object EmptyContent { get; set; }
        public SelectionOnFocus SelectionOnFocus { get; set; }
        public bool ExerciseMaskOnPreview { get; set; }
        public bool RefreshOnMaskChanged { get; set; }
    }

    public enum SelectionOnFocus { CaretToBeginField, CaretToEnd }

    public enum InputMode { DatePicker, DateTimePicker }

    public class RadDateTimePicker : DatePicker
    {
        public static readonly DependencyProperty InputModeProperty =
            DependencyProperty.Register("InputMode", typeof(InputMode), typeof(RadDateTimePicker), new PropertyMetadata(InputMode.DateTimePicker));

        /// <summary>
        /// Only stored here: the picker stays a date-only DatePicker, while the Telerik picker in
        /// DateTimePicker mode also takes a time.
        /// </summary>
        public InputMode InputMode
        {
            get { return (InputMode)GetValue(InputModeProperty); }
            set { SetValue(InputModeProperty, value); }
        }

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
