using System.Collections.ObjectModel;

namespace DLPConsoleWPF.Dialogs.AddTargetDialog
{
    /// <summary>
    /// Tells the dialog that a host node of its tree was selected or unselected.
    /// </summary>
    public delegate void OnHostSelectionChanged(HostDetailViewModel host);

    /// <summary>
    /// A node of the dialog's tree (a host group or a host) whose shares the grid lists: all of
    /// them, and those the dialog's filter lets through.
    /// </summary>
    public interface IAddTargetElement
    {
        ShareFilter Filter { get; set; }
        ObservableCollection<ShareDetailModel> Shares { get; }
        ObservableCollection<ShareDetailModel> FilteredShares { get; }
        void NotifyPropertyChanged(string info);
    }
}
