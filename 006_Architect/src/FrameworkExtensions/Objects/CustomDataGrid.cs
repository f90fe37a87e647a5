using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Architect.Dialogs;
using Architect.FrameworkExtensions.DataAnnotations;
using Architect.Properties;

namespace Architect.FrameworkExtensions.Objects
{
    public class CustomDataGrid : DataGrid
    {
        /// <summary>
        /// The styles live on the grid itself as attached values. OnAutoGeneratingColumn reads them
        /// from this instance only while a column is being generated, so setting one afterwards
        /// does not restyle columns that already exist.
        /// </summary>
        public static readonly DependencyProperty CheckBoxStyleProperty =
            DependencyProperty.RegisterAttached("CheckBoxStyle", typeof(Style), typeof(CustomDataGrid), new PropertyMetadata(null));

        public static readonly DependencyProperty ComboBoxStyleProperty =
            DependencyProperty.RegisterAttached("ComboBoxStyle", typeof(Style), typeof(CustomDataGrid), new PropertyMetadata(null));

        /// <summary>
        /// Unlike its siblings, this attached value holds a DataGrid rather than a Style.
        /// </summary>
        public static readonly DependencyProperty ColumnInformationProperty =
            DependencyProperty.RegisterAttached("ColumnInformation", typeof(DataGrid), typeof(CustomDataGrid), new PropertyMetadata(null));

        public static readonly DependencyProperty EditingStringStyleProperty =
            DependencyProperty.RegisterAttached("EditingStringStyle", typeof(Style), typeof(CustomDataGrid), new PropertyMetadata(null));

        public static readonly DependencyProperty EditingIntegerStyleProperty =
            DependencyProperty.RegisterAttached("EditingIntegerStyle", typeof(Style), typeof(CustomDataGrid), new PropertyMetadata(null));

        public static readonly DependencyProperty EditingDecimalStyleProperty =
            DependencyProperty.RegisterAttached("EditingDecimalStyle", typeof(Style), typeof(CustomDataGrid), new PropertyMetadata(null));

        public static readonly DependencyProperty EditingComboBoxStyleProperty =
            DependencyProperty.RegisterAttached("EditingComboBoxStyle", typeof(Style), typeof(CustomDataGrid), new PropertyMetadata(null));

        public static readonly DependencyProperty ButtonCellStyleProperty =
            DependencyProperty.RegisterAttached("ButtonCellStyle", typeof(Style), typeof(CustomDataGrid), new PropertyMetadata(null));

        public static readonly DependencyProperty ImageCellStyleProperty =
            DependencyProperty.RegisterAttached("ImageCellStyle", typeof(Style), typeof(CustomDataGrid), new PropertyMetadata(null));

        public static readonly DependencyProperty StringCellStyleProperty =
            DependencyProperty.RegisterAttached("StringCellStyle", typeof(Style), typeof(CustomDataGrid), new PropertyMetadata(null));

        public static readonly DependencyProperty StringLeftAlignmentCellStyleProperty =
            DependencyProperty.RegisterAttached("StringLeftAlignmentCellStyle", typeof(Style), typeof(CustomDataGrid), new PropertyMetadata(null));

        public static readonly DependencyProperty IntegerCellStyleProperty =
            DependencyProperty.RegisterAttached("IntegerCellStyle", typeof(Style), typeof(CustomDataGrid), new PropertyMetadata(null));

        public static readonly DependencyProperty DecimalCellStyleProperty =
            DependencyProperty.RegisterAttached("DecimalCellStyle", typeof(Style), typeof(CustomDataGrid), new PropertyMetadata(null));

        /// <summary>
        /// Display index of the anchor column, or -1 when unknown. The mouse handlers and
        /// select-all set it, and paste reads it as a fallback start column.
        /// </summary>
        private int indexCurrentColumn = -1;

        /// <summary>
        /// Index in Items of the anchor row, or -1 when unknown. It pairs with indexCurrentColumn
        /// to give the paste start position.
        /// </summary>
        private int indexCurrentRow = -1;

