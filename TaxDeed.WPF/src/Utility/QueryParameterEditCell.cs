/*
 * Supplies a Telerik grid column whose cell editor depends on the ReportParameter row being
 * edited. When editing starts, CreateCellEditElement copies the row's ParameterType, ComboListData
 * and ParamValue into the column's fields, then builds a combo box, text box, date picker,
 * date-time picker or signature button bound two-way to the column's DataMemberBinding path. The
 * binding writes back only when UpdateSourceWithEditorValue calls UpdateSource, which also returns
 * the editor's validation errors. These fields belong to the column, not to a row, so they hold
 * whatever row was loaded last.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using TaxDeed.Domain.Entities;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
using TaxDeed.WPF.Views;

namespace TaxDeed.WPF.Utility
{
    public class QueryParameterEditCell : GridViewDataColumn
    {
        /// <summary>
        /// Serialized table of choices for the current row; when it is non-null it forces a combo
        /// box editor whatever the type name says.
        /// </summary>
        private List<byte> _comboListData;
        /// <summary>
        /// Lowercased type name of the current row; the default "string" gives a text box if no row
        /// has been loaded yet.
        /// </summary>
        private string _dataType = "string";
        /// <summary>
        /// The current row's value as text, used to seed each new editor.
        /// </summary>
        private string _stringValue = string.Empty;

        public QueryParameterEditCell()
        {
            // Keeps the fields in step with the row when the data context changes; a context that
            // is not a ReportParameter leaves them as they were.
            this.DataContextChanged += this.HandleDataContextChanged;
        }

        private string TypeOfData
        {
            get { return _dataType; }
            set
            {
                // Lowercased so that, for example, "Date" and "DATE" both reach the "date" case in
                // both switches below.
                _dataType = value.ToLower();
            }
        }

        private List<byte> ComboList
        {
            get { return _comboListData; }
            set { _comboListData = value; }
        }

        /// <summary>
        /// Decodes ComboList into a table and turns it into choices, with an empty value and
        /// display first so the user can pick nothing. A table of two rows gives three items. The
        /// table is disposed once read, so the items keep only the strings copied out of it.
        /// </summary>
        private List<ComboListItem> GetComboListItems()
        {
            var result = new List<ComboListItem>();

            using (DataTable dataList = DataTableConverter.ConvertByteArrayToDataTable(ComboList.ToArray()))
            {
                ComboListItem comboListItem;

                comboListItem = new ComboListItem("", "");
                result.Add(comboListItem);

                for (int i = 0; i < dataList.Rows.Count; i++)
                {
                    // Each row is expected to have "value" and "display" columns, read by the
                    // DataRow constructor below.
                    comboListItem = new ComboListItem(dataList.Rows[i]);

                    result.Add(comboListItem);
                }
            }
            return result;
        }

        private void HandleDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var row = e.NewValue as ReportParameter;
            if (row != null)
            {
                this.TypeOfData = row.ParameterType;
                this.ComboList = row.ComboListData;

                this.StringValue = row.ParamValue;
            }
        }

        /// <summary>
        /// Chooses and seeds the editor. The row's fields are reloaded first because the column's
        /// fields may still hold another row's values. A non-null ComboList wins over TypeOfData;
        /// otherwise the switch picks by type name, and a name not listed returns a null editor.
        /// </summary>
        public override FrameworkElement CreateCellEditElement(GridViewCell cell, object dataItem)
        {
            Binding valueBinding = this.CreateValueBinding();

            FrameworkElement frameworkElementEditor = null;

            var item = dataItem as ReportParameter;
            if (item != null)
            {
                this.TypeOfData = item.ParameterType;
                this.ComboList = item.ComboListData;
                this.StringValue = item.ParamValue;
            }

            if (ComboList != null)
            {
                frameworkElementEditor = new RadComboBox();

                // BindingTarget tells the grid which editor property holds the value, and must
                // match the property bound on the next line.
                this.BindingTarget = Selector.SelectedValueProperty;

                frameworkElementEditor.SetBinding(RadComboBox.SelectedValueProperty, valueBinding);
                var editorControl = frameworkElementEditor as RadComboBox;

                editorControl.ItemsSource = this.GetComboListItems();
                // Selection matches StringValue against each item's Value text, not its Display
                // text.
                editorControl.SelectedValuePath = "Value";
                // Seeds the editor from the row's value.
                editorControl.SelectedValue = this.GetString();
            }
            else
            {
                switch (TypeOfData)
                {
                    // All these type names share a plain text box; the text is not checked here,
                    // and text that cannot be converted shows up only as a validation error when
                    // the binding updates its source.
                    case "string":
                    case "long":
                    case "double":
                    case "decimal":
                    case "money":
                    case "short":
                    case "int32":
                    case "int64":
                    case "int":
                        frameworkElementEditor = new TextBox();
                        this.BindingTarget = TextBox.TextProperty;
                        frameworkElementEditor.SetBinding(TextBox.TextProperty, valueBinding);
                        var editorControl = frameworkElementEditor as TextBox;
                        editorControl.Text = this.GetString();
                        break;
                    case "date":
                        frameworkElementEditor = new RadDatePicker();
                        this.BindingTarget = RadDateTimePicker.SelectedDateProperty;
                        frameworkElementEditor.SetBinding(RadDateTimePicker.SelectedDateProperty, valueBinding);
                        var datePicker = frameworkElementEditor as RadDatePicker;
                        // GetDate returns MinValue when StringValue does not parse, and that value
                        // is replaced with today at midnight, so an empty parameter opens on
                        // today's date.
                        datePicker.SelectedDate = this.GetDate();
                        if (datePicker.SelectedDate == DateTime.MinValue)
                        {
                            datePicker.SelectedDate = DateTime.Now.Date;
                        }
                        datePicker.SelectionOnFocus = SelectionOnFocus.CaretToEnd;
                        break;
                    case "datetime":
                        frameworkElementEditor = new RadDateTimePicker();
                        this.BindingTarget = RadDateTimePicker.SelectedDateProperty;
                        frameworkElementEditor.SetBinding(RadDateTimePicker.SelectedDateProperty, valueBinding);
                        var dateTimePicker = frameworkElementEditor as RadDateTimePicker;
                        // Same fallback as the date case but keeping the time, so an unparsable
                        // value opens on the current date and time.
                        dateTimePicker.SelectedDate = this.GetDateTime();
                        if (dateTimePicker.SelectedDate == DateTime.MinValue)
                        {
                            dateTimePicker.SelectedDate = DateTime.Now;
                        }
                        dateTimePicker.SelectionOnFocus = SelectionOnFocus.CaretToEnd;
                        break;

                        // The signature editor is a button with no value binding; it writes to the
                        // row itself, and UpdateSourceWithEditorValue finds no binding for this
                        // type and returns no errors.
                        case "signature":

                        var editorButton = new RadButton()
                        {
                            Content = "Sign",                            
                        };
                        editorButton.Command = new DelegateCommand((x) =>
                        {

                            // The parameter is the row item passed in as dataItem.
                            var rpt = (ReportParameter)dataItem;
                            var dialog = new SignatureWindow(rpt.Prompt);
                            dialog.ShowDialog();
                            // DialogResult is null if the window closed without setting it;
                            // GetValueOrDefault treats that like cancel, which clears ParamValue
                            // and leaves ImageBytes as it was.
                            if (dialog.DialogResult.GetValueOrDefault())
                            {
                                rpt.ImageBytes = dialog.Signature;
                                rpt.ParamValue = "Signature Set";
                            }
                            else
                                rpt.ParamValue = null;
                        });
                    frameworkElementEditor = editorButton;

                    break;
                }

            }

            return frameworkElementEditor;
        }

        /// <summary>
        /// Builds a new binding for each editor on the same path as DataMemberBinding, which
        /// therefore must be set; with no Source it resolves against the editor's data context.
        /// Explicit means edits never reach the row until UpdateSource is called, and
        /// ValidatesOnExceptions with NotifyOnValidationError turns exceptions thrown while
        /// writing, such as text that cannot become a number, into validation errors.
        /// </summary>
        private Binding CreateValueBinding()
        {
            Binding binding = new Binding();
            binding.Mode = BindingMode.TwoWay;
            binding.NotifyOnValidationError = true;
            binding.ValidatesOnExceptions = true;
            binding.UpdateSourceTrigger = UpdateSourceTrigger.Explicit;
            binding.Path = new PropertyPath(this.DataMemberBinding.Path.Path);
            return binding;
        }

        /// <summary>
        /// Carries StringValue over when the grid copies this column; type and combo data are not
        /// copied, but CreateCellEditElement reloads them from the row.
        /// </summary>
        public override void CopyPropertiesFrom(Telerik.Windows.Controls.GridViewColumn source)
        {
            base.CopyPropertiesFrom(source);
            var stringColumn = source as QueryParameterEditCell;
            if (stringColumn != null)
            {
                this.StringValue = stringColumn.StringValue;
            }
        }

        public string StringValue
        {
            get { return _stringValue; }
            set { _stringValue = value; }
        }

        private string GetString()
        {
            return this.StringValue;
        }

        /// <summary>
        /// TryParse sets dt to DateTime.MinValue on failure, so an empty or unparsable string
        /// returns MinValue; on success the time part is dropped.
        /// </summary>
        private DateTime GetDate()
        {
            var dt = DateTime.MinValue;
            DateTime.TryParse(this.StringValue, out dt);
            return dt.Date;
        }

        /// <summary>
        /// Same parse as GetDate, but the time of day is kept.
        /// </summary>
        private DateTime GetDateTime()
        {
            var dt = DateTime.MinValue;
            DateTime.TryParse(this.StringValue, out dt);
            return dt;
        }

        /// <summary>
        /// Commits the editor's value to the row. It must find the same editor type
        /// CreateCellEditElement built, so its branches mirror that method: combo box when
        /// ComboList is set, otherwise the type-name switch. The binding is read back from the
        /// editor's local value and pushed with UpdateSource, then each validation error on the
        /// editor is returned as text. An empty list means the commit raised no errors or there was
        /// no binding, as with the signature button.
        /// </summary>
        public override IList<string> UpdateSourceWithEditorValue(GridViewCell gridViewCell)
        {
            var strErrors = new List<string>();
            FrameworkElement frameworkElementEditor = null;
            BindingExpression bindingExpr = null;
            if (ComboList == null)
            {
                switch (TypeOfData)
                {
                    case "string":
                    case "long":
                    case "double":
                    case "decimal":
                    case "money":
                    case "short":
                    case "int32":
                    case "int64":
                    case "int":
                        frameworkElementEditor = gridViewCell.GetEditingElement() as TextBox;
                        bindingExpr = frameworkElementEditor.ReadLocalValue(TextBox.TextProperty) as BindingExpression;
                        break;
                    case "date":
                        frameworkElementEditor = gridViewCell.GetEditingElement() as RadDatePicker;
                        bindingExpr = frameworkElementEditor.ReadLocalValue(RadDatePicker.SelectedDateProperty) as BindingExpression;
                        break;
                    case "datetime":
                        frameworkElementEditor = gridViewCell.GetEditingElement() as RadDateTimePicker;
                        bindingExpr = frameworkElementEditor.ReadLocalValue(RadDateTimePicker.SelectedDateProperty) as BindingExpression;
                        break;
                }
            }
            else
            {
                frameworkElementEditor = gridViewCell.GetEditingElement() as RadComboBox;
                bindingExpr = frameworkElementEditor.ReadLocalValue(RadComboBox.SelectedValueProperty) as BindingExpression;
            }
            if (bindingExpr != null)
            {
                bindingExpr.UpdateSource();
                foreach (var e in Validation.GetErrors(frameworkElementEditor))
                {
                    strErrors.Add(e.ErrorContent.ToString());
                }
            }
            return strErrors.ToList();
        }
    }

    /// <summary>
    /// One choice in the combo editor: Value is what is written to the row through
    /// SelectedValuePath, Display is what the user sees.
    /// </summary>
    public class ComboListItem
    {
        public ComboListItem(string value, string display)
        {
            this.Value = value;
            this.Display = display;
        }

        public ComboListItem(DataRow row)
        {
            // A DBNull cell leaves the matching property null rather than an empty string.
            if (row["value"] != DBNull.Value)
            {
                this.Value = row["value"].ToString();
            }
            if (row["display"] != DBNull.Value)
            {
                this.Display = row["display"].ToString();
            }
        }

        public string Value { get; set; }

        public string Display { get; set; }

        /// <summary>
        /// The combo box shows this text for each item, since no display member path is set on it.
        /// </summary>
        public override string ToString()
        {
            return this.Display;
        }

    }
}
