/*
 * Renders a tabbed page that has a floating action button and keeps the toolbar lowered. The first
 * Renderer property change stores the page's FabVisibility and click handler and applies them.
 * After that, only FabVisibility changes are handled: the value is read again and the button is
 * shown or hidden. Window attach and becoming visible reapply the stored state, and every layout
 * pass lowers the toolbar again.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(ScheduleUp.Views.BaseViews.FabTabbedPage), typeof(ScheduleUp.Droid.Renderers.FabTabbedPageRenderer))]
namespace ScheduleUp.Droid.Renderers
{
    internal class FabTabbedPageRenderer : Xamarin.Forms.Platform.Android.AppCompat.TabbedPageRenderer
    {
        bool _setup = false;
        UIStateManager _uiStateManager;
        ViewStates _fabVisibility;
        Func<Task> _fabClick;

        public FabTabbedPageRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (_setup)
            {
                // This renderer follows FabVisibility changes after setup, but the click handler
                // stays the one captured at setup.
                if (e.PropertyName == "FabVisibility")
                {
                    Views.BaseViews.FabTabbedPage container = sender as Views.BaseViews.FabTabbedPage;

                    _fabVisibility = (ViewStates)container.FabVisibility;

                    if (_fabVisibility == ViewStates.Visible)
                    {
                        _uiStateManager.showFab(_fabClick);
                    }
                    else
                    {
                        _uiStateManager.hideFab();
                    }
                }
                // All other property changes after setup are ignored.
                return;
            }

            if (e.PropertyName == "Renderer")
            {
                _uiStateManager = new UIStateManager((Context).GetActivity());

                Views.BaseViews.FabTabbedPage container = sender as Views.BaseViews.FabTabbedPage;

                _fabVisibility = (ViewStates)container.FabVisibility;
                _fabClick = container.FabClicked;

                if (_fabVisibility == ViewStates.Visible)
                {
                    _uiStateManager.showFab(_fabClick);
                }
                else
                {
                    _uiStateManager.hideFab();
                }
                _uiStateManager.LowerToolbar();

                _setup = true;
            }
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);
            if (_uiStateManager != null)
            {
                // Runs on every layout pass after setup and sets the toolbar elevation back to 0.
                _uiStateManager.LowerToolbar();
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
                _uiStateManager.LowerToolbar();
            }
        }

        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();
        }

        protected override void OnVisibilityChanged(View changedView, [GeneratedEnum] ViewStates visibility)
        {
            base.OnVisibilityChanged(changedView, visibility);

            // Acts only on becoming visible after setup; hiding leaves the button as it is.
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
            }
        }
    }
}
