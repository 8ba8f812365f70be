// Stand-in for the PanCardView carousel for Xamarin.Forms: a layout that shows one card, the
// ItemTemplate's view for the item at SelectedIndex (kept up to date as the items, the index or the
// template change), beside its other children (the indicators). Setting SelectedIndex is a swipe.
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using PanCardView.Processors;
using Xamarin.Forms;

namespace PanCardView
{
    public class CarouselView : AbsoluteLayout
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(CarouselView),
                propertyChanged: (b, o, n) => ((CarouselView)b).ItemsSourceChanged(o, n));

        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(CarouselView), 0, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((CarouselView)b).ShowCard());

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(CarouselView),
                propertyChanged: (b, o, n) => ((CarouselView)b).ShowCard());

        View card;

        // The processors animate the swipe; with nothing drawn they have nothing to do.
        public CarouselView(BaseCarouselFrontViewProcessor frontViewProcessor, BaseCarouselBackViewProcessor backViewProcessor) { }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        /// <summary>The card on show, or null when there is no item at SelectedIndex.</summary>
        public View CurrentView => card;

        void ItemsSourceChanged(object oldValue, object newValue)
        {
            if (oldValue is INotifyCollectionChanged oldItems)
                oldItems.CollectionChanged -= ItemsChanged;
            if (newValue is INotifyCollectionChanged newItems)
                newItems.CollectionChanged += ItemsChanged;
            ShowCard();
        }

        void ItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => ShowCard();

        void ShowCard()
        {
            object item = ItemsSource?.Cast<object>().ElementAtOrDefault(SelectedIndex);
            if (card != null && item != null && card.BindingContext == item)
                return;
            if (card != null)
                Children.Remove(card);
            card = null;
            if (item == null || ItemTemplate == null)
                return;
            DataTemplate template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
            card = (View)template.CreateContent();
            card.BindingContext = item;
            Children.Insert(0, card);
        }
    }
}

namespace PanCardView.Processors
{
    /// <summary>
    /// The library's processors also place and animate the cards during a swipe. Here only the
    /// three factors remain, and no code shown reads them.
    /// </summary>
    public abstract class BaseCarouselViewProcessor
    {
        public double ScaleFactor { get; set; }
        public double OpacityFactor { get; set; }
        public double RotationFactor { get; set; }
    }

    public class BaseCarouselFrontViewProcessor : BaseCarouselViewProcessor { }

    public class BaseCarouselBackViewProcessor : BaseCarouselViewProcessor { }
}

namespace PanCardView.Controls
{
    /// <summary>
    /// The library's indicator control draws a dot per item and follows the carousel's position,
    /// whereas this stub keeps only the two styles and draws nothing.
    /// </summary>
    public class IndicatorsControl : View
    {
        public Style SelectedIndicatorStyle { get; set; }
        public Style UnselectedIndicatorStyle { get; set; }
    }
}
