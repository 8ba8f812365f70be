/*
 * A span drawn underlined in blue that opens its bound Url with the platform launcher when tapped.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ScheduleUp.Views.BaseViews
{
    public class HyperlinkSpan : Span
    {
        public static readonly BindableProperty UrlProperty = BindableProperty.Create(nameof(Url), typeof(string), typeof(HyperlinkSpan));
        public string Url
        {
            get => (string)GetValue(UrlProperty);
            set => SetValue(UrlProperty, value);
        }
        public HyperlinkSpan()
        {

            TextDecorations = TextDecorations.Underline;
            TextColor = Color.Blue;
            // Url is read at tap time, so it may be set or rebound after construction.
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(async () => await Launcher.OpenAsync(Url)) });
        }
    }
}
