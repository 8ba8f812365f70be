// Stand-in for Android views and widgets (Android.Views, Android.Widget, Android.Graphics.Drawables,
// ColorStateList), AndroidX ViewPager / ContextCompat and Material's FloatingActionButton / TabLayout:
// a tree of views that keeps what is set on it; nothing draws.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Views;

namespace Android
{
    public static class Resource
    {
        public static class Id
        {
            public const int Content = 0x01020002;
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object { }
}

namespace Android.Content.Res
{
    public class ColorStateList : Java.Lang.Object
    {
        internal ColorStateList(int resourceId) { ResourceId = resourceId; }
        /// <summary>The color resource it was read from.</summary>
        public int ResourceId { get; }
    }
}

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public class View : Java.Lang.Object
    {
        public const int NoId = -1;
        private ViewStates _visibility;
        private IOnClickListener _onClick;

        public View(Context context) { Context = context; }

        public interface IOnClickListener { void OnClick(View v); }

        public Context Context { get; }
        public int Id { get; set; } = NoId;
        public ViewGroup Parent { get; internal set; }
        public float Elevation { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public int BackgroundResource { get; private set; }
        public bool IsAttachedToWindow { get; private set; }
        public bool IsShown => _visibility == ViewStates.Visible && IsAttachedToWindow && (Parent == null || Parent.IsShown);

        public ViewStates Visibility
        {
            get => _visibility;
            set
            {
                if (_visibility == value) return;
                _visibility = value;
                // Only this view's own hook runs, unlike Android, where a ViewGroup also passes
                // the visibility change down to its children.
                OnVisibilityChanged(this, value);
            }
        }

        public void SetBackgroundResource(int resid) => BackgroundResource = resid;
        public bool HasOnClickListeners => _onClick != null;
        public void SetOnClickListener(IOnClickListener listener) => _onClick = listener;
        /// <summary>A tap on the view: its click listener runs.</summary>
        public bool PerformClick()
        {
            _onClick?.OnClick(this);
            return _onClick != null;
        }

        public View FindViewById(int id) => FindViewTraversal(id);
        public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;
        internal virtual View FindViewTraversal(int id) => Id == id ? this : null;

        /// <summary>
        /// No bounds are stored and changed is always passed as true, unlike Android, which records
        /// the frame and reports whether it moved.
        /// </summary>
        public void Layout(int l, int t, int r, int b) => OnLayout(true, l, t, r, b);

        internal virtual void DispatchAttachedToWindow()
        {
            if (IsAttachedToWindow) return;
            IsAttachedToWindow = true;
            OnAttachedToWindow();
        }

        internal virtual void DispatchDetachedFromWindow()
        {
            if (!IsAttachedToWindow) return;
            IsAttachedToWindow = false;
            OnDetachedFromWindow();
        }

        protected virtual void OnVisibilityChanged(View changedView, ViewStates visibility) { }
        protected virtual void OnAttachedToWindow() { }
        protected virtual void OnDetachedFromWindow() { }
        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom) { }
    }

    public class ViewGroup : View
    {
        private readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context) { }

        public int ChildCount => _children.Count;
        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

        public void AddView(View child) => AddView(child, -1);
        public void AddView(View child, int index)
        {
            // A child that already has a parent is taken over without a check, staying in the old
            // parent's list, unlike Android, which throws IllegalStateException; an index past the
            // end appends instead of throwing IndexOutOfBoundsException.
            child.Parent = this;
            if (index < 0 || index > _children.Count) _children.Add(child); else _children.Insert(index, child);
            if (IsAttachedToWindow) child.DispatchAttachedToWindow();
        }

        public void RemoveView(View child)
        {
            if (!_children.Remove(child)) return;
            child.Parent = null;
            child.DispatchDetachedFromWindow();
        }

        public void RemoveAllViews()
        {
            foreach (var child in _children.ToArray()) RemoveView(child);
        }

        internal override View FindViewTraversal(int id)
        {
            if (Id == id) return this;
            foreach (var child in _children)
            {
                var found = child.FindViewTraversal(id);
                if (found != null) return found;
            }
            return null;
        }

        internal override void DispatchAttachedToWindow()
        {
            base.DispatchAttachedToWindow();
            foreach (var child in _children.ToArray()) child.DispatchAttachedToWindow();
        }

        internal override void DispatchDetachedFromWindow()
        {
            foreach (var child in _children.ToArray()) child.DispatchDetachedFromWindow();
            base.DispatchDetachedFromWindow();
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }
            public void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom;
            }
        }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        /// <summary>Layouts by resource id, as aapt would compile them from res/layout; the app's side may add
        /// its own. An unknown layout inflates to an empty frame.</summary>
        public static readonly Dictionary<int, Func<Context, View>> Layouts = new Dictionary<int, Func<Context, View>>();
        private readonly Context _context;
        private LayoutInflater(Context context) { _context = context; }
        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root)
        {
            // An unknown id gives an empty FrameLayout, unlike Android's inflater, which throws
            // Resources.NotFoundException.
            var view = Layouts.TryGetValue(resource, out var make) ? make(_context) : new Android.Widget.FrameLayout(_context);
            root?.AddView(view);
            return root ?? view;
        }
    }
}