        /// <summary>
        /// Class command bindings fire for every instance of this type and its subclasses, so no
        /// per-instance binding setup is needed.
        /// </summary>
        static CustomDataGrid()
        {
            var executedPasteCommandBinding = new CommandBinding(ApplicationCommands.Paste, OnExecutedPasteInternal, OnCanExecutePasteInternal);
            CommandManager.RegisterClassCommandBinding(typeof(CustomDataGrid), executedPasteCommandBinding);

            var executedDeleteCommandBinding = new CommandBinding(ApplicationCommands.Delete, OnExecutedDeleteInternal, OnCanExecuteDeleteInternal);
            CommandManager.RegisterClassCommandBinding(typeof(CustomDataGrid), executedDeleteCommandBinding);

            var executedSelectAllCommandBinding = new CommandBinding(ApplicationCommands.SelectAll, OnExecutedSelectAllInternal, OnCanExecuteSelectAllInternal);
            CommandManager.RegisterClassCommandBinding(typeof(CustomDataGrid), executedSelectAllCommandBinding);
        }

        /// <summary>
        /// Each Execute/CanExecute pair lets outside code take over a command. Setting Handled on
        /// the args inside a handler skips the grid's built-in behaviour.
        /// </summary>
        public event ExecutedRoutedEventHandler ExecutePasteEvent;

        public event CanExecuteRoutedEventHandler CanExecutePasteEvent;

        public event ExecutedRoutedEventHandler ExecuteDeleteEvent;

        public event CanExecuteRoutedEventHandler CanExecuteDeleteEvent;

        public event ExecutedRoutedEventHandler ExecuteSelectAllEvent;

        public event CanExecuteRoutedEventHandler CanExecuteSelectAllEvent;

        /// <summary>
        /// Product used to detect a fully selected grid. For example, 3 columns and 4 items give
        /// 12, and selecting 12 or more cells counts as everything.
        /// </summary>
        private int TotalNumberOfCells
        {
            get { return Columns.Count * Items.Count; }
        }

        /// <summary>
        /// Stores the first selected cell as the paste anchor once a click or drag ends. On an
        /// early return base.OnMouseUp is not called, and a right click over a single selected cell
        /// keeps the anchor recorded by OnMouseDown.
        /// </summary>
        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            if (!SelectedCells.Any() ||
                (e.ChangedButton == MouseButton.Right && SelectedCells.Count == 1))
            {
                return;
            }

            DataGridCellInfo current = SelectedCells[0];
            this.indexCurrentRow = this.Items.IndexOf(current.Item);
            this.indexCurrentColumn = current.Column.DisplayIndex;

            base.OnMouseUp(e);
        }

