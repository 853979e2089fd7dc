/*
 * Builds a checkable list of document categories from the locally stored configuration for the
 * category selection dialog. The constructor parses each configured entry into a
 * DocumentCategoryInFilter, and the select-all and deselect-all commands flip the IsSelected flag
 * on every entry. A single boolean backs two opposite mode properties, and each mode change raises
 * notifications for both modes and for BackColor so bound controls stay in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows.Media;

using System.Windows.Controls;
using System.ComponentModel;

using System.Collections.ObjectModel;


using Microsoft.Win32;

using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;

using System.Windows.Media.Animation;

using DLPConsoleWPF.Common;

using System.Data.SQLite;

namespace DLPConsoleWPF.Dialogs
{
    /// <remarks>
    /// Summary description for SelectCategoriesDialogViewModel.
    /// </remarks>
public partial class SelectCategoriesDialogViewModel : INotifyPropertyChanged
{
    private bool _isAllDocumentsMode = false;
	private RelayCommand _selectAllCommand = null;
	private RelayCommand _deselectAllCommand = null;
	
	

	public SelectCategoriesDialogViewModel()
	{
		var cols = LocalStoredConfig.Instance.Categories;

        int order = 0;
        foreach(var item in cols)
        {
            // Each entry is read by position: two characters at the start, one character at index
            // 3, and the remainder from index 5 on; a failed TryParse leaves the value at 0. For
            // example "05x3xName;Width" gives 5, 3 and "Name;Width".
            int.TryParse(item.Substring(0, 2), out order);

            int imageIndex;
            int.TryParse(item.Substring(3, 1), out imageIndex);

            // Remove(0, 5) throws for entries shorter than five characters.
            string columnMeta = item.Remove(0, 5);
            // Commas and semicolons both count as separators, and empty pieces are dropped, so
            // "Name,,Width" yields ["Name", "Width"].
            var columnSplited = columnMeta.Replace(',', ';').Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

            // Only entries with at least two fields become a category, and the first field is its
            // name.
            if (columnSplited.Length > 1)
            {
		       _documentCategories.Add(new DocumentCategoryInFilter 
		       {
		       	CategoryName = columnSplited[0]
		       });
			}
		}
	}
	
    public bool IsAllDocumentsMode
    {
        get { return _isAllDocumentsMode; }
        set
        {
            // Both mode properties share one field, so all three bound names are raised to refresh
            // the opposite mode and the brush too.
            if (_isAllDocumentsMode != value)
            {
                _isAllDocumentsMode = value;
                this.NotifyPropertyChanged("IsAllDocumentsMode");
                this.NotifyPropertyChanged("IsSelectedDocumentsMode");
                this.NotifyPropertyChanged("BackColor");
            }
        }
    }
    public bool IsSelectedDocumentsMode
    {
        get { return !_isAllDocumentsMode; }
        set
        {
            // Stores the inverse of the value, so setting this to true switches the shared field
            // to false.
            if (_isAllDocumentsMode != !value)
            {
                _isAllDocumentsMode = !value;
                this.NotifyPropertyChanged("IsAllDocumentsMode");
                this.NotifyPropertyChanged("IsSelectedDocumentsMode");
                this.NotifyPropertyChanged("BackColor");
            }
        }
    }
    public Brush BackColor
    {
        get 
        {
            // White when selected documents are chosen, silver for all documents; a new brush is
            // created on each read.
            if (this.IsSelectedDocumentsMode)
                return new SolidColorBrush(Colors.White);
            if (this.IsAllDocumentsMode)
                return new SolidColorBrush(Colors.Silver);

            return new SolidColorBrush(Colors.Red); 
        }
    }
    
	readonly ObservableCollection<DocumentCategoryInFilter> _documentCategories = new ObservableCollection<DocumentCategoryInFilter>();
	public ObservableCollection<DocumentCategoryInFilter> DocumentCategories
	{
		get { return _documentCategories; }
	}


	public RelayCommand SelectAllCommand
	{
		get
		{
			// Created on first access and then reused, so bindings share one command instance.
			return _selectAllCommand ??
				   (_selectAllCommand = new RelayCommand(param => this.OnSelectAll(), param=>this.CanSelectAll()));
		}
	}

	private void OnSelectAll()
	{
		foreach (var email in this.DocumentCategories)
			email.IsSelected = true;
	}

	private bool CanSelectAll()
	{
		// Enabled while at least one category is unselected; with an empty list it is disabled
		// because 0 equals 0.
		return (this.DocumentCategories.Count(h => h.IsSelected) != this.DocumentCategories.Count);
	}
	
 
    #region DeselectAllCommand
    /// <summary>
    /// Returns the command that, when invoked, deselects
    /// all checkbox list view items in this collection.
    /// </summary>
    public RelayCommand DeselectAllCommand
    {
        get
        {
            return _deselectAllCommand ??
                   (_deselectAllCommand = new RelayCommand(param => this.OnDeselectAll(), param => this.CanDeselectAll()));
        }
    }

    private void OnDeselectAll()
    {
       foreach (var email in this.DocumentCategories)
            email.IsSelected = false;
    }
    private bool CanDeselectAll()
    {
        // Enabled while any category is selected, so also disabled for an empty list.
        return (this.DocumentCategories.Count(h => h.IsSelected) != 0);
    }
    #endregion // DeselectAllCommand

	
	#region INotifyPropertyChanged Members
	protected void NotifyPropertyChanged(string info)
	{
		if(this.PropertyChanged != null)
		{
	  		this.PropertyChanged(this, new PropertyChangedEventArgs(info));
		}
	}
	public event PropertyChangedEventHandler PropertyChanged;
	#endregion
	
	#region
	public class DocumentCategoryInFilter : INotifyPropertyChanged
    {
        /// <summary>
        /// Plain auto-property, so renaming after construction raises no change notification.
        /// </summary>
        public string CategoryName { get;set;}
        private bool _isSelected;
        public bool IsSelected 
        { 
        	get { return _isSelected; }
        	set 
        	{
	        	// Notifies only on an actual change, which keeps the command states and checkboxes
	        	// from refreshing on repeated assignments.
	        	if (_isSelected != value) 
	        	{
        			_isSelected = value;
       				this.NotifyPropertyChanged("IsSelected");
   				} 
       		}         	
        }

#region INotifyPropertyChanged Members
        protected void NotifyPropertyChanged(string info)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion
        public event PropertyChangedEventHandler PropertyChanged;
    }
	#endregion
} 
}
