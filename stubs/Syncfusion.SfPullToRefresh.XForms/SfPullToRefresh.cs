// Stand-in for the Syncfusion pull-to-refresh control (SfPullToRefresh) for Xamarin.Forms: a View
// that holds the pullable content (a child, so it shares the page's binding context) and the
// settings the page gives it; Pull is what a user's pull does: it runs RefreshCommand.
using System.Windows.Input;
using Xamarin.Forms;

namespace Syncfusion.SfPullToRefresh.XForms
{
    public enum TransitionType { Push }

    public class SfPullToRefresh : ContentView
    {
        public static readonly BindableProperty IsRefreshingProperty =
            BindableProperty.Create(nameof(IsRefreshing), typeof(bool), typeof(SfPullToRefresh), false);

        public static readonly BindableProperty RefreshCommandProperty =
            BindableProperty.Create(nameof(RefreshCommand), typeof(ICommand), typeof(SfPullToRefresh));

        public bool IsRefreshing
        {
            get => (bool)GetValue(IsRefreshingProperty);
            set => SetValue(IsRefreshingProperty, value);
        }

        public ICommand RefreshCommand
        {
            get => (ICommand)GetValue(RefreshCommandProperty);
            set => SetValue(RefreshCommandProperty, value);
        }

        public object RefreshCommandParameter { get; set; }
        public double PullingThreshold { get; set; }
        public double RefreshContentHeight { get; set; }
        public double RefreshContentWidth { get; set; }
        public double RefreshContentThreshold { get; set; }
        public Color ProgressStrokeColor { get; set; }
        public TransitionType TransitionMode { get; set; }

        public View PullableContent
        {
            get => Content;
            set => Content = value;
        }

        /// <summary>A user's pull past the threshold.</summary>
        public void Pull()
        {
            if (RefreshCommand != null && RefreshCommand.CanExecute(RefreshCommandParameter))
                RefreshCommand.Execute(RefreshCommandParameter);
        }
    }
}
