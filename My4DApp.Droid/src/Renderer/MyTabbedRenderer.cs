/*
 * Holds two tabbed-page renderers. TabPageIconRenderer draws each tab with a custom layout holding
 * an icon and a label, and colours the label and icons from the myColor colour state list. Its
 * tinting runs once, when the "Renderer" property changes, and a flag stops it from running again.
 * MyTabbedRenderer finds its tab strip and pager among its native children when the element
 * changes, then hides the tab strip on every layout pass.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Support.Design.Widget;
using Android.Support.V4.Graphics.Drawable;
using Android.Support.V4.View;
using My4DApp.Droid.Renderer;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;
using FFImageLoading.Forms.Platform;

using Xamarin.Forms.Internals;
using My4DApp.Effect;

[assembly: ExportRenderer(typeof(TabPageIcon), typeof(TabPageIconRenderer))]
namespace My4DApp.Droid.Renderer
{
    //Add icon with text by using TabbedPage achieve it
    //TabPageIconRenderer render the App special style below:
    //     ———  ———  ———  ———
    //    |     |[Ø] |   
    //    | GD  |    | TOP3| 
    //     ———  ———  ———  ———
    public class TabPageIconRenderer : Xamarin.Forms.Platform.Android.AppCompat.TabbedPageRenderer
    {
        /// <summary>
        /// Becomes true after the one-time tinting pass, so later property changes return early.
        /// </summary>
        bool setup;
        private Android.Support.V4.View.ViewPager pager;
        private Android.Support.Design.Widget.TabLayout layout;
        private Dictionary<int, int> icons = new Dictionary<int, int>();

        public TabPageIconRenderer(Context context) : base(context)
        {
        }

        [Obsolete]
        protected override void SetTabIcon(Android.Support.Design.Widget.TabLayout.Tab tab, FileImageSource icon)
        {
            // The base call fills tab.Icon, which the custom view reads just below, so it has to
            // run first.
            base.SetTabIcon(tab, icon);  
            // The inflated layout must contain views with the ids icon and text, or the lookups
            // below return null.
            tab.SetCustomView(Resource.Layout.TabItem);            
            var image = tab.CustomView.FindViewById<ImageView>(Resource.Id.icon);
            var text = tab.CustomView.FindViewById<TextView>(Resource.Id.text);
            text.SetText(tab.Text, TextView.BufferType.Normal);
            //text colour changes with tabbar icon
            image.SetBackgroundDrawable(tab.Icon);
            ColorStateList csl = null;
            // On API 23 and up the theme is passed so that theme references in the colour list
            // resolve; older levels only have the overload without a theme.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                csl = Resources.GetColorStateList(Resource.Color.myColor, Forms.Context.Theme);
            }
            else
            {
                csl = Resources.GetColorStateList(Resource.Color.myColor);
            }
           
            text.SetTextColor(csl);            
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (setup)
            {
                return;
            }

            // By this point the native children exist. Child 0 is cast to the pager and child 1 to
            // the tab strip, so any other child order throws an InvalidCastException.
            if (e.PropertyName == "Renderer")
            {
                pager = (ViewPager)ViewGroup.GetChildAt(0);
                layout = (TabLayout)ViewGroup.GetChildAt(1);              

                setup = true;
                ColorStateList csl = null;
                if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
                {
                    csl = Resources.GetColorStateList(Resource.Color.myColor, Forms.Context.Theme);
                }
                else
                {
                    csl = Resources.GetColorStateList(Resource.Color.myColor);
                }

                // Tabs without an icon get no tint; only the label colour set in SetTabIcon
                // applies to them.
                for (int i = 0; i < layout.TabCount; i++)
                {
                    
                    var drawable = layout.GetTabAt(i).Icon;
                    var childView = GetChildAt(i);

                    if (childView is TabLayout)
                    {
                        layout = (TabLayout)childView;
                    }                   

                    //below solution for tabbar that contain icon
                    if (drawable != null)
                    {
                        drawable = DrawableCompat.Wrap(drawable);
                        // The same colour list as the labels is used, so icons and text change
                        // colour together when a tab is selected.
                        DrawableCompat.SetTintList(drawable, csl);
                    }                   

                }
            }
        }

    }

    /// <summary>
    /// Keeps the pager visible but hides the tab strip, so pages can only be switched from code or
    /// by swiping.
    /// </summary>
    public class MyTabbedRenderer : Xamarin.Forms.Platform.Android.AppCompat.TabbedPageRenderer
    {
        private TabLayout TabsLayout { get; set; }
        private ViewPager PagerLayout { get; set; }

        public MyTabbedRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<TabbedPage> e)
        {
            base.OnElementChanged(e);

            // Children are matched by type, not by position, so their order does not matter here.
            for (int i = 0; i < ChildCount; i++)
            {
                var childView = GetChildAt(i);
                if (childView is TabLayout)
                {
                    TabsLayout = (TabLayout)childView;
                }
                else if (childView is ViewPager)
                {
                    PagerLayout = (ViewPager)childView;
                }
            }
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            // The property stays null if no TabLayout child was found, and then nothing is hidden.
            // It is set to Gone before the base layout runs so the strip takes up no space, and it
            // is reapplied on every pass in case it was shown again.
            if (TabsLayout != null)
            {
                TabsLayout.Visibility = ViewStates.Gone;
            }
            base.OnLayout(changed, l, t, r, b);
        }
    }
}
