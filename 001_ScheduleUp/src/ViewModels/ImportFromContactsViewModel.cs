/*
 * Saves a prepared list of clients to the client store one at a time, publishing the fraction
 * completed through ProgressValue and raising ImportComplete when the loop ends. The class never
 * fills NewClients, so it must be assigned before LoadContactsCommand or ImportContactData runs. A
 * client that fails to save is logged and sent to crash tracking, and the loop goes on to the next
 * one, so ImportComplete fires even after failures.
 */
using ScheduleUp.Models;
using Plugin.ContactService;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using ScheduleUp.Utils;

namespace ScheduleUp.ViewModels
{
    public class ImportFromContactsViewModel : BaseViewModel
    {
        public List<Client> NewClients { get; set; }
        public Command LoadContactsCommand { get; set; }
        private int _currentIndex;
        public int CurrentIndex
        {
            get => _currentIndex;
            set => _currentIndex = value;
        }

        /// <summary>
        /// This is a public delegate field rather than an event, and it is invoked with a null
        /// sender and null args.
        /// </summary>
        public EventHandler ImportComplete;
        private double _progressValue;

        public ImportFromContactsViewModel()
        {
            Title = ApplicationMessages.Screen_ImportContacts_Title;
            LoadContactsCommand = new Command(async () => await ImportContactData());
        }

        public string ImportingMessage
        {
            get
            {
                return ApplicationMessages.Screen_ImportContacts_ImportingMessage;
            }
        }
        public double ProgressValue
        {
            get => _progressValue;
            set => SetProperty(ref _progressValue, value);
        }

        public async Task ImportContactData()
        {
            // Kept as a double so the division gives a fraction: 3 of 4 gives 0.75, not integer 0.
            // An empty list never enters the loop, so no division happens.
            double totalContacts = NewClients.Count;
            double processedContacts = 0;
            foreach (Client _item in NewClients)
            {
                try
                {
                    await ClientStore.AddItemAsync(_item);
                    // Progress advances only after a successful save, so if any save fails the
                    // final value stays below 1.
                    ProgressValue = (++processedContacts) / totalContacts;

                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex.ToString());
                    Crashes.TrackError(ex, ErrorUtils.createCustomMessage("CustomErrorMessage",
                        "E_L: " + GetType().ToString() + " E_M: " + ex.Message + "  E_E:  " + ex.ToString()));
                    continue;
                }
            }

            if (ImportComplete != null)
                ImportComplete.Invoke(null, null);
        }
    }
}
