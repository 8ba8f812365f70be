/*
 * Renders a content page that has a floating action button, showing or hiding the button according
 * to the page's FabVisibility and raising the toolbar. The visibility and click handler are read
 * once, on the first Renderer property change. They are reapplied on window attach, on becoming
 * visible and, for the month appointments page, on each Appearing event. A login page lowers the
 * toolbar whenever it becomes visible.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using ScheduleUp.Views;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(ScheduleUp.Views.BaseViews.FabContentPage), typeof(ScheduleUp.Droid.Renderers.FabContentPageRenderer))]
namespace ScheduleUp.Droid.Renderers
{
    /// <summary>
    /// Used to display a floating action button style on top of a content page.
    /// Access the UIStateManager class for supporting FAB support.
    /// </summary>
    public class FabContentPageRenderer : PageRenderer
    {
        /// <summary>
        /// Once set, later property changes are ignored, so a later change to the page's
        /// FabVisibility is not picked up by this renderer.
        /// </summary>
        bool _setup = false;
        UIStateManager _uiStateManager;
        ViewStates _fabVisibility;
        Func<Task> _fabClick;
        Views.BaseViews.FabContentPage _fabContentPage;

        public FabContentPageRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (_setup)
                return;

            if (e.PropertyName == "Renderer")
            {
                _uiStateManager = new UIStateManager((Context).GetActivity());
                _fabContentPage = sender as Xamarin.Forms.ContentPage as Views.BaseViews.FabContentPage;
                // The page's value is cast directly to Android ViewStates, so it must use the same
                // numeric values.
                _fabVisibility = (ViewStates)_fabContentPage.FabVisibility;
                _fabClick = _fabContentPage.FabClicked;

                if(_fabContentPage is AppointmentsMonthPage)
                {
                    // Only the month page subscribes; Dispose unsubscribes under the same type
                    // check.
                    _fabContentPage.Appearing += updateFabUIState;
                }

                if (_fabVisibility == ViewStates.Visible)
                {
                    _uiStateManager.showFab(_fabClick);
                }
                else
                {
                    _uiStateManager.hideFab();
                }
                // This renderer raises the toolbar, whereas the two tabbed renderers lower it.
                _uiStateManager.RaiseToolbar();

                _setup = true;
            }
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            
            if (_uiStateManager != null)
            {
                if (_fabVisibility == ViewStates.Visible)
                {
                    _uiStateManager.showFab(_fabClick);
                }
                else
                {
                    _uiStateManager.hideFab();
                }
            }
        }

        protected override void OnVisibilityChanged(View changedView, [GeneratedEnum] ViewStates visibility)
        {
            base.OnVisibilityChanged(changedView, visibility);

            // Acts only on becoming visible after setup; hiding the page leaves the button as it
            // is.
            if (visibility == ViewStates.Visible && _uiStateManager != null)
            {
                if (_fabVisibility == ViewStates.Visible)
                {
                    _uiStateManager.showFab(_fabClick);
                }
                else
                {
                    _uiStateManager.hideFab();
                }

                if (_fabContentPage is LoginPage)
                {
                    _uiStateManager.LowerToolbar();
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Matches the subscription check, so the handler is removed only where it was added.
            if (_fabContentPage != null && _fabContentPage is AppointmentsMonthPage)
            {
                _fabContentPage.Appearing -= updateFabUIState;
            }
            base.Dispose(disposing);
        }

        private void updateFabUIState(object sender, EventArgs args)
        {
            if (_uiStateManager != null)
            {
                if (_fabVisibility == ViewStates.Visible)
                {
                    _uiStateManager.showFab(_fabClick);
                }
                else
                {
                    _uiStateManager.hideFab();
                }
                _uiStateManager.RaiseToolbar();
            }
        }
    }
}
