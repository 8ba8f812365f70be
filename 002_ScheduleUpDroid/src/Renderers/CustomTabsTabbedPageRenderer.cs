/*
 * Renders a week-view tabbed page on Android with one custom tab per day, showing the day of month
 * and the weekday name, and colours the selected tab. Setup runs once, on the first Renderer
 * property change. It reads the page's start-of-week date and button click handler, builds the
 * tabs, hooks the pager and shows a floating action button with the toolbar lowered. Later layout
 * passes relabel the tabs in place whenever the page's start-of-week date has changed. Attach,
 * visibility and layout events show the button and lower the toolbar again.
 */
using Android.Content;
using Google.Android.Material.Tabs;
using Android.Views;
using Android.Widget;
using ScheduleUp.Droid.Renderers;
using System;
using Android.Graphics.Drawables;
using System.ComponentModel;
using AndroidX.ViewPager.Widget;
using AndroidX.Core.Content;
using Android.Content.Res;
using ScheduleUp.Models;
using Xamarin.Forms.Platform.Android;
using Android.Runtime;

[assembly: Xamarin.Forms.ExportRenderer(typeof(ScheduleUp.Views.BaseViews.CustomTabsTabbedPage), typeof(ScheduleUp.Droid.Renderers.CustomTabsTabbedPageRenderer))]
namespace ScheduleUp.Droid.Renderers
{
    public class CustomTabsTabbedPageRenderer : Xamarin.Forms.Platform.Android.AppCompat.TabbedPageRenderer
    {
        /// <summary>
        /// Guards the one-time setup and enables the start-of-week date check in OnLayout.
        /// </summary>
        bool _setup = false;
        ViewPager _pager;
        TabLayout _tabLayout;
        DateTime _startOfWeekDate;
        Func<System.Threading.Tasks.Task> _fabClick;
        UIStateManager _uiStateManager;
        Views.BaseViews.CustomTabsTabbedPage _customTabsTabbedPage;
        /// <summary>
        /// Index of the first tab's weekday in the weekday name table, from 0 for Monday to 6 for
        /// Sunday.
        /// </summary>
        int _weekdayOffset;

        public CustomTabsTabbedPageRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            
            if (_setup)
                return;

            if (e.PropertyName == "Renderer")
            {
                // Order matters: init fills the date fields that the tab labels use, and the tab
                // layout must exist before the pager listener reads its selected position.
                init(sender);
                SetupTabLayout();
                SetupViewPager();
                SetupFab();
                _uiStateManager.LowerToolbar();
                _setup = true;
            }
        }

        private void init(object sender)
        {
            _customTabsTabbedPage = sender as Views.BaseViews.CustomTabsTabbedPage;
            _fabClick = _customTabsTabbedPage.FabClicked;
            setStartOfWeekDate();
        }

        private void setStartOfWeekDate()
        {
            _startOfWeekDate = _customTabsTabbedPage.StartOfWeekDate;
            _weekdayOffset = getWeekdayOffset();
        }

        private void SetupViewPager()
        {
            // The cast assumes the renderer's first child is the pager; any other view type throws
            // InvalidCastException.
            _pager = (ViewPager)ViewGroup.GetChildAt(0);
            // The scroll and scroll-state delegates are empty, so only a selection recolours tabs,
            // starting from the tab layout's current selection.
            _pager.AddOnPageChangeListener(new Listeners.OnPageChangedListener(pageScrolledAction: (lastpos, pos) => {
            }, pageScrollStateChangedAction: (state) => {
            }, pagedSelectedAction: (lastpos, pos) => {
                UpdateSelectedTab(lastpos, pos);
            }, lastPosition: _tabLayout.SelectedTabPosition));
        }

        private void SetupTabLayout()
        {
            _tabLayout = (TabLayout)ViewGroup.GetChildAt(1);
            _tabLayout.Elevation = 10;
            _tabLayout.SetBackgroundResource(Resource.Color.selected_tab);
            // With no indicator line, selection is shown only by the colours that UpdateTab
            // applies.
            _tabLayout.SetSelectedTabIndicator(null);

            for (int i = 0; i < _tabLayout.TabCount; i++)
            {
                SetupTab(i, true);
            }

            // Only the initially selected tab is coloured here; the other tabs keep the look of
            // the inflated layout until they are deselected.
            UpdateTab(_tabLayout.SelectedTabPosition, Resource.Color.selected_tab, Resource.Drawable.ic_calendar_day_selected);
        }

        private void SetupFab()
        {
            // GetActivity must return an Activity whose content view holds the layout the button
            // is placed in.
            _uiStateManager = new UIStateManager((Context).GetActivity());
            _uiStateManager.showFab(_fabClick);
        }