namespace Android.Widget
{
    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
    }

    public enum LayoutRules { AlignParentLeft = 9, AlignParentTop = 10, AlignParentRight = 11, AlignParentBottom = 12 }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public List<LayoutRules> Rules { get; } = new List<LayoutRules>();
            public void AddRule(LayoutRules verb) => Rules.Add(verb);
        }
    }

    public class TextView : View
    {
        public TextView(Context context) : base(context) { }
        public enum BufferType { Normal, Spannable, Editable }
        public string Text { get; set; }
        public ColorStateList TextColors { get; private set; }
        /// <summary>
        /// The buffer type is ignored; the text is stored as given.
        /// </summary>
        public void SetText(string text, BufferType type) => Text = text;
        public void SetTextColor(ColorStateList colors) => TextColors = colors;
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public int ImageResource { get; private set; }
        public void SetImageResource(int resId) => ImageResource = resId;
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { }
    }

    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast : Java.Lang.Object
    {
        /// <summary>Every toast shown, in order.</summary>
        public static readonly List<string> Shown = new List<string>();
        private readonly string _text;
        private Toast(string text) { _text = text; }
        /// <summary>
        /// The duration is ignored; Show records and prints the text.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);
        public void Show()
        {
            lock (Shown) Shown.Add(_text);
            Console.WriteLine($"[toast] {_text}");
        }
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        /// <summary>
        /// The id is wrapped without resolving any color, so an unknown id never fails, unlike
        /// ContextCompat, which throws Resources.NotFoundException for a missing resource.
        /// </summary>
        public static ColorStateList GetColorStateList(Context context, int id) => new ColorStateList(id);
    }
}

namespace AndroidX.ViewPager.Widget
{
    public class ViewPager : ViewGroup
    {
        private readonly List<IOnPageChangeListener> _listeners = new List<IOnPageChangeListener>();
        private int _currentItem;

        public ViewPager(Context context) : base(context) { }

        public interface IOnPageChangeListener
        {
            void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);
            void OnPageScrollStateChanged(int state);
            void OnPageSelected(int position);
        }

        public void AddOnPageChangeListener(IOnPageChangeListener listener) => _listeners.Add(listener);

        /// <summary>Selecting a page (a swipe) tells the listeners.</summary>
        public int CurrentItem
        {
            get => _currentItem;
            set
            {
                if (_currentItem == value) return;
                _currentItem = value;
                // Only OnPageSelected is raised, and the value is neither clamped nor checked
                // against an adapter, unlike AndroidX ViewPager, which needs an adapter, clamps
                // the item and also reports scrolling.
                foreach (var listener in _listeners.ToArray()) listener.OnPageSelected(value);
            }
        }
    }
}

namespace Google.Android.Material.FloatingActionButton
{
    public class FloatingActionButton : global::Android.Widget.ImageButton
    {
        public const int SizeAuto = -1;
        public const int SizeNormal = 0;
        public const int SizeMini = 1;
        public FloatingActionButton(Context context) : base(context) { }
        public int Size { get; set; } = SizeAuto;
    }
}

namespace Google.Android.Material.Tabs
{
    using global::Android.Graphics.Drawables;
    using global::Android.Widget;

    public class TabLayout : FrameLayout
    {
        private readonly List<Tab> _tabs = new List<Tab>();

        public TabLayout(Context context) : base(context) { }

        public int TabCount => _tabs.Count;
        public int SelectedTabPosition { get; private set; } = -1;
        public Drawable TabSelectedIndicator { get; private set; }

        public Tab GetTabAt(int index) => index >= 0 && index < _tabs.Count ? _tabs[index] : null;
        public void SetSelectedTabIndicator(Drawable indicator) => TabSelectedIndicator = indicator;
        public Tab NewTab() => new Tab(this);

        public void AddTab(Tab tab)
        {
            tab.Position = _tabs.Count;
            _tabs.Add(tab);
            AddView(tab.View);
            if (SelectedTabPosition < 0) SelectedTabPosition = tab.Position;
        }

        public class Tab : Java.Lang.Object
        {
            private readonly TabLayout _parent;
            internal Tab(TabLayout parent) { _parent = parent; View = new TabView(parent.Context); }
            public TabView View { get; }
            public View CustomView { get; private set; }
            public string Text { get; set; }
            public int Position { get; internal set; } = -1;

            public Tab SetCustomView(View view)
            {
                if (CustomView != null) View.RemoveView(CustomView);
                CustomView = view;
                if (view != null) View.AddView(view);
                return this;
            }

            /// <summary>
            /// Only the position is recorded; no selection listener runs and no pager follows,
            /// unlike Material's TabLayout.
            /// </summary>
            public void Select() => _parent.SelectedTabPosition = Position;
        }

        public class TabView : LinearLayout
        {
            public TabView(Context context) : base(context) { }
        }
    }
}
