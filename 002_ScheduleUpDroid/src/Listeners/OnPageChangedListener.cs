/*
 * Turns ViewPager page-change callbacks into delegate calls. It remembers the previously selected
 * page, so the scroll and selection delegates receive both the old and the new position.
 */
using AndroidX.ViewPager.Widget;
using System;

namespace ScheduleUp.Droid.Listeners
{
    /// <summary>
    /// Used to manage swiping behaviors when swiping tabs.
    /// </summary>
    public class OnPageChangedListener : Java.Lang.Object, ViewPager.IOnPageChangeListener
    {
        Action<int, int> _pageScrolledAction;
        Action<int> _pageScrollStateChangedAction;
        Action<int, int> _pagedSelectedAction;

        /// <summary>
        /// Starts at the constructor's lastPosition and changes only after the selection delegate
        /// has run, so that delegate still sees the old value.
        /// </summary>
        public int _lastPosition;

        public OnPageChangedListener(Action<int, int> pageScrolledAction,
            Action<int> pageScrollStateChangedAction,
            Action<int, int> pagedSelectedAction, int lastPosition = 0)
        {
            _lastPosition = lastPosition;
            _pageScrolledAction = pageScrolledAction;
            _pageScrollStateChangedAction = pageScrollStateChangedAction;
            _pagedSelectedAction = pagedSelectedAction;
        }

        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {
            // The offset arguments are dropped; the delegate receives only the last selected page
            // and the page being scrolled.
            _pageScrolledAction.Invoke(_lastPosition, position);
        }

        public void OnPageScrollStateChanged(int state)
        {
            _pageScrollStateChangedAction.Invoke(state);
        }

        public void OnPageSelected(int position)
        {
            _pagedSelectedAction.Invoke(_lastPosition, position);
            _lastPosition = position;
        }
    }
}