        /// <summary>
        /// A left press clears the anchor so the next OnMouseUp sets it from the new selection. A
        /// right press records the clicked cell as the anchor, so that a paste from a context menu
        /// starts where the user clicked.
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.indexCurrentColumn = this.indexCurrentRow = -1;
            }

            if (e.RightButton == MouseButtonState.Pressed)
            {
                DependencyObject obj = (DependencyObject)e.OriginalSource;
                // Walks up the visual tree from the hit element. It also stops at a column header,
                // so a right click on a header leaves the stored anchor unchanged.
                while (obj != null && !(obj is DataGridCell) && !(obj is DataGridColumnHeader))
                {
                    obj = VisualTreeHelper.GetParent(obj);
                }

                if (obj == null)
                {
                    return;
                }

                if (obj is DataGridCell cell)
                {
                    DataGridCell clickedCell = obj as DataGridCell;
                    this.indexCurrentColumn = clickedCell.Column.DisplayIndex;

                    // The cell only gives the column. The row container is found further up, and
                    // IndexFromContainer turns it into an item index.
                    while (obj != null && !(obj is DataGridRow))
                    {
                        obj = VisualTreeHelper.GetParent(obj);
                    }

                    DataGridRow clickedRow = obj as DataGridRow;
                    this.indexCurrentRow = this.ItemContainerGenerator.IndexFromContainer(clickedRow);
                }
            }
        }

        /// <summary>
        /// When no subscriber handles the query, paste is always enabled. Marking the args handled
        /// ends the CanExecute routing here.
        /// </summary>
        protected virtual void OnCanExecutePaste(object target, CanExecuteRoutedEventArgs args)
        {
            if (CanExecutePasteEvent != null)
            {
                CanExecutePasteEvent(target, args);
                if (args.Handled)
                {
                    return;
                }
            }

            var current = CurrentCell;
            args.CanExecute = true;
            args.Handled = true;
        }

        /// <summary>
        /// Pastes a block of clipboard lines into consecutive rows, one value per column, starting
        /// at the anchor. When the block is exhausted inside a larger row selection, it can repeat
        /// the block down that selection.
        /// </summary>
        [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "The user can paste any type of data in these paste methods, so we cannot foresee the types of exceptions, and have to just ignore any errors. This is why generic exception is required here.")]
        protected virtual void OnExecutedPaste(object target, ExecutedRoutedEventArgs args)
        {
            if (ExecutePasteEvent != null)
            {
                ExecutePasteEvent(target, args);
                if (args.Handled)
                {
                    return;
                }
            }

            // Yields an empty list when the clipboard holds neither CSV nor text. The row loop
            // then runs no iterations.
            List<string[]> textLines = ParseClipboardData();
            bool rowAdded = false;
            bool pasteExceptionFound = false;
            bool confirmationOverride = true;

            // These locals take precedence over the fields of the same name. A selected whole row
            // starts at column 0. A cell selection uses the stored anchor, falling back to
            // CurrentItem and CurrentColumn. With no selection the paste is abandoned.
            int indexCurrentRow = -1,
                indexCurrentColumn = -1;
            if (this.SelectedIndex != -1)
            {
                indexCurrentRow = this.SelectedIndex;
                indexCurrentColumn = 0;
            }
            else if (SelectedCells.Any())
            {
                indexCurrentRow = this.indexCurrentRow == -1 ? this.Items.IndexOf(CurrentItem) : this.indexCurrentRow;
                indexCurrentColumn = this.indexCurrentColumn == -1 ? CurrentColumn.DisplayIndex : this.indexCurrentColumn;
            }
            else
            {
                return;
            }

            // This is the index of the last item, not a count. For example, 5 items give 4.
            int numberOfRows = Items.Count - 1;

            // The override warning is considered only when the last item index exceeds the start
            // row plus one. For example, with 5 items a start at row 2 qualifies (4 > 3) but a
            // start at row 3 does not (4 > 4 is false).
            if (numberOfRows > indexCurrentRow + 1)
            {
                // Consider we have already x rows added. If you have x rows that want to pasted, that is fine and we don't care
                // about the rows already in the grid. But if the text has 10 rows, then our paste will need 10-x more rows to be
                // able to display all the pasted items.
                int difference = textLines.Count - textLines.FindAll(x => x.Length == 0).Count;

                // Warns when the selection covers fewer rows than the non-empty clipboard lines.
                // For cells, the covered rows run from the start to the item of the last
                // SelectedCells entry. For example, start 2 and last item 3 give 2 rows, which is
                // fewer than 3 lines.
                if ((this.SelectedIndex != -1 && this.SelectedItems.Count < difference) ||
                    (SelectedCells.Any() &&
                    this.Items.IndexOf(SelectedCells[this.SelectedCells.Count - 1].Item) + 1 - indexCurrentRow < difference))
                {
                    // Any answer other than OK cancels the whole paste before anything is written.
                    if (CustomMessageBox.Show(TabularView.Paste_WarnNumberOfRows, ArchitectApplication.Instance.ApplicationName,
                        TabularView.Paste_ConfirmDataOverride, Architect.Properties.Resources.DialogButton_Yes, Visibility.Visible,
                        Architect.Properties.Resources.DialogButton_No, MessageBoxImage.Question) != MessageBoxResult.OK)
                    {
                        confirmationOverride = false;
                    }
                }
            }

            if (!confirmationOverride)
            {
                return;
            }

            int i = 0;
            // Item index of the last SelectedCells entry. It bounds both the blank-line restart
            // and the block repetition below.
            int lastIndex = this.Items.IndexOf(SelectedCells[SelectedCells.Count - 1].Item);
            // Advances the row and the clipboard line together. The loop ends after the last item
            // index or when the lines run out, and numberOfRows may grow inside it.
            for (int rowIndex = indexCurrentRow; rowIndex <= numberOfRows && i < textLines.Count; rowIndex++, i++)
            {
                // TrueForAll is true for an empty array, so an empty parsed line, such as the one
                // a trailing CRLF produces, counts as blank.
                bool blankLine = Array.TrueForAll(textLines[i], x => string.IsNullOrEmpty(x));
                bool isLastLine = (i == (textLines.Count - 1));
                bool lastIndexIsBiggerThanCurrentRowIndex = (rowIndex < lastIndex);
                // True when the selected row span is a whole multiple of the line count. For
                // example, start 0, lastIndex 5 and 3 lines give 6 % 3 == 0.
                bool numberOfSelectedCellsPerLineIsTheSameAsTheLengthOfNumberOfCopiedColumns = (((lastIndex - indexCurrentRow + 1) % textLines.Count) == 0);

                if (blankLine)
                {
                    if (!lastIndexIsBiggerThanCurrentRowIndex)
                    {
                        continue;
                    }

                    i = 0;
                }

                // Rows beyond the current Items are skipped rather than indexed.
                if (rowIndex >= this.Items.Count)
                {
                    continue;
                }

                // Making the row current before BeginEdit makes the edit, and the CommitEdit that
                // follows the columns, apply to this row.
                CurrentItem = this.Items[rowIndex];
                BeginEditCommand.Execute(null, this);
                int columnIndex = 0;
                // j walks display indexes to the right of the start column while columnIndex walks
                // the values. Values past the last column find no column and are dropped.
                for (int j = indexCurrentColumn; columnIndex < textLines[i].Length; columnIndex++, j++)
                {
                    DataGridColumn column = Columns.FirstOrDefault(x => x.DisplayIndex == j);

                    if (column != null)
                    {
                        // The target property is looked up by SortMemberPath. If none exists, the
                        // null PropertyInfo throws inside the try and is reported like any value
                        // that cannot be converted.
                        PropertyInfo propertyInfo = this.Items[rowIndex].GetType().GetProperty(column.SortMemberPath);

                        try
                        {
                            // The parsed or converted result is discarded. It only proves the text
                            // fits the type. On an exception (for example "abc" into an int
                            // column) this cell is skipped, the flag is set and the remaining
                            // cells are still tried.
                            if (propertyInfo.PropertyType.IsEnum)
                            {
                                Enum.Parse(propertyInfo.PropertyType, textLines[i][columnIndex]);
                            }
                            else
                            {
                                // Nullable types are unwrapped, so "5" validates for an int?
                                // property. An empty string still throws for numeric types and is
                                // flagged.
                                Type propType = Nullable.GetUnderlyingType(propertyInfo.PropertyType) ?? propertyInfo.PropertyType;
                                Convert.ChangeType(textLines[i][columnIndex], propType, CultureInfo.CurrentCulture);
                            }

                            if (column != null)
                            {
                                // The actual write goes through the column's clipboard paste
                                // handling, not through the reflected property.
                                column.OnPastingCellClipboardContent(this.Items[rowIndex], textLines[i][columnIndex]);
                            }
                        }
                        catch
                        {
                            pasteExceptionFound = true;
                        }
                    }
                }

                CommitEditCommand.Execute(this, this);

                // Writing into the last item index lets the loop try one more row. If committing
                // that row added an item, the next iteration finds it; otherwise the Items.Count
                // guard skips it.
                if (rowIndex == numberOfRows)
                {
                    numberOfRows++;
                    rowAdded = true;
                }

                if (isLastLine && lastIndexIsBiggerThanCurrentRowIndex && numberOfSelectedCellsPerLineIsTheSameAsTheLengthOfNumberOfCopiedColumns)
                {
                    i = -1;
                }
            }

            // After rows were added, the selection collapses to the single start cell, with
            // indexCurrentColumn used as a position in Columns.
            if (rowAdded)
            {
                this.UnselectAll();
                UnselectAllCells();
                CurrentItem = this.Items[indexCurrentRow];
                SelectedCells.Add(new DataGridCellInfo(this.Items[indexCurrentRow], this.Columns[indexCurrentColumn]));
            }

            // A single notice covers every cell that could not be pasted.
            if (pasteExceptionFound)
            {
                CustomMessageBox.Show(TabularView.Paste_DataNotPasted, ArchitectApplication.Instance.ApplicationName, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Same pattern as paste: a subscriber may decide, otherwise delete is always enabled.
        /// </summary>
        protected void OnCanExecuteDelete(object sender, CanExecuteRoutedEventArgs e)
        {
            if (CanExecuteDeleteEvent != null)
            {
                CanExecuteDeleteEvent(sender, e);
                if (e.Handled)
                {
                    return;
                }
            }

            var current = CurrentCell;
            e.CanExecute = true;
            e.Handled = true;
        }

        /// <summary>
        /// Deletes whole rows when rows are selected, and otherwise clears the values behind each
        /// selected editable cell.
        /// </summary>
        protected void OnExecutedDelete(object sender, ExecutedRoutedEventArgs e)
        {
            if (ExecuteDeleteEvent != null)
            {
                ExecuteDeleteEvent(sender, e);
                if (e.Handled)
                {
                    return;
                }
            }

            if (!SelectedCells.Any())
            {
                return;
            }

            // Items implements IEditableCollectionView. A pending edit is cancelled, or committed
            // when it cannot be cancelled, and a pending new item is discarded and a fresh one
            // started, before anything is deleted or cleared.
            IEditableCollectionView editableCollectionView = Items;
            if (editableCollectionView.IsEditingItem)
            {
                if (editableCollectionView.CanCancelEdit)
                {
                    editableCollectionView.CancelEdit();
                }
                else
                {
                    editableCollectionView.CommitEdit();
                }
            }
            else if (editableCollectionView.IsAddingNew)
            {
                editableCollectionView.CancelNew();
                editableCollectionView.AddNew();
            }

            // Selecting every cell is promoted to a row selection so the base delete removes the
            // rows instead of clearing values.
            if (SelectedCells.Count >= TotalNumberOfCells)
            {
                this.SelectAll();
            }

            if (this.SelectedItems.Count > 0)
            {
                // Calls DataGrid's own single-argument OnExecutedDelete, which removes the
                // selected items. Nothing happens when row deletion is disabled.
                if (CanUserDeleteRows)
                {
                    OnExecutedDelete(e);
                }
            }
            else
            {
                // Each editable cell's property is found by the path of its clipboard binding and
                // set to null through reflection.
                foreach (DataGridCellInfo cellInfo in SelectedCells)
                {
                    DataGridColumn column = cellInfo.Column;
                    if (!column.IsReadOnly)
                    {
                        var bindingPath = ((Binding)column.ClipboardContentBinding).Path.Path;
                        PropertyInfo propInfo = cellInfo.Item.GetType().GetProperty(bindingPath);
                        // Cells whose path names no property on the item are skipped without
                        // error.
                        if (propInfo != null)
                        {
                            propInfo.SetValue(cellInfo.Item, null, null);
                        }
                    }
                }

                // Refreshing the default view re-reads every item so the cleared values show,
                // whether or not the items raise change notifications.
                CollectionViewSource.GetDefaultView(Items).Refresh();
            }
        }

        /// <summary>
        /// Same pattern as the other CanExecute handlers: select-all is enabled unless a subscriber
        /// decides otherwise.
        /// </summary>
        protected void OnCanExecuteSelectAll(object sender, CanExecuteRoutedEventArgs e)
        {
            if (CanExecuteSelectAllEvent != null)
            {
                CanExecuteSelectAllEvent(sender, e);
                if (e.Handled)
                {
                    return;
                }
            }

            var current = CurrentCell;
            e.CanExecute = true;
            e.Handled = true;
        }

        /// <summary>
        /// Acts as a toggle. When every cell is already selected it clears the selection; otherwise
        /// it selects all cells and moves the paste anchor to the first row and column.
        /// </summary>
        protected void OnExecutedSelectAll(object sender, ExecutedRoutedEventArgs e)
        {
            if (ExecuteSelectAllEvent != null)
            {
                ExecuteSelectAllEvent(sender, e);
                if (e.Handled)
                {
                    return;
                }
            }

            if (SelectedCells.Count >= TotalNumberOfCells)
            {
                this.UnselectAllCells();
            }
            else
            {
                this.SelectAllCells();
                this.indexCurrentRow = this.indexCurrentColumn = 0;
            }
        }

        /// <summary>
        /// Static class-binding handlers. Registration on this type guarantees the target is a
        /// CustomDataGrid, and each handler forwards to the overridable instance method.
        /// </summary>
        private static void OnExecutedPasteInternal(object target, ExecutedRoutedEventArgs args)
        {
            ((CustomDataGrid)target).OnExecutedPaste(target, args);
        }

        private static void OnCanExecutePasteInternal(object target, CanExecuteRoutedEventArgs args)
        {
            ((CustomDataGrid)target).OnCanExecutePaste(target, args);
        }

        private static void OnExecutedDeleteInternal(object sender, ExecutedRoutedEventArgs e)
        {
            ((CustomDataGrid)sender).OnExecutedDelete(sender, e);
        }

        private static void OnCanExecuteDeleteInternal(object sender, CanExecuteRoutedEventArgs e)
        {
            ((CustomDataGrid)sender).OnCanExecuteDelete(sender, e);
        }

        private static void OnExecutedSelectAllInternal(object sender, ExecutedRoutedEventArgs e)
        {
            ((CustomDataGrid)sender).OnExecutedSelectAll(sender, e);
        }

        private static void OnCanExecuteSelectAllInternal(object sender, CanExecuteRoutedEventArgs e)
        {
            ((CustomDataGrid)sender).OnCanExecuteSelectAll(sender, e);
        }

        /// <summary>
        /// Prefers the CSV format over plain text. Each line becomes one string array, and the list
        /// is empty when the clipboard has neither format.
        /// </summary>
        private static List<string[]> ParseClipboardData()
        {
            List<string[]> result = new List<string[]>();
            IDataObject iData = Clipboard.GetDataObject();
            if (iData != null)
            {
                string[] formats = iData.GetFormats();
                if (formats.Contains(DataFormats.CommaSeparatedValue))
                {
                    // Splitting on CRLF with StringSplitOptions.None keeps empty entries. A
                    // trailing CRLF therefore adds a final empty line, which the regex turns into
                    // an empty array.
                    string[] textLines = ((string)iData.GetData(DataFormats.CommaSeparatedValue)).Split(new[] { "\r\n" }, StringSplitOptions.None);

                    foreach (string line in textLines)
                    {
                        string[] array = ParseCommaSeparatedText(line);
                        if (array != null)
                        {
                            result.Add(array);
                        }
                    }
                }
                else if (formats.Contains(DataFormats.Text))
                {
                    // Plain text is treated as tab-separated, one row per CRLF line.
                    result = ParseTabSeparatedText((string)iData.GetData(DataFormats.Text));
                }
            }

            return result;
        }

        /// <summary>
        /// Unlike the CSV path, whitespace-only lines are dropped here, while empty fields are
        /// kept. For example, "a\t\tb\r\nc\r\n" gives ["a","","b"] and ["c"].
        /// </summary>
        private static List<string[]> ParseTabSeparatedText(string text)
        {
            List<string[]> result = new List<string[]>();
            string[] textLines = text.Split(new[] { "\r\n" }, StringSplitOptions.None);

            foreach (string line in textLines)
            {
                if (!string.IsNullOrWhiteSpace(line))
                {
                    result.Add(line.Split(new[] { "\t" }, StringSplitOptions.None));
                }
            }

            return result;
        }

        /// <summary>
        /// Both comma and semicolon act as separators. A quoted field may contain separators. For
        /// example, a;"b,c" gives ["a","b,c"], and a,,b gives ["a","","b"] through the empty
        /// lookahead capture.
        /// </summary>
        private static string[] ParseCommaSeparatedText(string line)
        {
            // Matches comma separated lines according to RFC4180 (roughly) http://tools.ietf.org/html/rfc4180
            var matches = Regex.Matches(line, @"\s?((?<x>(?=[,;]+))|""(?<x>([^""]|"""")+)""|""(?<x>)""|(?<x>[^,;]+))[,;]?", RegexOptions.ExplicitCapture);
            // Each captured field is trimmed, and doubled quotes inside it are collapsed to one.
            return matches.Cast<Match>().Select(m => m.Groups["x"].Value.Trim().Replace("\"\"", "\"")).ToArray();
        }

        /// <summary>
        /// Standard attached-property accessors. The grid passes itself as the element when it
        /// applies these styles to generated columns.
        /// </summary>
        public static void SetCheckBoxStyle(DependencyObject element, Style value)
        {
            element.SetValue(CheckBoxStyleProperty, value);
        }

        public static Style GetCheckBoxStyle(DependencyObject element)
        {
            return (Style)element.GetValue(CheckBoxStyleProperty);
        }

        public static void SetComboBoxStyle(DependencyObject element, Style value)
        {
            element.SetValue(ComboBoxStyleProperty, value);
        }

        public static Style GetComboBoxStyle(DependencyObject element)
        {
            return (Style)element.GetValue(ComboBoxStyleProperty);
        }

        public static void SetColumnInformation(DependencyObject element, DataGrid value)
        {
            element.SetValue(ColumnInformationProperty, value);
        }

        public static DataGrid GetColumnInformation(DependencyObject element)
        {
            return (DataGrid)element.GetValue(ColumnInformationProperty);
        }

        public static void SetEditingStringStyle(DependencyObject element, Style value)
        {
            element.SetValue(EditingStringStyleProperty, value);
        }

        public static Style GetEditingStringStyle(DependencyObject element)
        {
            return (Style)element.GetValue(EditingStringStyleProperty);
        }

        public static void SetEditingIntegerStyle(DependencyObject element, Style value)
        {
            element.SetValue(EditingIntegerStyleProperty, value);
        }

        public static Style GetEditingIntegerStyle(DependencyObject element)
        {
            return (Style)element.GetValue(EditingIntegerStyleProperty);
        }

        public static void SetEditingDecimalStyle(DependencyObject element, Style value)
        {
            element.SetValue(EditingDecimalStyleProperty, value);
        }

        public static Style GetEditingDecimalStyle(DependencyObject element)
        {
            return (Style)element.GetValue(EditingDecimalStyleProperty);
        }

        public static void SetEditingComboBoxStyle(DependencyObject element, Style value)
        {
            element.SetValue(EditingComboBoxStyleProperty, value);
        }

        public static Style GetEditingComboBoxStyle(DependencyObject element)
        {
            return (Style)element.GetValue(EditingComboBoxStyleProperty);
        }

        public static void SetButtonCellStyle(DependencyObject element, Style value)
        {
            element.SetValue(ButtonCellStyleProperty, value);
        }

        public static Style GetButtonCellStyle(DependencyObject element)
        {
            return (Style)element.GetValue(ButtonCellStyleProperty);
        }

        public static void SetImageCellStyle(DependencyObject element, Style value)
        {
            element.SetValue(ImageCellStyleProperty, value);
        }

        public static Style GetImageCellStyle(DependencyObject element)
        {
            return (Style)element.GetValue(ImageCellStyleProperty);
        }

        public static void SetStringCellStyle(DependencyObject element, Style value)
        {
            element.SetValue(StringCellStyleProperty, value);
        }

        public static Style GetStringCellStyle(DependencyObject element)
        {
            return (Style)element.GetValue(StringCellStyleProperty);
        }

        public static void SetStringLeftAlignmentCellStyle(DependencyObject element, Style value)
        {
            element.SetValue(StringLeftAlignmentCellStyleProperty, value);
        }

        public static Style GetStringLeftAlignmentCellStyle(DependencyObject element)
        {
            return (Style)element.GetValue(StringLeftAlignmentCellStyleProperty);
        }

        public static void SetIntegerCellStyle(DependencyObject element, Style value)
        {
            element.SetValue(IntegerCellStyleProperty, value);
        }

        public static Style GetIntegerCellStyle(DependencyObject element)
        {
            return (Style)element.GetValue(IntegerCellStyleProperty);
        }

        public static void SetDecimalCellStyle(DependencyObject element, Style value)
        {
            element.SetValue(DecimalCellStyleProperty, value);
        }

        public static Style GetDecimalCellStyle(DependencyObject element)
        {
            return (Style)element.GetValue(DecimalCellStyleProperty);
        }

        /// <summary>
        /// Hides columns whose property is marked not visible. It sets the header and read-only
        /// state from attributes, then picks styles by column kind and property type, and the first
        /// matching branch returns.
        /// </summary>
        protected override void OnAutoGeneratingColumn(DataGridAutoGeneratingColumnEventArgs e)
        {
            MemberDescriptor memberDescriptor = e.PropertyDescriptor as MemberDescriptor;

            DataGridColumnAttribute dataGridColumnAttribute;
            // A descriptor that is not a MemberDescriptor cancels the column, as does a
            // DataGridColumnAttribute with IsVisible false.
            if (memberDescriptor == null || !IsVisibleColumn(memberDescriptor, out dataGridColumnAttribute))
            {
                e.Cancel = true;
                return;
            }

            base.OnAutoGeneratingColumn(e);

            var displayAttribute = memberDescriptor.Attributes[typeof(DisplayAttribute)] as DisplayAttribute;

            // The parameter is used only when both attributes are present. For example, a display
            // name "Value {0}" with parameter "A" gives the header "Value A".
            string nameParameter = dataGridColumnAttribute != null && displayAttribute != null ? dataGridColumnAttribute.GetNameParameter(displayAttribute.ResourceType) : string.Empty;
            string name = displayAttribute != null ? displayAttribute.GetName() : string.Empty;

            // Without a DisplayAttribute the header is an empty string.
            e.Column.Header = !string.IsNullOrEmpty(nameParameter) ? string.Format(CultureInfo.CurrentCulture, name, nameParameter) : name;
            e.Column.IsReadOnly = dataGridColumnAttribute != null ? dataGridColumnAttribute.IsReadOnly : false;

            var checkBoxColumn = e.Column as DataGridCheckBoxColumn;
            if (checkBoxColumn != null)
            {
                checkBoxColumn.ElementStyle = GetCheckBoxStyle(this);
                ((Binding)checkBoxColumn.Binding).UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                return;
            }

            var comboBoxColumn = e.Column as DataGridComboBoxColumn;
            if (comboBoxColumn != null)
            {
                // Combo box columns reuse the plain string cell style, and get the editing style
                // only when writable.
                e.Column.CellStyle = GetStringCellStyle(this);

                if (!e.Column.IsReadOnly)
                {
                    comboBoxColumn.EditingElementStyle = GetEditingComboBoxStyle(this);
                }

                return;
            }

            // Nullable types are unwrapped so int? and decimal? pick the same styles as int and
            // decimal. A read-only string column keeps its cell style and falls through the later
            // checks, none of which match.
            Type propType = Nullable.GetUnderlyingType(e.PropertyType) ?? e.PropertyType;
            if (propType == typeof(string))
            {
                bool alignToLeft = dataGridColumnAttribute != null ? dataGridColumnAttribute.AlignToLeft : false;
                e.Column.CellStyle = alignToLeft ? GetStringLeftAlignmentCellStyle(this) : GetStringCellStyle(this);
                if (!e.Column.IsReadOnly)
                {
                    var column = e.Column as DataGridTextColumn;
                    if (column != null)
                    {
                        column.EditingElementStyle = GetEditingStringStyle(this);
                        return;
                    }
                }
            }

            if (propType == typeof(int))
            {
                e.Column.CellStyle = GetIntegerCellStyle(this);
                if (!e.Column.IsReadOnly)
                {
                    var column = e.Column as DataGridTextColumn;
                    if (column != null)
                    {
                        column.EditingElementStyle = GetEditingIntegerStyle(this);
                        return;
                    }
                }
            }

            // Decimal and float share the decimal styles. A type that matches no branch keeps the
            // grid's default styles.
            if (propType == typeof(decimal) || propType == typeof(float))
            {
                e.Column.CellStyle = GetDecimalCellStyle(this);
                if (!e.Column.IsReadOnly)
                {
                    var column = e.Column as DataGridTextColumn;
                    if (column != null)
                    {
                        column.EditingElementStyle = GetEditingDecimalStyle(this);
                        return;
                    }
                }
            }

            // Command and image columns get only a cell style, because they have no text editor.
            if (propType == typeof(ICommand))
            {
                e.Column.CellStyle = GetButtonCellStyle(this);
                return;
            }

            if (propType == typeof(ImageSource))
            {
                e.Column.CellStyle = GetImageCellStyle(this);
                return;
            }
        }

        /// <summary>
        /// A property without DataGridColumnAttribute is shown. With the attribute, its IsVisible
        /// decides. A null descriptor yields false and a null attribute.
        /// </summary>
        private static bool IsVisibleColumn(MemberDescriptor memberDescriptor, out DataGridColumnAttribute dataGridColumnAttribute)
        {
            if (memberDescriptor != null)
            {
                dataGridColumnAttribute = memberDescriptor.Attributes[typeof(DataGridColumnAttribute)] as DataGridColumnAttribute;

                if (dataGridColumnAttribute == null)
                {
                    return true;
                }

                return dataGridColumnAttribute.IsVisible;
            }

            dataGridColumnAttribute = null;
            return false;
        }
    }
}
