/*
 * Manages a list of text messages: the user picks one, sends it through the device's SMS
 * messenger, or deletes it from the view model's message store. Selection sets
 * ViewModel.SelectedItem, and both button handlers act on that item. Sending sets _sendMessage,
 * which the next OnAppearing reads to offer deleting the sent message and then clears. Each
 * OnAppearing also reloads the list and shows the user's announcements, after optionally telling
 * the user the SMS service is running.
 */
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.Messaging;
using ScheduleUp.Models;
using ScheduleUp.Utils;
using System;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter;
using ScheduleUp.ViewModels;
using ScheduleUp.Views.BaseViews;

namespace ScheduleUp.Views
{
	[DesignTimeVisible(false)]
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MessagesPage : BaseViews.ContentPage<MessagesViewModel>
	{
		/// <summary>
		/// Cleared the first time the notice is shown, so the service-running alert appears at most
		/// once per page instance.
		/// </summary>
		private bool _displaySMSServiceRunningMessage = true;

		//
		//	Flag to check if messages is sent
		//	Used when user returns to App after sending a text
		//	Delete message if processed successfully
		//
		private bool _sendMessage = false;

		public MessagesPage() : base()
		{
			InitializeComponent();

			ViewModel.Title = ApplicationMessages.Screen_Messages_Title;
		}

		async void OnItemSelected(object sender, SelectionChangedEventArgs e)
		{
			// An empty selection or a non-TextMessage item clears SelectedItem, so the send and
			// delete handlers then show the no-message-selected alert.
			if (!(e.CurrentSelection.FirstOrDefault() is TextMessage item))
			{
				ViewModel.SelectedItem = null;
			} else
			{
				ViewModel.SelectedItem = item;
			}
			
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();

			if (_displaySMSServiceRunningMessage && BaseViewModel.Connection.CurrentUser.IsServiceRunning)
			{
				_displaySMSServiceRunningMessage = false;

				await DisplayAlert(ApplicationMessages.Screen_Messages_Title, ApplicationMessages.Screen_Messages_SMSServiceIsProcessingMessages, ApplicationMessages.DialogReponse_Continue);
			}

			// The delete prompt appears only when a send succeeded and an item is still selected;
			// the flag is reset below whatever the answer, so the prompt is asked once per send.
			if (_sendMessage && ViewModel.SelectedItem != null)
			{
				var response = await DisplayAlert(ApplicationMessages.Screen_Messages_Title, ApplicationMessages.Screen_Messages_DeleteProcessedMessage, ApplicationMessages.DialogReponse_Yes, ApplicationMessages.DialogReponse_No);

				if (response)
				{
					await ViewModel.MessageStore.DeleteItemAsync(ViewModel.SelectedItem.Id);
				}
			}
			_sendMessage = false;

			// The reload comes after any deletion above, so the list reflects the store.
			ViewModel.LoadItemsCommand.Execute(false);
			
			var announcements = await ViewModel.GetUserAnnouncements();
			await DisplayAnnouncements(announcements);
		}

		async void SendButton_Clicked(object sender, EventArgs e)
		{

			if (ViewModel.SelectedItem != null)
			{
				try
				{
					// Fills the {5} and {6} placeholders with the employee's name and telephone;
					// for example "Call {5} on {6}" with Ann and 555 becomes "Call Ann on 555".
					// Any other placeholders stay as they are.
					var message = ViewModel.SelectedItem.MessageText.Replace("{5}", ViewModel.SelectedItem.EmployeeName).Replace("{6}", ViewModel.SelectedItem.EmployeeTelephone);


					var messenger = CrossMessaging.Current.SmsMessenger;
					if (messenger.CanSendSms)
					{
                        messenger.SendSms(ViewModel.SelectedItem.DestinationTelephoneNumber, message);
						// Set only after SendSms returns without throwing; an exception skips this
						// line, so no delete prompt follows a failed send.
						_sendMessage = true;
	
					}
					else
					{
						await DisplayAlert(ApplicationMessages.DialogTitle_Error, ApplicationMessages.Screen_AppointmentDetails_PhoneNotSupported, ApplicationMessages.DialogReponse_Continue);
					}
				}
				catch (Exception ex)
				{
                    Console.Error.WriteLine(ex.ToString());

                    // The report carries the page's type name, the exception message and the full
                    // exception text.
                    Crashes.TrackError(ex, ErrorUtils.createCustomMessage("CustomErrorMessage", "E_L: " + this.GetType().ToString() + " E_M: " + ex.Message+ "  E_E:  "+ ex.ToString()));

                    await DisplayAlert(ApplicationMessages.DialogTitle_Error, ApplicationMessages.Screen_AppointmentDetails_PhoneNotSupported, ApplicationMessages.DialogReponse_Continue);
                }
			} else
			{
				await DisplayAlert(ApplicationMessages.Screen_Messages_Title, ApplicationMessages.Screen_Messages_NoMessageSelected, ApplicationMessages.DialogReponse_Continue);
			}
		}

		async void DeleteItem_Clicked(object sender, EventArgs e)
		{
	
			if (ViewModel.SelectedItem != null)
			{
				var response = await DisplayAlert(ApplicationMessages.Screen_Messages_Title, ApplicationMessages.Screen_Messages_DeleteSelectedMessage, ApplicationMessages.DialogReponse_Yes, ApplicationMessages.DialogReponse_No);

				if (response)
				{
					await ViewModel.MessageStore.DeleteItemAsync(ViewModel.SelectedItem.Id);

					// The list is reloaded only after a confirmed deletion; declining leaves it
					// unchanged.
					ViewModel.LoadItemsCommand.Execute(false);
				}

			} else
			{
				await DisplayAlert(ApplicationMessages.Screen_Messages_Title, ApplicationMessages.Screen_Messages_NoMessageSelected, ApplicationMessages.DialogReponse_Continue);
			}
		}

		
	}
}
