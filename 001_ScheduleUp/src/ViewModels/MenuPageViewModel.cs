/*
 * Exposes the menu image and the logged-in user, loading the user by running LoadCommand once from
 * the constructor.
 */
using System;
using ScheduleUp.Models;
using ScheduleUp.Models.Authentication;
using Xamarin.Forms;

namespace ScheduleUp.ViewModels
{
    public class MenuPageViewModel : BaseViewModel
    {
        public MenuPageViewModel()
        {
            LoadCommand = new Command(async () => await ExecuteLoadCommand());
            LoadCommand.Execute(null);
        }

        /// <summary>
        /// Builds a new ImageSource from the embedded resource on each read.
        /// </summary>
        public ImageSource ImageMain { get { return ImageSource.FromResource("ScheduleUp.Images.main.png"); } }

        public Command LoadCommand { get; set; }

        public AuthenticatedUser LoggedUser { get; set; }

        /// <summary>
        /// IsBusy prevents overlapping loads. An exception while reading Connection.CurrentUser is
        /// swallowed and leaves LoggedUser unchanged, and finally always clears IsBusy.
        /// </summary>
        private async System.Threading.Tasks.Task ExecuteLoadCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                LoggedUser = Connection.CurrentUser;
            }
            catch (Exception)
            {
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