        protected override void OnVisibilityChanged(View changedView, [GeneratedEnum] ViewStates visibility)
        {
            base.OnVisibilityChanged(changedView, visibility);
            if (_uiStateManager != null && IsShown)
            {
                _uiStateManager.showFab(_fabClick);
                _uiStateManager.LowerToolbar();
            }
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);
            
            // If the fab was never set
            if (_uiStateManager != null && IsShown)
            {
                _uiStateManager.showFab(_fabClick);
                _uiStateManager.LowerToolbar();
            }

            if (_setup)
            {
                if (_startOfWeekDate != _customTabsTabbedPage.StartOfWeekDate)
                {
                    _startOfWeekDate = _customTabsTabbedPage.StartOfWeekDate;
                    _weekdayOffset = getWeekdayOffset();
                    // Passing false relabels the existing custom views instead of inflating new
                    // ones.
                    for (int i = 0; i < _tabLayout.TabCount; i++)
                    {
                        SetupTab(i, false);
                    }
                }
            }
        }

        /// <summary>
        /// Sets a tab's day number and weekday label. When createTabView is true it inflates a new
        /// view and attaches it afterwards; otherwise it edits the tab's current custom view, which
        /// must already exist.
        /// </summary>
        private void SetupTab(int position, bool createTabView)
        {
            var tab = _tabLayout.GetTabAt(position);

            View tabView;
            if (createTabView)
            {
                tabView = LayoutInflater.From(Context).Inflate(Resource.Layout.calendar_tab, null);
            }
            else
            {
                tabView = tab.CustomView;
            }

            var tabText = (TextView)tabView.FindViewById(Resource.Id.pager_header_day);
            tabText.SetText(getDayNumber(position), TextView.BufferType.Normal);
            var weekday = (TextView)tabView.FindViewById(Resource.Id.pager_header_day_of_week);
            // Example: a week starting on Wednesday has offset 2, so tab 5 uses weekday index (5 +
            // 2) % 7 = 0.
            var convertedDay = ((position + _weekdayOffset) % 7);
            weekday.SetText(ApplicationMessages.Model_Appointment_Weekdays[convertedDay].ToUpper(), TextView.BufferType.Normal);

            if (createTabView)
            {
                tab.SetCustomView(tabView);
            }
        }

        private void UpdateSelectedTab(int lastPosition, int position)
        {
            // The new tab is coloured first and the old tab second, so if both positions are the
            // same, the not-selected colours win.
            UpdateTab((int)position, Resource.Color.selected_tab, Resource.Drawable.ic_calendar_day_selected);
            UpdateTab((int)lastPosition, Resource.Color.tabLayout, Resource.Drawable.ic_calendar_day_not_selected);
        }

        /// <summary>
        /// textColor is a colour state list applied to the day number, and backgroundColor is a
        /// resource set as the background of the tab's swipe_linear_layout.
        /// </summary>
        private void UpdateTab(int position, int textColor, int backgroundColor)
        {
            var selectedTab = _tabLayout.GetTabAt(position);

            var text = (TextView)selectedTab.View.FindViewById(Resource.Id.pager_header_day);
            ColorStateList colorTextStateList = ContextCompat.GetColorStateList(Context, textColor);
            text.SetTextColor(colorTextStateList);

            var swipeLinearLayout = (LinearLayout)selectedTab.View.FindViewById(Resource.Id.swipe_linear_layout);
            swipeLinearLayout.SetBackgroundResource(backgroundColor);
        }

        private byte getWeekdayOffset()
        {
            switch (_startOfWeekDate.DayOfWeek)
            {
                case DayOfWeek.Monday:
                    return 0;

                case DayOfWeek.Tuesday:
                    return 1;

                case DayOfWeek.Wednesday:
                    return 2;

                case DayOfWeek.Thursday:
                    return 3;

                case DayOfWeek.Friday:
                    return 4;

                case DayOfWeek.Saturday:
                    return 5;

                case DayOfWeek.Sunday:
                    return 6;
            }
            
            // Reached only for a value outside the seven DayOfWeek cases handled above.
            throw new Exception("Error converting weekday for weekday offset");
        }

        private string getDayNumber(int position)
        {
            // Wraps past the end of the month: if the week starts on the 29th of a 30-day month,
            // position 3 gives 32, and 32 % 30 = 2.
            int dayOfMonth = _startOfWeekDate.Day + position;
            int daysInMonth = DateTime.DaysInMonth(_startOfWeekDate.Year, _startOfWeekDate.Month);

            if (dayOfMonth > daysInMonth)
                dayOfMonth %= daysInMonth;

            return dayOfMonth.ToString();
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();

            // Null until setup has run, so an attach before the Renderer change does nothing.
            if (_uiStateManager != null)
            {
                _uiStateManager.showFab(_fabClick);
                _uiStateManager.LowerToolbar();
            }
        }
    }
}
