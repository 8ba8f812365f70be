/*
 * Expandable help section holding its subcategories, with an arrow icon that flips with
 * AreDetailsVisible and a list height derived from the subcategory count.
 */
using ScheduleUp.ViewModels;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace ScheduleUp.Models
{
    public class HelpCategory: BaseModel
    {
        public string Description { get; set; }
        public ObservableCollection<HelpSubCategory> SubCategories { get; set; }
        private bool _areDetailsVisible;
        public bool AreDetailsVisible { get => _areDetailsVisible; 
            set
            {
                this.SetProperty(ref this._areDetailsVisible, value);
                RaisePropertyChanged(nameof(this.ArrowImage));
            }
        }
        public ImageSource ArrowImage {
            get {
                // The file name strings become image sources through the implicit string
                // conversion of ImageSource.
                if (this.AreDetailsVisible)
                    return "outline_expand_less_black_24.png";
                return "outline_expand_more_black_24.png";
            }
        }

        public int HeightRequestValue
        {
            get
            {
                // Each row is 55 units high, so four subcategories request 220.
                return CellHeight * SubCategories.Count;
            }
        }

        public int CellHeight
        {
            get { return 55; }
        }

    }
}
