/*
 * Manages a single floating action button in an activity and the elevation of the activity's
 * toolbar. The button sits in the first child of the activity's content view and is found by a
 * fixed view ID. Because of this, separate instances created by different renderers reuse the same
 * button instead of adding another. showFab creates the button on first use and attaches a new
 * click listener on each call; hideFab clears the listener and removes the button from the layout.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Google.Android.Material.FloatingActionButton;
using ScheduleUp.Droid.Listeners;

namespace ScheduleUp.Droid.Renderers
{
    /// <summary>
    /// Used for adding and removing floating action button.
    /// </summary>
    internal class UIStateManager
    {
        // Constant used to search for and remove the floating action button
        const int ID = 34628742;

        ViewGroup _relativeLayout;
        FloatingActionButton _fab;

        Activity _context;
        public UIStateManager(Activity activity)
        {
            _context = activity;
            // Assumes the content view's first child is a ViewGroup; createFab later adds the
            // button to it with RelativeLayout parameters.
            _relativeLayout = ((_context.FindViewById(Android.Resource.Id.Content) as ViewGroup).GetChildAt(0)) as ViewGroup;
            _fab = _relativeLayout.FindViewById<FloatingActionButton>(UIStateManager.ID);
        }

        public void RaiseToolbar()
        {
            Android.Views.ViewGroup layout = _context.FindViewById<Android.Views.ViewGroup>(ScheduleUp.Droid.Resource.Id.toolbar);
            if (layout != null)
            {
                // Converts 4 dp to pixels for the elevation: at density 2.75, 4 * 2.75 = 11.
                int margin = System.Convert.ToInt32((System.Math.Round(4 * _context.Resources.DisplayMetrics.Density)));
                layout.Elevation = (float)(margin);
            }
        }

        public void LowerToolbar()
        {
            Android.Views.ViewGroup layout = _context.FindViewById<Android.Views.ViewGroup>(ScheduleUp.Droid.Resource.Id.toolbar);
            if (layout != null)
            {
                layout.Elevation = 0;
            }
        }

        public void showFab(System.Func<System.Threading.Tasks.Task> onClick)
        {
            if (_fab == null)
            {
                // A new button is visible by default, so Visibility is set only when an existing
                // button is reused.
                createFab();
            }
            else
            {
                _fab.Visibility = ViewStates.Visible;
            }
            
            if (_fab.HasOnClickListeners)
            {
                _fab.SetOnClickListener(null);
            }

            _fab.SetOnClickListener(new OnClickListener(onClick));
        }

        public void hideFab()
        {
            if (_fab != null)
            {
                if (_fab.HasOnClickListeners)
                {
                    _fab.SetOnClickListener(null);
                }

                _fab.Visibility = ViewStates.Gone;
            }
        }

        private void createFab()
        {
            _fab = new FloatingActionButton(_context);

            // Spacing constants
            RelativeLayout.LayoutParams layoutParams = new RelativeLayout.LayoutParams(Android.Views.ViewGroup.LayoutParams.WrapContent, Android.Views.ViewGroup.LayoutParams.WrapContent);
            // Converts a 16 dp margin to pixels, for example 16 * 3 = 48 at density 3, and keeps
            // the button that far from the bottom-right corner.
            int margin = System.Convert.ToInt32((System.Math.Round(16 * _context.Resources.DisplayMetrics.Density)));
            layoutParams.SetMargins(0, 0, margin, margin);
            layoutParams.AddRule(LayoutRules.AlignParentRight);
            layoutParams.AddRule(LayoutRules.AlignParentBottom);

            _fab.LayoutParameters = layoutParams;
            _fab.SetImageResource(Resource.Drawable.ic_add);
            _fab.Size = FloatingActionButton.SizeNormal;
            
            _relativeLayout.AddView(_fab);
            // Later instances find this button through this ID in their constructor.
            _fab.Id = UIStateManager.ID;
        }
    }
}
