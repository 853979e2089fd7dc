/*
 * Edits two groups of scan settings: the default pattern selection, kept as GUID strings in
 * application settings, and file-type categories with a weight, a typical-scan flag and
 * extensions, kept in LocalStoredConfig as packed strings. The Elements getter parses the stored
 * category strings into FileTypeExtension rows for the grid, with the exclusion row built first.
 * SaveExtensionList turns the rows back into strings: row 0's extensions go to the exclude list
 * and the rest go to the categories. A shared toRefresh flag makes the next read of
 * SelectedPatterns or Elements reload from storage, and RefreshContext arms it before raising
 * change notifications. Grid and text-box handlers check category names and duplicate extensions
 * before edits commit or are saved.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using DLPConsoleWPF.Common;
using DLPConsoleWPF.Screens.ScanSettings;
using Forms = System.Windows.Forms;

namespace DLPConsoleWPF.Screens
{
    /// <summary>
    /// Interaction logic for FileTypesSettingsPanel.xaml
    /// </summary>
    public partial class FileTypesSettingsPanel : System.Windows.Controls.UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Base name for added categories; NewCategory appends " (n)" when the base name is already
        /// taken.
        /// </summary>
        private const string CATEGORY_DEFAULT_NAME = "NewCategory";
        /// <summary>
        /// Reserved name, rejected in any letter case by EditControl_TextChanged after trimming.
        /// </summary>
        private const string OTHER_CATEGORY_NAME = "OTHER";
        /// <summary>
        /// Category name of the exclusion row; ValidateForDuplicateExtensions does not check a row
        /// with this name.
        /// </summary>
        private const string EXCLUDE_CATEGORY_NAME = "Ignore File Types";

        /// <summary>
        /// Cached pattern selection; the SelectedPatterns setter mirrors it into Settings.Default.
        /// </summary>
        private List<Guid> _selectedPatterns;

        private RelayCommand _addCategoryCommand;
        private RelayCommand _remCategoryCommand;
        private ObservableCollection<CustomCriteriaCategoryViewModel> _myCriteria;
        private ObservableCollection<SystemCriteriaCategoryViewModel> _systemCriteria;

        private ScanSettingsPatternsViewModel patternsViewModel;

        /// <summary>
        /// Shared by the SelectedPatterns and Elements getters: whichever of them runs a rebuild
        /// clears it. The ExcludeList getter sets it on every read.
        /// </summary>
        bool toRefresh;

        ObservableCollection<string> excludeList;
        /// <summary>
        /// Rows bound to the grid; after a rebuild, index 0 is the exclusion row, which the Skip(1)
        /// loops below leave out.
        /// </summary>
        public ObservableCollection<FileTypeExtension> _elements = new ObservableCollection<FileTypeExtension>();

        public event PropertyChangedEventHandler PropertyChanged;

        public FileTypesSettingsPanel()
        {
            // Set before InitializeComponent so the XAML bindings resolve against this panel's own
            // properties from the start.
            DataContext = this;

            InitializeComponent();
            // Leaving the tree copies its checked patterns into SelectedPatterns, whose setter
            // rewrites the stored selection.
            defaultCriteriaTree.LostFocus += new RoutedEventHandler(defaultCriteriaTree_LostFocus);

            // Weights 0 to 10 fit the two-digit weight field that SaveExtensionList writes and
            // Elements reads.
            weightSlider.Data = new List<int>() { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };
            
        }

        /// <summary>
        /// Pushes the persisted selection into the tree; it needs the tree's view model to exist,
        /// so it is called after the control has loaded.
        /// </summary>
        public void BeginLoad()
        {
            // Reading the two lists builds their rows, which SelectByGuids then checks.
            if (defaultCriteriaTree.ViewModel.MyCriteria != null && defaultCriteriaTree.ViewModel.SystemCriteria != null)
                defaultCriteriaTree.ViewModel.SelectByGuids(SelectedPatterns);
        }

        private void defaultCriteriaTree_LostFocus(object sender, RoutedEventArgs e)
        {
            SelectedPatterns = defaultCriteriaTree.ViewModel.GetSelectedPatterns();
        }

        /// <summary>
        /// Same capture as the tree handler, for when the surrounding panel loses focus.
        /// </summary>
        private void OnScanDefaultsPanelLostFocus(object sender, RoutedEventArgs e)
        {
            SelectedPatterns = defaultCriteriaTree.ViewModel.GetSelectedPatterns();
        }

        public void RefreshContext()
        {
            defaultCriteriaTree.ViewModel.RefreshView();

            // An empty property name tells WPF bindings that every property of this object
            // changed.
            NotifyPropertyChanged("");

            // Each notification can run a getter that clears toRefresh, so it is re-armed before
            // each one; the final set leaves the next read reloading from storage as well.
            toRefresh = true;
            NotifyPropertyChanged("Elements");
            toRefresh = true;
            NotifyPropertyChanged("ExcludeList");
            toRefresh = true;
        }

        public List<Guid> SelectedPatterns
        {
            get
            {
                // Rebuilds on first use or after a refresh; new Guid throws FormatException if a
                // stored string is not a valid GUID.
                if (null == _selectedPatterns || toRefresh)
                {
                    _selectedPatterns = new List<Guid>();
                    if (DLPConsoleWPF.Properties.Settings.Default.PatternDefaultSelectionCollection != null)
                    {
                        foreach (string pattern in Properties.Settings.Default.PatternDefaultSelectionCollection)
                        {
                            _selectedPatterns.Add(new Guid(pattern));
                        }
                    }
                    toRefresh = false;
                }
                return _selectedPatterns;
            }
            set
            {
                // Compares references, so assigning the same list instance writes nothing.
                if (_selectedPatterns != value)
                {
                    _selectedPatterns = value;

                    if (Properties.Settings.Default.PatternDefaultSelectionCollection == null)
                    {
                        // Creates the settings collection on first save, so Clear and Add below
                        // always have a target.
                        Properties.Settings.Default.PatternDefaultSelectionCollection = new StringCollection();
                    }
                    // Clear then refill, so the stored strings follow the list's order exactly.
                    // Only the in-memory Settings.Default changes here.
                    Properties.Settings.Default.PatternDefaultSelectionCollection.Clear();
                    foreach (var pattern in _selectedPatterns)
                    {
                        Properties.Settings.Default.PatternDefaultSelectionCollection.Add(pattern.ToString());
                    }
                }
            }
        }

        public RelayCommand AddCategoryCommand
        {
            get
            {
                // Created once and reused; both CanExecute checks return true, so the buttons stay
                // enabled.
                if (_addCategoryCommand == null)
                {
                    _addCategoryCommand = new RelayCommand(
                        param => OnAddCategory(),
                        param => CanAddCategory()
                    );
                }
                return _addCategoryCommand;
            }
        }

        public RelayCommand RemCategoryCommand
        {
            get
            {
                if (_remCategoryCommand == null)
                {
                    _remCategoryCommand = new RelayCommand(
                        param => OnRemCategory(),
                        param => CanRemoveCategory()
                    );
                }
                return _remCategoryCommand;
            }
        }

        private bool CanAddCategory()
        {
            return true;
        }

        private bool CanRemoveCategory()
        {
            return true;
        }

        private void OnAddCategory()
        {
            // Tells TextBlock_Loaded to put the next loaded cell, the new row's name cell, into
            // edit mode.
            waitForNew = true;
            NewCategory();
        }

        private void OnRemCategory()
        {
            RemoveCurrentDocumentCategory();
        }

        private void NewCategory()
        {
            FileTypeExtension element = new FileTypeExtension();

            string name = CATEGORY_DEFAULT_NAME;
            int cntr = 1;
            // The name check is case-sensitive. Example: if "NewCategory" and "NewCategory (1)"
            // exist, the loop tries "NewCategory (1)", then settles on "NewCategory (2)".
            while (_elements.Any(x => x.Category == name))
            {
                name = String.Format("{0} ({1})", CATEGORY_DEFAULT_NAME, cntr);
                cntr++;
            }
            element.Category = name;
            _elements.Add(element);

            // Selecting the new row lets the remove command and IsDataValid act on it.
            fileTypesGrid.SelectedItem = element;
        }


        /// <summary>
        /// A non-empty sender goes through the Elements setter, which wraps the rows in a new
        /// collection and raises a change; an emptied collection is ignored.
        /// </summary>
        void _elements_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            var list = sender as ObservableCollection<FileTypeExtension>;
            if (list.Count > 0)
            {
                Elements = list;
            }
            
        }

        public bool IsDataValid
        {
            // Three checks in order: the exclude text box's format, then duplicate extensions of
            // the selected row, then no row flagged with an invalid name. The first failure
            // returns false.
            get
            {
                ExtensionListValidator _validator = new ExtensionListValidator();
                var isValid = _validator.Validate(excludeBox.Text, CultureInfo.InvariantCulture);
                if (!isValid.IsValid)
                    return false;

                FileTypeExtension current = fileTypesGrid.SelectedItem as FileTypeExtension;
                if (!ValidateForDuplicateExtensions(_validator, current))
                {
                    return false;
                }
                return _elements.All(x => !x.IsCategoryNameInValid);
            }
        }

        /// <summary>
        /// Returns false on the first extension of current that also appears in another row, after
        /// marking the exclude box's binding invalid with a message naming both categories. A null
        /// current or the exclusion row passes at once.
        /// </summary>
        private bool ValidateForDuplicateExtensions(ExtensionListValidator validator, FileTypeExtension current)
        {
            if (current != null && !current.Category.Equals(EXCLUDE_CATEGORY_NAME))
            {


                // Except removes current, and Skip(1) drops the first remaining row. That is row
                // 0, the exclusion row, whenever current is another row, so excluded extensions
                // don't count as duplicates.
                var tail = _elements.Except<FileTypeExtension>(new List<FileTypeExtension>() { current }).Skip(1);
                if (tail != null)
                {
                    foreach (string ext in current.Extension)
                    {
                        // Matching uses exact string equality. Example: "pdf" in both "Docs" and
                        // current "Reports" gives "extension pdf is defined for Categories Docs
                        // and Reports", but "PDF" and "pdf" do not match.
                        if (tail.Any(x => x.Extension.Contains(ext)))
                        {
                            var category = tail.FirstOrDefault(x => x.Extension.Contains(ext));
                            if (category != null)
                            {
                                ValidationError err = new ValidationError(validator, excludeBox.GetBindingExpression(TextBox.TextProperty));
                                err.ErrorContent = String.Format("extension {0} is defined for Categories {1} and {2}", ext, category.Category, current.Category);
                                Validation.MarkInvalid(excludeBox.GetBindingExpression(TextBox.TextProperty), err);
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }

        private void fileTypesGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // Committing the name column is cancelled while the row's name is flagged invalid,
            // which keeps the editor open until the name is fixed.
            if (e.Column.DisplayIndex == 0 && e.EditAction == DataGridEditAction.Commit && ((FileTypeExtension)e.EditingElement.DataContext).IsCategoryNameInValid 
                && !((FileTypeExtension)e.EditingElement.DataContext).Equals(EXCLUDE_CATEGORY_NAME))
            {
                e.Cancel = true;
            }

            // Column 2's edit is also cancelled while its editor shows a validation error.
            if (e.Column.DisplayIndex == 2 && Validation.GetHasError(e.EditingElement))
            {
                e.Cancel = true;
            }

        }

        public bool isNamePresent(FileTypeExtension ext, string name)
        {
            // The comparison ignores case and includes the exclusion row, so "docs" clashes with
            // "Docs", and the exclusion row's name cannot be reused.
            var lst = _elements.Except(new List<FileTypeExtension>() { ext }).Any(x => String.Compare(x.Category, name, true) == 0);
            return lst;
        }

        public ObservableCollection<CustomCriteriaCategoryViewModel> MyCriteria
        {
            get { return _myCriteria; }
            set { _myCriteria = value; }
        }

        public ObservableCollection<SystemCriteriaCategoryViewModel> SystemCriteria
        {
            get { return _systemCriteria; }
            set { _systemCriteria = value; }
        }

        public ScanSettingsPatternsViewModel PatternsViewModel
        {
            get { return this.patternsViewModel; }
            set { this.patternsViewModel = value; }
        }

        public ObservableCollection<FileTypeExtension> Elements
        {
            get
            {
                // Rebuilds when the grid has no rows or a refresh is pending, always starting with
                // a fresh exclusion row.
                if (_elements.Count < 1 || toRefresh)
                {
                    _elements.Clear();
                    _elements.Add(ExcludeExtension);
                    var list = LocalStoredConfig.Instance.Categories;
                    foreach (var item in list)
                    {
                        // int.TryParse overwrites w even on failure, so an unreadable weight field
                        // becomes 0.
                        var w = 05;
                        // Stored layout is "WW:T:Name,ext,ext,". Example: "07:1:Docs,doc,pdf,"
                        // gives weight 7, typical scan on, category "Docs" and extensions doc and
                        // pdf. A string shorter than five characters makes Substring or Remove
                        // throw.
                        int.TryParse(item.Substring(0, 2), out w);
                        var typicalScan = 0;
                        var IsTypicalScan = false;
                        if (int.TryParse(item.Substring(3, 1), out typicalScan))
                        {
                            IsTypicalScan = typicalScan == 1;
                        }
                        var category = item.Remove(0, 5);
                        // RemoveEmptyEntries drops the empty piece left by the trailing comma that
                        // SaveExtensionList writes.
                        var trimItem = category.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        if (trimItem.Length > 0)
                        {
                            // TypicalScan is assigned while IsNameEditable still has its default
                            // of true, so the parsed flag is kept.
                            _elements.Add(new FileTypeExtension() { Category = trimItem[0], Extension = new ObservableCollection<string>(trimItem.Skip(1)), Weight = w, TypicalScan = IsTypicalScan, IsNameEditable = true });
                        }
                    }

                    toRefresh = false;
                }
                return _elements;
            }

            set
            {
                // Copies the given rows into a new collection, then notifies so the grid rebinds
                // to it.
                _elements = new ObservableCollection<FileTypeExtension>( value.Except(new List<FileTypeExtension>() { ExcludeExtension}));
                NotifyPropertyChanged("Elements");
            }
        }

        public bool SaveExtensionList()
        {
            ExtensionListValidator _validator = new ExtensionListValidator();

            // Every non-exclusion row is checked first, so a duplicate stops the save before
            // storage is touched.
            foreach (FileTypeExtension item in _elements.Skip(1))
            {
                if(!ValidateForDuplicateExtensions(_validator, item))
                    return false;
            }



            // Stored categories are replaced wholesale; rows with a null Category are dropped
            // rather than saved.
            LocalStoredConfig.Instance.Categories.Clear();
            if (_elements.Count > 0)
            {
                // Row 0's extensions are written as the exclude list through the ExcludeList
                // setter.
                ExcludeList = _elements[0].Extension;
                foreach (FileTypeExtension item in _elements.Skip(1))
                {
                    if (item.Category != null && item.Extension != null)
                    {
                        // Reverses the Elements parser. Example: weight 7, typical scan on, "Docs"
                        // with doc and pdf gives "07:1:Docs,doc,pdf,". Weights from the 0–10
                        // slider keep the two-digit field at the positions the parser reads.
                        StringBuilder s = new StringBuilder(String.Format("{0:00}:{1:0}:{2}", item.Weight,item.TypicalScan?1:0,item.Category));
                        s.Append(',');
                        foreach (string str in item.Extension)
                        {
                            s.Append(str);
                            s.Append(',');
                        }
                        LocalStoredConfig.Instance.Categories.Add(s.ToString());
                    }
                }
            }
            return true;
        }

        public ObservableCollection<string> ExcludeList
        {
            get
            {
                // Each read returns a new copy of the stored list, so edits to the returned
                // collection are not stored until it is assigned back.
                excludeList = new ObservableCollection<string>();
                foreach (var item in LocalStoredConfig.Instance.ExcludeExtensions)
                {
                    excludeList.Add(item);
                }
                // Reading the exclude list arms a reload for the next Elements or SelectedPatterns
                // read.
                toRefresh = true;
                return excludeList;
            }
            set
            {
                LocalStoredConfig.Instance.ExcludeExtensions.Clear();
                // Replaces the stored contents with a copy of the given items.
                LocalStoredConfig.Instance.ExcludeExtensions.AddRange(value.ToArray<string>());
                excludeList = value;
            }
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            RemoveCurrentDocumentCategory();
        }
        private void RemoveCurrentDocumentCategory()
        {

            FileTypeExtension item = fileTypesGrid.SelectedItem as FileTypeExtension;
            // Does nothing when no row is selected or the selected row is not editable, which
            // protects the exclusion row.
            if (item == null || !item.IsNameEditable)
            {
                return;
            }
            
            if (item != null && item != ExcludeExtension)
            {
                _elements.Remove(item);
            }
            IList<object> objects = fileTypesGrid.SelectedItems as IList<object>;
            if (objects != null)
            {
                // Copies the selection first, because removing rows from _elements changes the
                // grid's SelectedItems while it is being read.
                List<object> list = objects.ToList<object>();
                foreach (FileTypeExtension o in list)
                {
                    if (o != null && o.IsNameEditable)
                        _elements.Remove(o);
                }
            }

        }
        private void NotifyPropertyChanged(String info)
        {
            // Copied to a local so an unsubscribe between the null check and the call cannot leave
            // a null delegate.
            var handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(info));
            }
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            defaultCriteriaTree.ViewModel.SelectAllCommand.Execute(null);
        }

        private void DeSelectAll_Click(object sender, RoutedEventArgs e)
        {
            defaultCriteriaTree.ViewModel.DeselectAllCommand.Execute(null);
        }

        private void errorPopup_Loaded(object sender, RoutedEventArgs e)
        {
            Window w = Window.GetWindow(this);
            // A WPF Popup does not follow its window by itself; nudging HorizontalOffset out and
            // back makes it recompute its position after each window move.
            w.LocationChanged += delegate
            {
                var popup = (sender as Popup);
                popup.HorizontalOffset += 1;
                popup.HorizontalOffset -= 1;

            };
        }

        private void fileTypesGrid_CurrentCellChanged(object sender, EventArgs e)
        {

        }

        private void EditControl_TextChanged(object sender, TextChangedEventArgs e)
        {
            var text = (TextBox)sender;
            // Checked on every keystroke: a trimmed "other" in any case is rejected first, then a
            // name already used by another row. Otherwise the flag is cleared, and the error
            // message text is left as it was.
            if (String.Equals(text.Text.Trim(), OTHER_CATEGORY_NAME, StringComparison.OrdinalIgnoreCase))
            {
                ((FileTypeExtension)text.DataContext).CategoryNameErrorMessage = "\"Other\" is internal predefined category name";
                ((FileTypeExtension)text.DataContext).IsCategoryNameInValid = true;
                return;
            }
            // Unlike the reserved-name test, this check uses the untrimmed text.
            if (isNamePresent((FileTypeExtension)text.DataContext, text.Text))
            {
                ((FileTypeExtension)text.DataContext).CategoryNameErrorMessage = "Categories with some name is not allowed";
                ((FileTypeExtension)text.DataContext).IsCategoryNameInValid = true;
                return;
            }
            ((FileTypeExtension)text.DataContext).IsCategoryNameInValid = false;
        }

        private bool waitForNew;

        private void TextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            // Only the first template TextBlock loaded after OnAddCategory acts; clearing the flag
            // keeps later rows from grabbing focus.
            if (waitForNew)
            {
                // The TextBlock's templated parent is the cell's content presenter, whose Parent
                // is taken as the DataGridCell.
                DataGridCell c = ((FrameworkElement)((FrameworkElement)sender).TemplatedParent).Parent as DataGridCell;
                if (!c.IsFocused && !c.IsEditing)
                {
                    c.Focus();
                    fileTypesGrid.BeginEdit();
                }
                waitForNew = false;
            }   
        }

        public FileTypeExtension ExcludeExtension
        {
            get
            {
                // Built anew on each read from the stored exclude list, which also arms toRefresh.
                // The row cannot be renamed, and its TypicalScan is always false.
                FileTypeExtension element = new FileTypeExtension()
                {
                    Category = EXCLUDE_CATEGORY_NAME,
                    Extension = ExcludeList,
                    IsCategoryNameInValid = false,
                    New = false,
                    TypicalScan = false,
                    IsNameEditable = false,
                    Weight = 0
                };

                return element;
            }
            set
            {
                // Assigning an exclusion row writes its extensions straight to storage.
                ExcludeList = value.Extension;
            }
        }

        private void excludeBox_LostFocus(object sender, RoutedEventArgs e)
        {
            excludeBox.Text = excludeBox.Text;
        }

        private void excludeBox_KeyDown(object sender, KeyEventArgs e)
        {
            ExtensionListValidator _validator = new ExtensionListValidator();

            // Rechecks every non-exclusion row for duplicates so the error marker on the exclude
            // box is refreshed while typing; the results are ignored here.
            foreach (FileTypeExtension item in _elements.Skip(1))
            {
                ValidateForDuplicateExtensions(_validator, item);
            }

            // Tab or Return moves focus from the exclude box to the grid.
            if (e.Key == Key.Tab || e.Key == Key.Return)
            {
                fileTypesGrid.Focus();
            }
        }

        private void EditControl_Loaded(object sender, RoutedEventArgs e)
        {
            var tb = (TextBox)sender;
            // Selecting the whole name lets typing replace it in one step.
            tb.SelectAll();
        }
    }

    /// <summary>
    /// Row model for one category. It raises PropertyChanged for name, error flag, message,
    /// extensions, typical scan and weight, but not for New or IsNameEditable.
    /// </summary>
    public class FileTypeExtension : INotifyPropertyChanged
    {
        private string _category;
        private bool _isCategoryNameInValid;
        private string _categoryNameErrorMessage;
        private ObservableCollection<string> _extensions;
        private bool isTypicalScan;

        public string Category
        {
            get
            {
                return _category;
            }
            set
            {
                _category = value;
                NotifyPropertyChanged("Category");
            }
        }

        public bool IsCategoryNameInValid
        {
            get
            {
                return _isCategoryNameInValid;
            }
            set
            {
                _isCategoryNameInValid = value;
                NotifyPropertyChanged("IsCategoryNameInValid");
            }
        }

        public string CategoryNameErrorMessage
        {
            get
            {
                return _categoryNameErrorMessage;
            }
            set
            {
                _categoryNameErrorMessage = value;
                NotifyPropertyChanged("CategoryNameErrorMessage");
            }
        }

        private bool isNew = true;

        public ObservableCollection<string> Extension
        {
            get
            {
                // Until a collection is assigned, each read returns a fresh empty collection that
                // is not kept, so items added to it are lost.
                if (_extensions == null)
                {
                    return new ObservableCollection<string>();
                }
                return _extensions;
            }
            set
            {
                _extensions = value;
                NotifyPropertyChanged("Extension");
            }
        }

        public bool New
        {
            get
            {
                return isNew;
            }
            set
            {
                isNew = value;
            }
        }

        public bool TypicalScan
        {
            get
            {
                return isTypicalScan;
            }
            set
            {
                // A row that is not editable always stores false. Turning IsNameEditable off later
                // does not reset a value already stored.
                if (!IsNameEditable)
                {
                    isTypicalScan = false;
                }
                else
                {
                    isTypicalScan = value;
                }

                NotifyPropertyChanged("TypicalScan");
            }
        }

        private bool isNameEditable = true;
        public bool IsNameEditable 
        {
            get
            {
                return isNameEditable;
            }
            set
            {
                isNameEditable = value;
            }
        }

        /// <summary>
        /// New categories start at weight 5; parsed rows overwrite it.
        /// </summary>
        private int _weight = 5;

        public int Weight
        {
            get { return _weight; }
            set { _weight = value;
            NotifyPropertyChanged("Weight");
            }
        }

        public System.Windows.Visibility NodeVisibility
        {
            get
            {
                // Always visible; no state of the row changes this.
                return System.Windows.Visibility.Visible;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        void NotifyPropertyChanged(String info)
        {
            var handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
