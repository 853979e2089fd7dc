/*
 * Turns one document category's profiling results for a share into values a view can bind to: item
 * count, raw size, a readable size string and a star rating with its colour. The rating weighs
 * this category's risk (risk level times document count) against the sum of that product over
 * every category in the share's profile. SetProfilingResults swaps in new results and raises
 * PropertyChanged for each property that depends on them, so bound views re-read them.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using DLPConsoleWPF.Core;
using CategoryResults = DLPConsoleWPF.Core.ShareProfile.CategoryResults;

namespace DLPConsoleWPF.Screens.HostProfile
    {
    public class DocumentCategoryViewModel : INotifyPropertyChanged
        {
        static readonly Brush Red = new SolidColorBrush(Colors.Red);
        static readonly Brush Yellow = new SolidColorBrush(Colors.Orange);
        static readonly Brush Black = new SolidColorBrush(Colors.Black);
        
        private CategoryResults _categoryResults;
        private readonly Share _share;


        public DocumentCategoryViewModel(CategoryResults categoryResults, Share share)
            {
            _categoryResults = categoryResults;
            _share = share;
            }

        public string CategoryName
            {
            get { return _categoryResults.DocumentCategory.Name; }
            }

        public int ItemsCount
            {
            get { return _categoryResults.DocumentsCount; }
            }

        public decimal ItemsSize
            {
            get { return _categoryResults.DocumentsSize; }
            }

        /// <summary>
        /// Each unit applies only when the size is strictly above its threshold, so exactly 1024
        /// prints as "1024" with no unit. For example, 1536 becomes "1.5 KB". Values up to 1024
        /// print with no unit at all.
        /// </summary>
        public string ItemsSizeText
            {
            get
                {
                string size = "";
                if (ItemsSize > new decimal(1024*1024)*1024*1024)
                    size = string.Format("{0} TB", decimal.Round(ItemsSize/1024/1024/1024/1024, 1));
                else if (ItemsSize > new decimal(1024)*1024*1024)
                    size = string.Format("{0} GB", decimal.Round(ItemsSize/1024/1024/1024, 1));
                else if (ItemsSize > new decimal(1024)*1024)
                    size = string.Format("{0} MB", decimal.Round(ItemsSize/1024/1024, 1));
                else if (ItemsSize > new decimal(1024))
                    size = string.Format("{0} KB", decimal.Round(ItemsSize/1024, 1));
                else
                    size = string.Format("{0}", decimal.Round(ItemsSize, 1));

                return size;
                }
            }

        public string StarsText
            {
            get
                {
                // An empty string (no stars) is returned when the share has no risk or the
                // profile's total risk is zero, which also keeps the division below from dividing
                // by zero.
                if (_share.Risk == 0)
                    return "";

                var totalRisk = _share.Profile.ProfilingResults.Sum(c => c.DocumentCategory.RiskLevel*c.DocumentsCount);
                if (totalRisk == 0)
                    return "";

                var risk = _categoryResults.DocumentCategory.RiskLevel*_categoryResults.DocumentsCount;

                // This is the category's percentage of the total risk, and each full 15 percent
                // earns one star. For example, a risk of 40 out of 100 gives 40 / 15 = 2.67, which
                // is truncated to 2 stars. Anything from 75 percent up is capped at 5 stars.
                var rate = risk*100.0/totalRisk;
                var numStars = (int)(rate/15);

                if (numStars > 5)
                    numStars = 5;
                return new string('*', numStars);
                }
            }

        public Brush StarsColor
            {
            get
                {
                // The colour follows the star count: 5 stars shows red, 3 or 4 stars shows orange
                // (held in the field named Yellow), and fewer shows black.
                switch (StarsText.Length)
                    {
                    case 5:
                        return Red;
                    case 4:
                    case 3:
                        return Yellow;
                    default:
                        return Black;
                    }
                }
            }

        public void SetProfilingResults(CategoryResults results)
            {
            // CategoryName is not re-raised, so a view keeps showing the old name if the new
            // results belong to a different category.
            _categoryResults = results;
            NotifyPropertyChanged("ItemsCount");
            NotifyPropertyChanged("ItemsSize");
            NotifyPropertyChanged("ItemsSizeText");
            NotifyPropertyChanged("StarsColor");
            NotifyPropertyChanged("StarsText");
            }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String info)
            {
            // The event is raised only when at least one handler is attached.
            if (PropertyChanged != null)
                {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
                }
            }
        }
    }
