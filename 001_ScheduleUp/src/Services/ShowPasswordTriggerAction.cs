/*
 * A trigger action for an image button that swaps the button's icon on each tap and flips
 * HidePassword, raising PropertyChanged so bound views can mask or reveal the password.
 */
using System.ComponentModel;
using Xamarin.Forms;

namespace ScheduleUp.Services
{
    public class ShowPasswordTriggerAction : TriggerAction<ImageButton>, INotifyPropertyChanged
    {
        private bool _hidePassword = true;

        public string ShowIcon { get; set; }
        public string HideIcon { get; set; }

        public bool HidePassword
        {
            get => _hidePassword; set
            {
                // Raising only on a real change keeps repeated identical sets from notifying
                // listeners.
                if (_hidePassword != value)
                {
                    _hidePassword = value;
                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(HidePassword)));
                }
            }
        }
        /// <summary>
        /// Picks the icon before flipping: starting hidden, the first tap shows ShowIcon and clears
        /// HidePassword, and the second shows HideIcon and sets it again.
        /// </summary>
        protected override void Invoke(ImageButton sender)
        {
            sender.Source = HidePassword ? ShowIcon : HideIcon;
            HidePassword = !HidePassword;
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
