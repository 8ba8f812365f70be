/*
 * Builds the app's help screen content as a fixed, in-memory tree and lets the view expand or
 * collapse each top-level entry. The constructor calls eight private Generate methods in a fixed
 * order and puts the HelpCategory each one returns into Items, so the screen lists categories in
 * that order. Each category holds HelpSubCategory topics, each topic holds SubCategoryItem blocks,
 * and each block holds a summary plus ordered bullet strings. All text comes from
 * ApplicationMessages properties read once at construction, so the content follows whatever those
 * properties return at that moment. HideOrShowDetailsList is the only member that changes state
 * after construction; it flips one category's AreDetailsVisible flag.
 */
using Syncfusion.SfSchedule.XForms;
using System.Collections.ObjectModel;

namespace ScheduleUp.ViewModels
{
    /// <summary>
    /// View model for the help page, derived from BaseViewModel, which supplies the Title property
    /// set in the constructor. After construction it holds no data beyond the category tree in
    /// Items and the per-category visibility flags toggled by HideOrShowDetailsList. The tree has
    /// four levels: HelpCategory, then SubCategories of HelpSubCategory, then Details of
    /// SubCategoryItem, then Bullets of plain strings. Every level is an ObservableCollection, so a
    /// bound list sees items added or removed at runtime, although nothing in this class does so
    /// after construction.
    /// </summary>
    public class HelpViewModel : BaseViewModel
    {
        /// <summary>
        /// Top level of the help tree, one HelpCategory per section, in the order the constructor
        /// adds them. It is filled once in the constructor and never replaced or edited afterwards
        /// by this class. Because the property has a public setter, outside code may replace it. A
        /// plain property set does not raise a change notification here, so a bound view may not
        /// see the replacement.
        /// </summary>
        public ObservableCollection<Models.HelpCategory> Items { get; set; }

        /// <summary>
        /// Sets the page title and fills Items with all eight sections. Every Generate call builds
        /// fresh objects, so two HelpViewModel instances never share HelpCategory, HelpSubCategory
        /// or SubCategoryItem instances. Expanding a category on one page leaves the same category
        /// on another page as it was.
        /// </summary>
        public HelpViewModel()
        {
            // The title is read from ApplicationMessages at construction time. If that text
            // depends on the current language, a page built before a language change keeps the old
            // title until a new view model is created.
            Title = Models.ApplicationMessages.Help;              

            // The collection initializer fixes the display order: appointments, clients, services,
            // employees, messages, company data, account, licenses. Services comes before
            // employees here even though the Generate methods sit in a different order lower down.
            // Reordering these calls is the only way to reorder the sections on screen, and
            // removing one removes its whole section.
            Items = new ObservableCollection<Models.HelpCategory>
            {
                GenerateAppointmentsSection(),
                GenerateClientsSection(),
                GenerateServicesSection(),
                GenerateEmployeesSection(),
                GenerateMessagessSection(),
                GenerateCompanyDataSection(),
                GenerateMyAccountSection(),
                GenerateLicensesSection()
            };            
        }

        /// <summary>
        /// Expands or collapses one category's details. The caller passes the category the user
        /// tapped. The method keeps no record of which category is open, so several categories can
        /// be expanded at once.
        /// </summary>
        public void HideOrShowDetailsList(Models.HelpCategory helpCategory)
        {
            // Negating the current value makes repeated calls alternate: false becomes true on the
            // first tap and false again on the second. A null argument throws a
            // NullReferenceException here, because the property is read with no check. The view
            // only redraws if HelpCategory itself raises a change notification for
            // AreDetailsVisible; this line only flips the value.
            helpCategory.AreDetailsVisible = !helpCategory.AreDetailsVisible;
        }

        /// <summary>
        /// Builds the appointments section with seven topics: weekly view, monthly view, add, edit,
        /// delete, add recurring, and change active employee. Most topics give two variants, one
        /// starting from the weekly screen and one from the monthly screen, built from many of the
        /// same ApplicationMessages keys. Because keys are shared, changing one message text
        /// changes every bullet that uses it across these topics.
        /// </summary>
        private Models.HelpCategory GenerateAppointmentsSection()
        {
            // Description sets the category heading; SubCategories holds the topics in the order
            // they appear under it. LinkToVideo on each topic is a literal string, not an
            // ApplicationMessages entry, so it stays the same in every language.
            return new Models.HelpCategory
            {
                Description = Models.ApplicationMessages.Help_Appointments, 
                
                SubCategories = new ObservableCollection<Models.HelpSubCategory>
                {
                    new Models.HelpSubCategory
                    {
                        // The weekly view topic has three blocks: opening the weekly screen,
                        // reaching any week, and viewing one appointment's details. Only the first
                        // block starts with the side menu step. The other two assume the user is
                        // already on the weekly screen.
                        SubCategoryDescription = Models.ApplicationMessages.Help_Appointments_ViewWeeklyAppointments,
                        Details = new ObservableCollection<Models.SubCategoryItem>
                        {
                            new Models.SubCategoryItem
                            {
                                 // Five ordered steps: open the side menu, tap the weekly entry,
                                 // the screen shown, swiping, and tapping a day. The
                                 // Help_Open_Side_Menu key is the first bullet of most items in
                                 // every section, so editing that one message rewords the opening
                                 // step across nearly the whole help tree.
                                 Summary = Models.ApplicationMessages.Help_Appointments_ViewWeeklyAppointments_Summary,
                                Bullets = new ObservableCollection<string>
                                {
                                    Models.ApplicationMessages.Help_Open_Side_Menu,
                                    Models.ApplicationMessages.Help_Appointments_ViewWeeklyAppointments_Tap,
                                    Models.ApplicationMessages.Help_Appointments_ViewWeeklyAppointments_Shown,
                                    Models.ApplicationMessages.Help_Appointments_ViewWeeklyAppointments_Swipe,
                                    Models.ApplicationMessages.Help_Appointments_ViewWeeklyAppointments_Tap_Day
                                }
                            },
                            new Models.SubCategoryItem
                            {
                                Summary = Models.ApplicationMessages.Help_Appointments_ViewWeeklyAppointments_AnyWeek_Summary,
                                Bullets = new ObservableCollection<string>
                                {
                                    Models.ApplicationMessages.Help_Appointments_ViewWeeklyAppointments_Tap_Month_Or_Year,
                                    Models.ApplicationMessages.Help_Appointments_ViewWeeklyAppointments_Swipe_Calendar,
                                    Models.ApplicationMessages.Help_Appointments_ViewWeeklyAppointments_Tap_Day_In_Calendar
                                }
                            },
                            new Models.SubCategoryItem
                            {
                                Summary = Models.ApplicationMessages.Help_Appointments_ViewWeeklyAppointments_AppointmentDetails_Summary,
                                Bullets = new ObservableCollection<string>
                                {
                                    Models.ApplicationMessages.Help_Appointments_ViewWeeklyAppointments_Tap_Appointment,
                                    Models.ApplicationMessages.Help_Appointments_ViewWeeklyAppointments_Appointment_Details_Shown,
                                    Models.ApplicationMessages.Help_Appointments_ViewWeeklyAppointments_Appointment_Details_Tap_Back
                                }
                            }
                        },
                        LinkToVideo = "https://www.youtube.com/embed/lgi3LdnPXbc"
                    },
                    new Models.HelpSubCategory
                    {
                        SubCategoryDescription = Models.ApplicationMessages.Help_Appointments_ViewMonthlyAppointments,
                        Details = new ObservableCollection<Models.SubCategoryItem>
                        {
                            new Models.SubCategoryItem
                            {
                                // The monthly view topic mirrors the weekly one with its own keys,
                                // with two exceptions. The second block reuses the weekly
                                // AppointmentDetails summary and the weekly
                                // Appointment_Details_Shown bullet, so those two texts appear on
                                // both topics. The third block has one bullet, about swiping the
                                // calendar to another month.
                                Summary = Models.ApplicationMessages.Help_Appointments_ViewMonthlyAppointments_Summary,
                                Bullets = new ObservableCollection<string>
                                {
                                    Models.ApplicationMessages.Help_Open_Side_Menu,
                                    Models.ApplicationMessages.Help_Appointments_ViewMonthlyAppointments_Tap,
                                    Models.ApplicationMessages.Help_Appointments_ViewMonthlyAppointments_Shown
                                }
                            },
                            new Models.SubCategoryItem
                            {
                                Summary = Models.ApplicationMessages.Help_Appointments_ViewWeeklyAppointments_AppointmentDetails_Summary,
                                Bullets = new ObservableCollection<string>
                                {
                                    Models.ApplicationMessages.Help_Appointments_ViewMonthlyAppointments_Tap_Day,
                                    Models.ApplicationMessages.Help_Appointments_ViewMonthlyAppointments_Tap_Appointment,
                                    Models.ApplicationMessages.Help_Appointments_ViewWeeklyAppointments_Appointment_Details_Shown,
                                    Models.ApplicationMessages.Help_Appointments_ViewMonthlyAppointments_Appointment_Details_Tap_Back
                                }
                            },
                            new Models.SubCategoryItem
                            {
                                Summary = Models.ApplicationMessages.Help_Appointments_ViewMonthlyAppointments_OtherMonth_Summary,
                                Bullets = new ObservableCollection<string>
                                {
                                    Models.ApplicationMessages.Help_Appointments_ViewMonthlyAppointments_Swipe_Calendar
                                }
                            }
                        },
                        LinkToVideo = "https://www.youtube.com/embed/y-VBhLhn7jw"
                    },
                    new Models.HelpSubCategory
                    {
                        SubCategoryDescription = Models.ApplicationMessages.Help_Appointments_AddNewAppointment,
                        Details = new ObservableCollection<Models.SubCategoryItem>
                        {
                            new Models.SubCategoryItem
                            {
                                // Adding from the weekly screen takes nine steps. The third bullet
                                // joins Help_Floating_Button_Tap and the wizard-start message with
                                // + into one string with no separator, so any space between them
                                // must come from the message texts. The monthly block after it
                                // matches step for step except for its second bullet and its save
                                // step, which use monthly keys.
                                Summary = Models.ApplicationMessages.Help_Appointments_AddNewAppointment_From_WeeklyAppointments_Summary,
                                Bullets = new ObservableCollection<string>
                                {
                                    Models.ApplicationMessages.Help_Open_Side_Menu,
                                    Models.ApplicationMessages.Help_Appointments_ViewWeeklyAppointments_Tap,
                                    Models.ApplicationMessages.Help_Floating_Button_Tap+Models.ApplicationMessages.Help_Appointments_AddNewAppointment_Start_Wizard,
                                    Models.ApplicationMessages.Help_Appointments_AddNewAppointment_Tap_Client,
                                    Models.ApplicationMessages.Help_Appointments_AddNewAppointment_Select_Services,
                                    Models.ApplicationMessages.Help_Appointments_AddNewAppointment_Appointment_Details_Shown,
                                    Models.ApplicationMessages.Help_Appointments_AddNewAppointment_Appointment_Details_Edit,
                                    Models.ApplicationMessages.Help_Appointments_AddNewAppointment_Appointment_Details_Save,
                                    Models.ApplicationMessages.Help_Appointments_AddNewAppointment_Appointment_Details_Back
                                }
                            },
                            new Models.SubCategoryItem
                            {
                                Summary = Models.ApplicationMessages.Help_Appointments_AddNewAppointment_From_MonthlyAppointments_Summary,
                                Bullets = new ObservableCollection<string>
                                {
                                    Models.ApplicationMessages.Help_Open_Side_Menu,
                                    Models.ApplicationMessages.Help_Appointments_ViewMonthlyAppointments_Tap,
                                    Models.ApplicationMessages.Help_Floating_Button_Tap+Models.ApplicationMessages.Help_Appointments_AddNewAppointment_Start_Wizard,
                                    Models.ApplicationMessages.Help_Appointments_AddNewAppointment_Tap_Client,
                                    Models.ApplicationMessages.Help_Appointments_AddNewAppointment_Select_Services,
                                    Models.ApplicationMessages.Help_Appointments_AddNewAppointment_Appointment_Details_Shown,
                                    Models.ApplicationMessages.Help_Appointments_AddNewAppointment_Appointment_Details_Edit,
                                    Models.ApplicationMessages.Help_Appointments_AddNewAppointment_Appointment_Monthly_Details_Save,
                                    Models.ApplicationMessages.Help_Appointments_AddNewAppointment_Appointment_Details_Back
                                }
                            }
                        },
                        LinkToVideo = "https://www.youtube.com/embed/WPYBV7Co0z0"
                    },
                    new Models.HelpSubCategory
                    {
                        SubCategoryDescription = Models.ApplicationMessages.Help_Appointments_EditAppointment,
                        Details = new ObservableCollection<Models.SubCategoryItem>
                        {
                            new Models.SubCategoryItem
                            {
                                // Editing from the weekly screen takes five steps. The monthly
                                // block has six, with an extra Find_Day step before finding the
                                // appointment, because the monthly screen needs a day chosen
                                // first. Both blocks share the Details_Edit step but end with
                                // different save keys for weekly and monthly.
                                Summary = Models.ApplicationMessages.Help_Appointments_EditNewAppointment_From_WeeklyAppointments_Summary,
                                Bullets = new ObservableCollection<string>
                                {
                                    Models.ApplicationMessages.Help_Open_Side_Menu,
                                    Models.ApplicationMessages.Help_Appointments_ViewWeeklyAppointments_Tap,
                                    Models.ApplicationMessages.Help_Appointments_EditNewAppointment_From_WeeklyAppointments_Find,
                                    Models.ApplicationMessages.Help_Appointments_EditAppointment_Appointment_Details_Edit,
                                    Models.ApplicationMessages.Help_Appointments_EditAppointment_Appointment_Weekly_Details_Save
                                }
                            },
                            new Models.SubCategoryItem
                            {
                                Summary = Models.ApplicationMessages.Help_Appointments_EditNewAppointment_From_MonthlyAppointments_Summary,
                                Bullets = new ObservableCollection<string>
                                {
                                    Models.ApplicationMessages.Help_Open_Side_Menu,
                                    Models.ApplicationMessages.Help_Appointments_ViewMonthlyAppointments_Tap,
                                    Models.ApplicationMessages.Help_Appointments_EditNewAppointment_From_MonthlyAppointments_Find_Day,
                                    Models.ApplicationMessages.Help_Appointments_EditNewAppointment_From_MonthlyAppointments_Find,
                                    Models.ApplicationMessages.Help_Appointments_EditAppointment_Appointment_Details_Edit,
                                    Models.ApplicationMessages.Help_Appointments_EditAppointment_Appointment_Monthly_Details_Save
                                }
                            }
                        },
                        LinkToVideo = "https://www.youtube.com/embed/as3cMF9IVXY"                     
                    },
                    new Models.HelpSubCategory
                    {
                        SubCategoryDescription = Models.ApplicationMessages.Help_Appointments_DeleteAppointment,
                        Details = new ObservableCollection<Models.SubCategoryItem>
                        {
                            new Models.SubCategoryItem
                            {
                                // Delete follows the same shape as edit: five weekly steps, and
                                // six monthly steps with an added Find_Day step. The last two
                                // bullets, the delete action and its confirmation, are the same
                                // two keys in both blocks.
                                Summary = Models.ApplicationMessages.Help_Appointments_DeleteAppointment_From_WeeklyAppointments_Summary,
                                Bullets = new ObservableCollection<string>
                                {
                                    Models.ApplicationMessages.Help_Open_Side_Menu,
                                    Models.ApplicationMessages.Help_Appointments_ViewWeeklyAppointments_Tap,
                                    Models.ApplicationMessages.Help_Appointments_DeleteAppointment_From_WeeklyAppointments_Find,
                                    Models.ApplicationMessages.Help_Appointments_DeleteAppointment_Appointment_Details_Delete,
                                    Models.ApplicationMessages.Help_Appointments_DeleteAppointment_Appointment_Details_Delete_Confirm
                                }
                            },
                            new Models.SubCategoryItem
                            {
                                Summary = Models.ApplicationMessages.Help_Appointments_DeleteAppointment_From_MonthlyAppointments_Summary,
                                Bullets = new ObservableCollection<string>
                                {
                                    Models.ApplicationMessages.Help_Open_Side_Menu,
                                    Models.ApplicationMessages.Help_Appointments_ViewMonthlyAppointments_Tap,
                                    Models.ApplicationMessages.Help_Appointments_DeleteAppointment_From_MonthlyAppointments_Find_Day,
                                    Models.ApplicationMessages.Help_Appointments_DeleteAppointment_From_MonthlyAppointments_Find,
                                    Models.ApplicationMessages.Help_Appointments_DeleteAppointment_Appointment_Details_Delete,
                                    Models.ApplicationMessages.Help_Appointments_DeleteAppointment_Appointment_Details_Delete_Confirm
                                }
                            }
                        },
                        LinkToVideo = "https://www.youtube.com/embed/E_P_hXRBDgU"
                    },
                    new Models.HelpSubCategory
                    {
                        SubCategoryDescription = Models.ApplicationMessages.Help_Appointments_AddRecurringAppointment,
                        Details = new ObservableCollection<Models.SubCategoryItem>
                        {
                            new Models.SubCategoryItem
                            {
                                // A single block that starts from the monthly screen only. Its
                                // first five bullets are the same keys as the add-new flow,
                                // including the joined floating-button and wizard string. They are
                                // followed by three recurrence-specific steps, so changes to the
                                // shared add-new steps also show up here.
                                Summary = Models.ApplicationMessages.Help_Appointments_AddRecurringAppointment_Summary,
                                Bullets = new ObservableCollection<string>
                                {
                                    Models.ApplicationMessages.Help_Open_Side_Menu,
                                    Models.ApplicationMessages.Help_Appointments_ViewMonthlyAppointments_Tap,
                                    Models.ApplicationMessages.Help_Floating_Button_Tap+Models.ApplicationMessages.Help_Appointments_AddNewAppointment_Start_Wizard,
                                    Models.ApplicationMessages.Help_Appointments_AddNewAppointment_Tap_Client,
                                    Models.ApplicationMessages.Help_Appointments_AddNewAppointment_Select_Services,
                                    Models.ApplicationMessages.Help_Appointments_AddRecurringAppointment_Appointment_Details_Shown,
                                    Models.ApplicationMessages.Help_Appointments_AddRecurringAppointment_Appointment_RecurringDetails_Shown,
                                    Models.ApplicationMessages.Help_Appointments_AddRecurringAppointment_AppointmentDetails_Save
                                }
                            }
                        },
                        LinkToVideo = "https://www.youtube.com/embed/MptRMTtJtuc"
                    },
                    new Models.HelpSubCategory
                    {
                        SubCategoryDescription = Models.ApplicationMessages.Help_Appointments_ChangeActiveEmployee,
                        Details = new ObservableCollection<Models.SubCategoryItem>
                        {
                            new Models.SubCategoryItem
                            {
                                // Two parallel blocks for the weekly and monthly screens. They
                                // share the two middle steps (tap the initials, pick from the
                                // employee list) and differ only in which screen is opened and in
                                // the final bullet describing whose appointments are then shown.
                                Summary = Models.ApplicationMessages.Help_Appointments_ChangeActiveEmployee_WeeklyAppointments_Summary,
                                Bullets = new ObservableCollection<string>
                                {
                                    Models.ApplicationMessages.Help_Open_Side_Menu,
                                    Models.ApplicationMessages.Help_Appointments_ViewWeeklyAppointments_Tap,
                                    Models.ApplicationMessages.Help_Appointments_ChangeActiveEmployee_Tap_Initials,
                                    Models.ApplicationMessages.Help_Appointments_ChangeActiveEmployee_EmployeesList_Tap,
                                    Models.ApplicationMessages.Help_Appointments_ChangeActiveEmployee_WeeklyAppointments_EmployeesAppointments
                                }
                            },
                            new Models.SubCategoryItem
                            {
                                Summary = Models.ApplicationMessages.Help_Appointments_ChangeActiveEmployee_MonthlyAppointments_Summary,
                                Bullets = new ObservableCollection<string>
                                {
                                    Models.ApplicationMessages.Help_Open_Side_Menu,
                                    Models.ApplicationMessages.Help_Appointments_ViewMonthlyAppointments_Tap,
                                    Models.ApplicationMessages.Help_Appointments_ChangeActiveEmployee_Tap_Initials,
                                    Models.ApplicationMessages.Help_Appointments_ChangeActiveEmployee_EmployeesList_Tap,
                                    Models.ApplicationMessages.Help_Appointments_ChangeActiveEmployee_MonthlyAppointments_EmployeesAppointments
                                }
                            }
                        },
                        LinkToVideo = "https://www.youtube.com/embed/4XHKfzZ2nuU"
                    }
                }
            };
        }

        /// <summary>
        /// Builds the clients section with eight topics. Most topics have one block that starts by
        /// opening the side menu and the client list with the same two keys, so those opening steps
        /// read the same everywhere. The contact topic also borrows keys from the appointments
        /// section.
        /// </summary>
        private Models.HelpCategory GenerateClientsSection()
        {
            // Uses the same construction pattern as every other Generate method: a heading from
            // ApplicationMessages plus one HelpSubCategory per topic, each with its own literal
            // video link.
            return new Models.HelpCategory
            {
                Description = Models.ApplicationMessages.Help_Clients, 
                
                SubCategories = new ObservableCollection<Models.HelpSubCategory>
                {
                    new Models.HelpSubCategory
                    {
                        // The simplest topic shape: one block with three bullets. The
                        // Help_Clients_ViewClients_Tap key introduced here is reused as the second
                        // step of nearly every other clients topic.
                        SubCategoryDescription = Models.ApplicationMessages.Help_Clients_ViewClients,
                        Details = new ObservableCollection<Models.SubCategoryItem>
                        {
                            new Models.SubCategoryItem
                            {
                                // Summary and bullets together describe reaching the client list.
                                // The final bullet describes what is then displayed rather than an
                                // action the user takes.
                                Summary = Models.ApplicationMessages.Help_Clients_ViewClients_Summary,
                                Bullets = new ObservableCollection<string>
                                {
                                    Models.ApplicationMessages.Help_Open_Side_Menu,
                                    Models.ApplicationMessages.Help_Clients_ViewClients_Tap,
                                    Models.ApplicationMessages.Help_Clients_ViewClients_Shown
                                }
                            }
                        },
                        LinkToVideo = "https://www.youtube.com/embed/HznByf8Fi_A"
                    },
                    new Models.HelpSubCategory
                    {
                        SubCategoryDescription = Models.ApplicationMessages.Help_Clients_AddNewClient,
                        Details = new ObservableCollection<Models.SubCategoryItem>
                        {
                            new Models.SubCategoryItem
                            {
                                // Five steps: reach the client list, tap the floating button,
                                // enter details, save. The floating-button step uses its own
                                // clients key rather than Help_Floating_Button_Tap, so editing the
                                // shared floating-button text does not change it.
                                Summary = Models.ApplicationMessages.Help_Clients_AddNewClient_Summary,
                                Bullets = new ObservableCollection<string>
                                {
                                    Models.ApplicationMessages.Help_Open_Side_Menu,
                                    Models.ApplicationMessages.Help_Clients_ViewClients_Tap,
                                    Models.ApplicationMessages.Help_Clients_AddNewClients_Tap_FloatingButton,
                                    Models.ApplicationMessages.Help_Clients_AddNewClients_EnterDetails,
                                    Models.ApplicationMessages.Help_Clients_AddNewClients_Save
                                }
                            }
                        },
                        LinkToVideo = "https://www.youtube.com/embed/433c4OMfYoM"
                    },
                    new Models.HelpSubCategory
                    {
                        SubCategoryDescription = Models.ApplicationMessages.Help_Clients_ImportNewClient,
                        Details = new ObservableCollection<Models.SubCategoryItem>
                        {
                            new Models.SubCategoryItem
                            {
                                // Importing takes seven steps. After the confirmation step there
                                // is a separate permission bullet, then contact selection and a
                                // progress bullet. These follow the order the bullets are listed
                                // in, and the list order is what the user reads.
                                Summary = Models.ApplicationMessages.Help_Clients_ImportNewClient_Summary,
                                Bullets = new ObservableCollection<string>
                                {
                                    Models.ApplicationMessages.Help_Open_Side_Menu,
                                    Models.ApplicationMessages.Help_Clients_ViewClients_Tap,
                                    Models.ApplicationMessages.Help_Clients_ImportNewClient_Tap,
                                    Models.ApplicationMessages.Help_Clients_ImportNewClient_Confirmation,
                                    Models.ApplicationMessages.Help_Clients_ImportNewClient_Permission,
                                    Models.ApplicationMessages.Help_Clients_ImportNewClient_SelectContacts,
                                    Models.ApplicationMessages.Help_Clients_ImportNewClient_Progress
                                }
                            }
                        },
                        LinkToVideo = "https://www.youtube.com/embed/wA9dOlXC-1M"
                    },
                    new Models.HelpSubCategory
                    {
                        SubCategoryDescription = Models.ApplicationMessages.Help_Clients_EditClient,
                        Details = new ObservableCollection<Models.SubCategoryItem>
                        {
                            new Models.SubCategoryItem
                            {
                                // Editing a client uses five steps. The Details_Shown bullet comes
                                // before the edit step and describes the screen rather than an
                                // action.
                                Summary = Models.ApplicationMessages.Help_Clients_EditClient_Summary,
                                Bullets = new ObservableCollection<string>
                                {
                                    Models.ApplicationMessages.Help_Open_Side_Menu,
                                    Models.ApplicationMessages.Help_Clients_ViewClients_Tap,
                                    Models.ApplicationMessages.Help_Clients_EditClient_Details_Shown,
                                    Models.ApplicationMessages.Help_Clients_EditClient_EnterDetails,
                                    Models.ApplicationMessages.Help_Clients_EditClient_Save
                                }
                            }
                        },
                        LinkToVideo = "https://www.youtube.com/embed/KYSCwiup9Vw"
                    },
                    new Models.HelpSubCategory
                    {
                        SubCategoryDescription = Models.ApplicationMessages.Help_Clients_DeleteClient,
                        Details = new ObservableCollection<Models.SubCategoryItem>
                        {
                            new Models.SubCategoryItem
                            {
                                // Deleting a client uses five steps ending with a delete step and
                                // a separate confirmation step, the same two-stage pattern used
                                // for deleting appointments.
                                Summary = Models.ApplicationMessages.Help_Clients_DeleteClient_Summary,
                                Bullets = new ObservableCollection<string>
                                {
                                    Models.ApplicationMessages.Help_Open_Side_Menu,
                                    Models.ApplicationMessages.Help_Clients_ViewClients_Tap,
                                    Models.ApplicationMessages.Help_Clients_DeleteClient_Tap_Client,
                                    Models.ApplicationMessages.Help_Clients_DeleteClient_Delete,
                                    Models.ApplicationMessages.Help_Clients_DeleteClient_Delete_Confirm
                                }
                            }
                        },
                        LinkToVideo = "https://www.youtube.com/embed/eFlxty1nJK4"
                    },
                    new Models.HelpSubCategory
                    {
                        SubCategoryDescription = Models.ApplicationMessages.Help_Clients_ContactClient,
                        Details = new ObservableCollection<Models.SubCategoryItem>
                        {
                            new Models.SubCategoryItem
                            {
                                // Two blocks: contacting from the client list, and contacting from
                                // an appointment. The second block is built from three
                                // appointments-section keys (weekly tap, weekly shown, tap
                                // appointment) before its own contact step, so rewording those
                                // appointment messages also changes this client topic.
                                Summary = Models.ApplicationMessages.Help_Clients_ContactClient_FromClients_Summary,
                                Bullets = new ObservableCollection<string>
                                {
                                    Models.ApplicationMessages.Help_Open_Side_Menu,
                                    Models.ApplicationMessages.Help_Clients_ViewClients_Tap,
                                    Models.ApplicationMessages.Help_Clients_ContactClient_FromClients_Tap_Client,
                                    Models.ApplicationMessages.Help_Clients_ContactClient_FromClients_Contact
                                }
                            },
                            new Models.SubCategoryItem
                            {
                                Summary = Models.ApplicationMessages.Help_Clients_ContactClient_FromAppointment_Summary,
                                Bullets = new ObservableCollection<string>
                                {
                                    Models.ApplicationMessages.Help_Open_Side_Menu,
                                    Models.ApplicationMessages.Help_Appointments_ViewWeeklyAppointments_Tap,
                                    Models.ApplicationMessages.Help_Appointments_ViewWeeklyAppointments_Shown,
                                    Models.ApplicationMessages.Help_Appointments_ViewWeeklyAppointments_Tap_Appointment,
                                    Models.ApplicationMessages.Help_Clients_ContactClient_FromAppointment_Contact
                                }
                            }
                        },
                        LinkToVideo = "https://www.youtube.com/embed/oH8Z4h0ytuc"
                    },
                    new Models.HelpSubCategory
                    {
                        SubCategoryDescription = Models.ApplicationMessages.Help_Clients_ClientHistory,
                        Details = new ObservableCollection<Models.SubCategoryItem>
                        {
                            new Models.SubCategoryItem
                            {
                                // Viewing history goes client, then the appointments list, then
                                // one appointment: three taps after reaching the client list, each
                                // with its own key.
                                Summary = Models.ApplicationMessages.Help_Clients_ClientHistory_Summary,
                                Bullets = new ObservableCollection<string>
                                {
                                    Models.ApplicationMessages.Help_Open_Side_Menu,
                                    Models.ApplicationMessages.Help_Clients_ViewClients_Tap,
                                    Models.ApplicationMessages.Help_Clients_ClientHistory_Tap_Client,
                                    Models.ApplicationMessages.Help_Clients_ClientHistory_Tap_Appointments,
                                    Models.ApplicationMessages.Help_Clients_ClientHistory_Tap_Appointment
                                }
                            }
                        },
                        LinkToVideo = "https://www.youtube.com/embed/t9zgDf1gY-Q"
                    },
                    new Models.HelpSubCategory
                    {
                        SubCategoryDescription = Models.ApplicationMessages.Help_Clients_AmountDue,
                        Details = new ObservableCollection<Models.SubCategoryItem>
                        {
                            new Models.SubCategoryItem
                            {
                                // Amount due is reached through the appointment history screen.
                                // The last bullet is a save step, so the block describes updating
                                // a value rather than only viewing it.
                                Summary = Models.ApplicationMessages.Help_Clients_AmountDue_Summary,
                                Bullets = new ObservableCollection<string>
                                {
                                    Models.ApplicationMessages.Help_Open_Side_Menu,
                                    Models.ApplicationMessages.Help_Clients_ViewClients_Tap,
                                    Models.ApplicationMessages.Help_Clients_AmountDue_AppointmentHistory,
                                    Models.ApplicationMessages.Help_Clients_AmountDue_AppointmentHistory_Tap_Appointment,
                                    Models.ApplicationMessages.Help_Clients_AmountDue_AppointmentHistory_Appointment_Save
                                }
                            }
                        },
                        LinkToVideo = "https://www.youtube.com/embed/DJOm8QXEGNs"
                    }
                }
            };
        }

        /// <summary>
        /// Builds the employees section with five topics: view, add, holidays, block and exclude.
        /// Steps mostly start with the shared side menu key followed by Help_Employees_Tap. Several
        /// bullets join two or three messages into one string.
        /// </summary>
        private Models.HelpCategory GenerateEmployeesSection()
        {
            // The heading comes from Help_Employees; the topic order below is the order shown when
            // this category is expanded.
            return new Models.HelpCategory
            {
                Description = Models.ApplicationMessages.Help_Employees, 
                
                SubCategories = new ObservableCollection<Models.HelpSubCategory>
                {
                    new Models.HelpSubCategory
                    {
                        // One block of three steps, matching the view topics of the other
                        // sections.
                        SubCategoryDescription = Models.ApplicationMessages.Help_Employees_ViewEmployees,
                        Details = new ObservableCollection<Models.SubCategoryItem>
                        {
                            new Models.SubCategoryItem
                            {
                                // Help_Employees_Tap and Help_Employees_Shown, set here, are
                                // reused by the later employee topics, except the holidays topic,
                                // which uses a clients key for its second step.
                                Summary = Models.ApplicationMessages.Help_Employees_ViewEmployees_Summary,
                                Bullets = new ObservableCollection<string>
                                {
                                    Models.ApplicationMessages.Help_Open_Side_Menu,
                                    Models.ApplicationMessages.Help_Employees_Tap,
                                    Models.ApplicationMessages.Help_Employees_Shown
                                }                                
                            }
                        },
                        LinkToVideo = "https://www.youtube.com/embed/1A1RM_-mS5c"
                    },
                    new Models.HelpSubCategory
                    {
                        SubCategoryDescription = Models.ApplicationMessages.Help_Employees_AddNewEmployee,
                        Details = new ObservableCollection<Models.SubCategoryItem>
                        {
                            new Models.SubCategoryItem
                            {
                                // The third bullet joins three messages with + into one string:
                                // the list-shown text, the shared floating-button text and the
                                // start text. It shows as one bullet, and spacing between the
                                // parts depends on the message texts. Two more steps follow for
                                // confirming and sending.
                                Summary = Models.ApplicationMessages.Help_Employees_AddNewEmployee_Summary,
                                Bullets = new ObservableCollection<string>
                                {
                                    Models.ApplicationMessages.Help_Open_Side_Menu,
                                    Models.ApplicationMessages.Help_Employees_Tap,
                                    Models.ApplicationMessages.Help_Employees_AddNewEmployee_Employees_Shown+Models.ApplicationMessages.Help_Floating_Button_Tap+Models.ApplicationMessages.Help_Employees_AddNewEmployee_Start,
                                    Models.ApplicationMessages.Help_Employees_AddNewEmployee_Confirmation,
                                    Models.ApplicationMessages.Help_Employees_AddNewEmployee_Send
                                }
                            }
                        },
                        LinkToVideo = "https://www.youtube.com/embed/xNi0pDiQN3U"
                    },
                    new Models.HelpSubCategory
                    {
                        SubCategoryDescription = Models.ApplicationMessages.Help_Employees_AddNewEmployeeHolidays,
                        Details = new ObservableCollection<Models.SubCategoryItem>
                        {
                            new Models.SubCategoryItem
                            {
                                // Eight steps, the longest in this section. The second bullet is
                                // Help_Clients_ViewClients_Tap, shared with the clients section,
                                // so it changes whenever that clients text does. The sixth bullet
                                // joins the shared floating-button text with the holiday add text.
                                Summary = Models.ApplicationMessages.Help_Employees_AddNewEmployeeHolidays_Summary,
                                Bullets = new ObservableCollection<string>
                                {
                                    Models.ApplicationMessages.Help_Open_Side_Menu,
                                    Models.ApplicationMessages.Help_Clients_ViewClients_Tap,
                                    Models.ApplicationMessages.Help_Employees_AddNewEmployeeHolidays_Summary_FindEmployee,
                                    Models.ApplicationMessages.Help_Employees_AddNewEmployeeHolidays_Summary_FindEmployee_TapHolidays,
                                    Models.ApplicationMessages.Help_Employees_AddNewEmployeeHolidays_Summary_FindEmployee_TapHolidays_HolidayList,
                                    Models.ApplicationMessages.Help_Floating_Button_Tap+Models.ApplicationMessages.Help_Employees_AddNewEmployeeHolidays_Summary_FindEmployee_TapHolidays_HolidayList_Add,
                                    Models.ApplicationMessages.Help_Employees_AddNewEmployeeHolidays_Summary_FindEmployee_TapHolidays_HolidayList_Add_StartAndEnd,
                                    Models.ApplicationMessages.Help_Employees_AddNewEmployeeHolidays_Summary_FindEmployee_TapHolidays_HolidayList_Add_StartAndEnd_View
                                }
                            }
                        },
                        LinkToVideo = "https://www.youtube.com/embed/WAm-lVrzgEw"
                    },
                    new Models.HelpSubCategory
                    {
                        SubCategoryDescription = Models.ApplicationMessages.Help_Employees_BlockEmployee,
                        Details = new ObservableCollection<Models.SubCategoryItem>
                        {
                            new Models.SubCategoryItem
                            {
                                // Two parallel blocks, one to deactivate and one to activate. Each
                                // has four steps that differ only in the tap and confirm keys, so
                                // the opposite actions read alike.
                                Summary = Models.ApplicationMessages.Help_Employees_BlockEmployee_Deactivate_Summary,
                                Bullets = new ObservableCollection<string>
                                {
                                    Models.ApplicationMessages.Help_Open_Side_Menu,
                                    Models.ApplicationMessages.Help_Employees_Tap,
                                    Models.ApplicationMessages.Help_Employees_BlockEmployee_Deactivate_Tap,
                                    Models.ApplicationMessages.Help_Employees_BlockEmployee_Deactivate_Confirm
                                }
                            },
                            new Models.SubCategoryItem
                            {
                                Summary = Models.ApplicationMessages.Help_Employees_BlockEmployee_Activate_Summary,
                                Bullets = new ObservableCollection<string>
                                {
                                    Models.ApplicationMessages.Help_Open_Side_Menu,
                                    Models.ApplicationMessages.Help_Employees_Tap,
                                    Models.ApplicationMessages.Help_Employees_BlockEmployee_Activate_Tap,
                                    Models.ApplicationMessages.Help_Employees_BlockEmployee_Activate_Confirm
                                }
                            }
                        },
                        LinkToVideo = "https://www.youtube.com/embed/VvSL3uhzIYU"
                    },
                    new Models.HelpSubCategory
                    {
                        SubCategoryDescription = Models.ApplicationMessages.Help_Employees_ExcludeEmployee,
                        Details = new ObservableCollection<Models.SubCategoryItem>
                        {
                            new Models.SubCategoryItem
                            {
                                // Exclusion has six steps with three escalating confirmations: a
                                // confirm, a final confirm, and a confirmed message. Those three
                                // keys belong to the BlockEmployee family even though this is a
                                // separate topic, so editing them affects only this block.
                                Summary = Models.ApplicationMessages.Help_Employees_ExcludeEmployee_Summary,
                                Bullets = new ObservableCollection<string>
                                {
                                    Models.ApplicationMessages.Help_Open_Side_Menu,
                                    Models.ApplicationMessages.Help_Employees_Tap,
                                    Models.ApplicationMessages.Help_Employees_ExcludeEmployee_Tap,
                                    Models.ApplicationMessages.Help_Employees_BlockEmployee_Exclude_Confirm,
                                    Models.ApplicationMessages.Help_Employees_BlockEmployee_Exclude_Final_Confirm,
                                    Models.ApplicationMessages.Help_Employees_BlockEmployee_Exclude_Confirmed
                                }
                            }
                        },
                        LinkToVideo = "https://www.youtube.com/embed/Bwo_jqvBm4E"
                    }
                }
            };
        }

        /// <summary>
        /// Builds the services section with four topics. Each block's summary comes from a _Title
        /// key rather than a _Summary key, and the first three bullets are identical in all blocks
        /// except the first, which has only those three.
        /// </summary>
        private Models.HelpCategory GenerateServicesSection()
        {
            // The heading key is Help_Sercives, spelled as it stands; all keys in this section
            // share that prefix.
            return new Models.HelpCategory
            {
                Description = Models.ApplicationMessages.Help_Sercives, 
                
                SubCategories = new ObservableCollection<Models.HelpSubCategory>
                {
                    new Models.HelpSubCategory
                    {
                        // One block of three steps; the same three keys open every later services
                        // block.
                        SubCategoryDescription = Models.ApplicationMessages.Help_Sercives_ViewServices,
                        Details = new ObservableCollection<Models.SubCategoryItem>
                        {
                            new Models.SubCategoryItem
                            {
                                // Summary is a _Title key, and the third bullet, Title_Show,
                                // describes the list that appears rather than an action.
                                Summary = Models.ApplicationMessages.Help_Sercives_ViewServices_Title,
                                Bullets = new ObservableCollection<string>
                                {
                                    Models.ApplicationMessages.Help_Open_Side_Menu,
                                    Models.ApplicationMessages.Help_Sercives_ViewServices_Tap,
                                    Models.ApplicationMessages.Help_Sercives_ViewServices_Title_Show
                                }
                            }
                        },
                        LinkToVideo = "https://www.youtube.com/embed/y4XJRpv7eSE"
                    },
                    new Models.HelpSubCategory
                    {
                        SubCategoryDescription = Models.ApplicationMessages.Help_Sercives_AddNewService,
                        Details = new ObservableCollection<Models.SubCategoryItem>
                        {
                            new Models.SubCategoryItem
                            {
                                // Six steps: the three shared opening steps, then tap, insert
                                // details and save. The tap step uses a services-specific key, not
                                // the shared floating-button text.
                                Summary = Models.ApplicationMessages.Help_Sercives_AddNewService_Title,
                                Bullets = new ObservableCollection<string>
                                {
                                    Models.ApplicationMessages.Help_Open_Side_Menu,
                                    Models.ApplicationMessages.Help_Sercives_ViewServices_Tap,
                                    Models.ApplicationMessages.Help_Sercives_ViewServices_Title_Show,
                                    Models.ApplicationMessages.Help_Sercives_AddNewService_Title_Tap,
                                    Models.ApplicationMessages.Help_Sercives_AddNewService_Title_Tap_InserServiceDetails,
                                    Models.ApplicationMessages.Help_Sercives_AddNewService_Title_Tap_InserServiceDetails_Save
                                }
                            }
                        },
                        LinkToVideo = "https://www.youtube.com/embed/9xPgGnB4EEg"
                    },
                    new Models.HelpSubCategory
                    {
                        SubCategoryDescription = Models.ApplicationMessages.Help_Sercives_EditService,
                        Details = new ObservableCollection<Models.SubCategoryItem>
                        {
                            new Models.SubCategoryItem
                            {
                                // Six steps. The fourth bullet, EditService_Select, is also the
                                // fourth step of the delete topic below, so its wording serves
                                // both.
                                Summary = Models.ApplicationMessages.Help_Sercives_EditService_Title,
                                Bullets = new ObservableCollection<string>
                                {
                                    Models.ApplicationMessages.Help_Open_Side_Menu,
                                    Models.ApplicationMessages.Help_Sercives_ViewServices_Tap,
                                    Models.ApplicationMessages.Help_Sercives_ViewServices_Title_Show,
                                    Models.ApplicationMessages.Help_Sercives_EditService_Select,
                                    Models.ApplicationMessages.Help_Sercives_EditService_Title_Edit,
                                    Models.ApplicationMessages.Help_Sercives_EditService_Title_Edit_Save
                                }
                            }
                        },
                        LinkToVideo = "https://www.youtube.com/embed/YOJKUBePyN8"
                    },
                    new Models.HelpSubCategory
                    {
                        SubCategoryDescription = Models.ApplicationMessages.Help_Sercives_DeleteService,
                        Details = new ObservableCollection<Models.SubCategoryItem>
                        {
                            new Models.SubCategoryItem
                            {
                                // Deleting reuses the three opening steps and the edit topic's
                                // select step, then opens the service and deletes it. Only the
                                // last two bullets are specific to deletion.
                                Summary = Models.ApplicationMessages.Help_Sercives_DeleteService_Title,
                                Bullets = new ObservableCollection<string>
                                {
                                    Models.ApplicationMessages.Help_Open_Side_Menu,
                                    Models.ApplicationMessages.Help_Sercives_ViewServices_Tap,
                                    Models.ApplicationMessages.Help_Sercives_ViewServices_Title_Show,
                                    Models.ApplicationMessages.Help_Sercives_EditService_Select,
                                    Models.ApplicationMessages.Help_Sercives_DeleteService_Title_Open,
                                    Models.ApplicationMessages.Help_Sercives_DeleteService_Title_Open_Delete
                                }
                            }
                        },
                        LinkToVideo = "https://www.youtube.com/embed/Zf7KM9Z2r_Y"
                    }
                }
            };
        }

        /// <summary>
        /// Builds the messages section with three topics: view, send and delete. Each block starts
        /// with the side menu and the messages tap key. Two blocks end with a bullet borrowed from
        /// the account section about the SMS service not being available.
        /// </summary>
        private Models.HelpCategory GenerateMessagessSection()
        {
            // The heading key is Help_SMSMessages; the topic keys below keep the Viev spelling as
            // it stands.
            return new Models.HelpCategory
            {
                Description = Models.ApplicationMessages.Help_SMSMessages, 
                
                SubCategories = new ObservableCollection<Models.HelpSubCategory>
                {
                    new Models.HelpSubCategory
                    {
                        // One block describing the messages list and its message types.
                        SubCategoryDescription = Models.ApplicationMessages.Help_SMSMessages_VievMessages,
                        Details = new ObservableCollection<Models.SubCategoryItem>
                        {
                            new Models.SubCategoryItem
                            {
                                // Six bullets. The last is the account section's
                                // NoServiceAvailable key, so this topic and the account topics
                                // always show the same text for that case.
                                Summary = Models.ApplicationMessages.Help_SMSMessages_VievMessages_Title,
                                Bullets = new ObservableCollection<string>
                                {
                                    Models.ApplicationMessages.Help_Open_Side_Menu,
                                    Models.ApplicationMessages.Help_SMSMessages_VievMessages_Tap,
                                    Models.ApplicationMessages.Help_SMSMessages_VievMessages_Title_Show,
                                    Models.ApplicationMessages.Help_SMSMessages_VievMessages_Title_Show_MessagesType,
                                    Models.ApplicationMessages.Help_SMSMessages_VievMessages_Title_Show_MessagesType_Description,
                                    Models.ApplicationMessages.Help_Account_DownloadSMSVersion_InstallSMSService_Tap_Confirmation_Download_Delete_InstallComplete_NoServiceAvailable
                                }
                            }
                        },
                        LinkToVideo = "https://www.youtube.com/embed/9lbtMqz1AOI"
                    },
                    new Models.HelpSubCategory
                    {
                        SubCategoryDescription = Models.ApplicationMessages.Help_SMSMessages_SendMessage,
                        Details = new ObservableCollection<Models.SubCategoryItem>
                        {
                            new Models.SubCategoryItem
                            {
                                // Ten steps, the longest in this section. A service-warning bullet
                                // sits between tapping the messages entry and the list being
                                // shown. Steps then go from select to send, to the default editor
                                // opening, to sending and returning, to deleting the message on
                                // return. The last bullet is the shared NoServiceAvailable text.
                                Summary = Models.ApplicationMessages.Help_SMSMessages_SendMessage_Title,
                                Bullets = new ObservableCollection<string>
                                {
                                    Models.ApplicationMessages.Help_Open_Side_Menu,
                                    Models.ApplicationMessages.Help_SMSMessages_VievMessages_Tap,                                    
                                    Models.ApplicationMessages.Help_SMSMessages_SendMessage_Title_ServiceWarning,
                                    Models.ApplicationMessages.Help_SMSMessages_VievMessages_Title_Show,
                                    Models.ApplicationMessages.Help_SMSMessages_SendMessage_Title_Select,
                                    Models.ApplicationMessages.Help_SMSMessages_SendMessage_Title_Select_Send,                                    
                                    Models.ApplicationMessages.Help_SMSMessages_SendMessage_Title_Select_Send_DefaultEditorOpens,
                                    Models.ApplicationMessages.Help_SMSMessages_SendMessage_Title_Select_Send_DefaultEditorOpens_SendAndReturn,
                                    Models.ApplicationMessages.Help_SMSMessages_SendMessage_Title_Select_Send_DefaultEditorOpens_SendAndReturn_DeleteMessageOnReturn,
                                    Models.ApplicationMessages.Help_Account_DownloadSMSVersion_InstallSMSService_Tap_Confirmation_Download_Delete_InstallComplete_NoServiceAvailable
                                }
                            }
                        },
                        LinkToVideo = "https://www.youtube.com/embed/MmL3krMMn6k"
                    },
                    new Models.HelpSubCategory
                    {
                        SubCategoryDescription = Models.ApplicationMessages.Help_SMSMessages_DeleteMessage,
                        Details = new ObservableCollection<Models.SubCategoryItem>
                        {
                            new Models.SubCategoryItem
                            {
                                // Five steps. Selecting a message reuses SendMessage_Title_Select,
                                // so sending and deleting start from the same selection wording.
                                Summary = Models.ApplicationMessages.Help_SMSMessages_DeleteMessage_Title,
                                Bullets = new ObservableCollection<string>
                                {
                                    Models.ApplicationMessages.Help_Open_Side_Menu,
                                    Models.ApplicationMessages.Help_SMSMessages_VievMessages_Tap,                                    
                                    Models.ApplicationMessages.Help_SMSMessages_VievMessages_Title_Show,
                                    Models.ApplicationMessages.Help_SMSMessages_SendMessage_Title_Select,
                                    Models.ApplicationMessages.Help_SMSMessages_DeleteMessage_Title_Delete
                                }
                            }
                        },
                        LinkToVideo = "https://www.youtube.com/embed/g6nSfNkrxYY"
                    }
                }
            };
        }

        /// <summary>
        /// Builds the company data section with four topics: view, add, edit and switch active
        /// company. Every block opens with the side menu and the same ViewCompanies tap key. Bullet
        /// keys extend their parent key name step by step.
        /// </summary>
        private Models.HelpCategory GenerateCompanyDataSection()
        {
            // The heading comes from Help_CompanyData; the video links are fixed strings shared
            // across languages.
            return new Models.HelpCategory
            {
                Description = Models.ApplicationMessages.Help_CompanyData, 
                
                SubCategories = new ObservableCollection<Models.HelpSubCategory>
                {
                    new Models.HelpSubCategory
                    {
                        // One block of four steps, the last about swiping on the company list.
                        SubCategoryDescription = Models.ApplicationMessages.Help_CompanyData_ViewCompanies,
                        Details = new ObservableCollection<Models.SubCategoryItem>
                        {
                            new Models.SubCategoryItem
                            {
                                // The ViewCompanies_Title_Tap key in the second bullet is reused
                                // as the second step of every other company topic.
                                Summary = Models.ApplicationMessages.Help_CompanyData_ViewCompanies_Title,
                                Bullets = new ObservableCollection<string>
                                {
                                    Models.ApplicationMessages.Help_Open_Side_Menu,
                                    Models.ApplicationMessages.Help_CompanyData_ViewCompanies_Title_Tap,
                                    Models.ApplicationMessages.Help_CompanyData_ViewCompanies_Title_Tap_Show,
                                    Models.ApplicationMessages.Help_CompanyData_ViewCompanies_Title_Tap_Show_Swipe
                                }
                            }
                        },
                        LinkToVideo = "https://www.youtube.com/embed/z947VIYMZmw"
                    },
                    new Models.HelpSubCategory
                    {
                        SubCategoryDescription = Models.ApplicationMessages.Help_CompanyData_AddNewCompany,
                        Details = new ObservableCollection<Models.SubCategoryItem>
                        {
                            new Models.SubCategoryItem
                            {
                                // Six steps. The third bullet joins the shared floating-button
                                // text with the add-company tap text. The next two describe
                                // entering details, with an invite code as an alternative,
                                // followed by save.
                                Summary = Models.ApplicationMessages.Help_CompanyData_AddNewCompany_Title,
                                Bullets = new ObservableCollection<string>
                                {
                                    Models.ApplicationMessages.Help_Open_Side_Menu,
                                    Models.ApplicationMessages.Help_CompanyData_ViewCompanies_Title_Tap,
                                    Models.ApplicationMessages.Help_Floating_Button_Tap+Models.ApplicationMessages.Help_CompanyData_AddNewCompany_Title_Tap,
                                    Models.ApplicationMessages.Help_CompanyData_AddNewCompany_Title_Tap_EnterDetails,
                                    Models.ApplicationMessages.Help_CompanyData_AddNewCompany_Title_Tap_EnterDetails_OrInviteCode,
                                    Models.ApplicationMessages.Help_CompanyData_AddNewCompany_Title_Tap_EnterDetails_OrInviteCode_Save
                                }
                            }
                        },
                        LinkToVideo = "https://www.youtube.com/embed/oAKpOga0pXc"
                    },
                    new Models.HelpSubCategory
                    {
                        SubCategoryDescription = Models.ApplicationMessages.Help_CompanyData_EditCompany,
                        Details = new ObservableCollection<Models.SubCategoryItem>
                        {
                            new Models.SubCategoryItem
                            {
                                // Five steps: select a company, update, save. Each key name
                                // extends the previous one.
                                Summary = Models.ApplicationMessages.Help_CompanyData_EditCompany_Title,
                                Bullets = new ObservableCollection<string>
                                {
                                    Models.ApplicationMessages.Help_Open_Side_Menu,
                                    Models.ApplicationMessages.Help_CompanyData_ViewCompanies_Title_Tap,
                                    Models.ApplicationMessages.Help_CompanyData_EditCompany_Title_SelectCompany,
                                    Models.ApplicationMessages.Help_CompanyData_EditCompany_Title_SelectCompany_Update,
                                    Models.ApplicationMessages.Help_CompanyData_EditCompany_Title_SelectCompany_Update_Save
                                }
                            }
                        },
                        LinkToVideo = "https://www.youtube.com/embed/qSp7Bo0jkH8"
                    },
                    new Models.HelpSubCategory
                    {
                        SubCategoryDescription = Models.ApplicationMessages.Help_CompanyData_SwitchActiveCompany,
                        Details = new ObservableCollection<Models.SubCategoryItem>
                        {
                            new Models.SubCategoryItem
                            {
                                // Five steps with the same shape as editing, ending in a switch
                                // tap and a save step.
                                Summary = Models.ApplicationMessages.Help_CompanyData_SwitchActiveCompany_Title,
                                Bullets = new ObservableCollection<string>
                                {
                                    Models.ApplicationMessages.Help_Open_Side_Menu,
                                    Models.ApplicationMessages.Help_CompanyData_ViewCompanies_Title_Tap,
                                    Models.ApplicationMessages.Help_CompanyData_SwitchActiveCompany_Title_SelectCompany,
                                    Models.ApplicationMessages.Help_CompanyData_SwitchActiveCompany_Title_SelectCompany_SwitchTap,
                                    Models.ApplicationMessages.Help_CompanyData_SwitchActiveCompany_Title_SelectCompany_SwitchTap_Save
                                }
                            }
                        },
                        LinkToVideo = "https://www.youtube.com/embed/5n1UjUCN8tA"
                    }
                }
            };
        }

        /// <summary>
        /// Builds the account section with eight topics. Every block opens with the side menu and
        /// Help_Account_MyAccount_Tap. Several keys here are reused by the messages section, and
        /// one summary comes from a screen message rather than a help message.
        /// </summary>
        private Models.HelpCategory GenerateMyAccountSection()
        {
            // The heading is Help_Account. The topics below include SMS service setup, message
            // format, account details, language, signing out and deleting the account.
            return new Models.HelpCategory
            {
                Description = Models.ApplicationMessages.Help_Account, 
                
                SubCategories = new ObservableCollection<Models.HelpSubCategory>
                {
                    new Models.HelpSubCategory
                    {
                        // One block of eight steps about installing the SMS service.
                        SubCategoryDescription = Models.ApplicationMessages.Help_Account_DownloadSMSVersion,
                        Details = new ObservableCollection<Models.SubCategoryItem>
                        {
                            new Models.SubCategoryItem
                            {
                                // Eight steps, each key extending the previous name. The final
                                // NoServiceAvailable key is also the last bullet of the messages
                                // section's view and send topics, so editing it changes three
                                // topics at once.
                                Summary = Models.ApplicationMessages.Help_Account_DownloadSMSVersion_InstallSMSService_Title,
                                Bullets = new ObservableCollection<string>
                                {
                                    Models.ApplicationMessages.Help_Open_Side_Menu,
                                    Models.ApplicationMessages.Help_Account_MyAccount_Tap,
                                    Models.ApplicationMessages.Help_Account_DownloadSMSVersion_InstallSMSService_Tap,
                                    Models.ApplicationMessages.Help_Account_DownloadSMSVersion_InstallSMSService_Tap_Confirmation,
                                    Models.ApplicationMessages.Help_Account_DownloadSMSVersion_InstallSMSService_Tap_Confirmation_Download,
                                    Models.ApplicationMessages.Help_Account_DownloadSMSVersion_InstallSMSService_Tap_Confirmation_Download_Delete,
                                    Models.ApplicationMessages.Help_Account_DownloadSMSVersion_InstallSMSService_Tap_Confirmation_Download_Delete_InstallComplete,
                                    Models.ApplicationMessages.Help_Account_DownloadSMSVersion_InstallSMSService_Tap_Confirmation_Download_Delete_InstallComplete_NoServiceAvailable
                                }
                            }
                        },
                        LinkToVideo = "https://www.youtube.com/embed/ZGHonSH5ekQ"
                    },
                    new Models.HelpSubCategory
                    {
                        SubCategoryDescription = Models.ApplicationMessages.Help_Account_StartSMSService,
                        Details = new ObservableCollection<Models.SubCategoryItem>
                        {
                            new Models.SubCategoryItem
                            {
                                // Two blocks. The first starts the service in seven steps: it
                                // reuses the install tap key, then confirmation, an SMS-required
                                // step, service started, and the shared NoServiceAvailable bullet.
                                // The second block covers the roaming setting in four steps under
                                // a roaming summary.
                                Summary = Models.ApplicationMessages.Help_Account_StartSMSService_StartService_Title,
                                Bullets = new ObservableCollection<string>
                                {
                                    Models.ApplicationMessages.Help_Open_Side_Menu,
                                    Models.ApplicationMessages.Help_Account_MyAccount_Tap,
                                    Models.ApplicationMessages.Help_Account_DownloadSMSVersion_InstallSMSService_Tap,
                                    Models.ApplicationMessages.Help_Account_StartSMSService_StartService_Confirmation,
                                    Models.ApplicationMessages.Help_Account_StartSMSService_StartService_Confirmation_SMSRequired,
                                    Models.ApplicationMessages.Help_Account_StartSMSService_StartService_Confirmation_SMSRequired_ServiceStarted,
                                    Models.ApplicationMessages.Help_Account_DownloadSMSVersion_InstallSMSService_Tap_Confirmation_Download_Delete_InstallComplete_NoServiceAvailable
                                }
                            },
                            new Models.SubCategoryItem
                            {
                                Summary = Models.ApplicationMessages.Help_Account_DownloadSMSVersion_RoamingTitle,
                                Bullets = new ObservableCollection<string>
                                {
                                    Models.ApplicationMessages.Help_Open_Side_Menu,
                                    Models.ApplicationMessages.Help_Account_MyAccount_Tap,
                                    Models.ApplicationMessages.Help_Account_DownloadSMSVersion_RoamingTap,
                                    Models.ApplicationMessages.Help_Account_DownloadSMSVersion_RoamingTap_Description
                                }
                            }
                        },
                        LinkToVideo = "https://www.youtube.com/embed/sU9A4Dz7CxE"
                    },
                    new Models.HelpSubCategory
                    {
                        SubCategoryDescription = Models.ApplicationMessages.Help_Account_ViewSMSMessageFormat,
                        Details = new ObservableCollection<Models.SubCategoryItem>
                        {
                            new Models.SubCategoryItem
                            {
                                // Five steps ending with a description bullet; these same five
                                // keys open the edit-format topic below.
                                Summary = Models.ApplicationMessages.Help_Account_ViewSMSMessageFormat_Title,
                                Bullets = new ObservableCollection<string>
                                {
                                    Models.ApplicationMessages.Help_Open_Side_Menu,
                                    Models.ApplicationMessages.Help_Account_MyAccount_Tap,
                                    Models.ApplicationMessages.Help_Account_ViewSMSMessageFormat_Tap,
                                    Models.ApplicationMessages.Help_Account_ViewSMSMessageFormat_Tap_Shown,
                                    Models.ApplicationMessages.Help_Account_ViewSMSMessageFormat_Tap_Shown_Description
                                }
                            }
                        },
                        LinkToVideo = "https://www.youtube.com/embed/yGlTugKXrsw"
                    },
                    new Models.HelpSubCategory
                    {
                        SubCategoryDescription = Models.ApplicationMessages.Help_Account_EditSMSMessageFormat,
                        Details = new ObservableCollection<Models.SubCategoryItem>
                        {
                            new Models.SubCategoryItem
                            {
                                // The only Summary in the tree set to a string literal rather than
                                // an ApplicationMessages property. The first five bullets repeat
                                // the view-format block, then five more cover the edit screen,
                                // adding special fields, a warning, and saving or restoring the
                                // default template.
                                Summary = "",
                                Bullets = new ObservableCollection<string>
                                {
                                    Models.ApplicationMessages.Help_Open_Side_Menu,
                                    Models.ApplicationMessages.Help_Account_MyAccount_Tap,
                                    Models.ApplicationMessages.Help_Account_ViewSMSMessageFormat_Tap,
                                    Models.ApplicationMessages.Help_Account_ViewSMSMessageFormat_Tap_Shown,
                                    Models.ApplicationMessages.Help_Account_ViewSMSMessageFormat_Tap_Shown_Description,
                                    Models.ApplicationMessages.Help_Account_ViewSMSMessageFormat_Tap_Shown_EditFormat,
                                    Models.ApplicationMessages.Help_Account_ViewSMSMessageFormat_Tap_Shown_EditFormat_EditScreen,
                                    Models.ApplicationMessages.Help_Account_ViewSMSMessageFormat_Tap_Shown_EditFormat_EditScreen_AddSpecialFields,                                    
                                    Models.ApplicationMessages.Help_Account_ViewSMSMessageFormat_Tap_Shown_EditFormat_EditScreen_AddSpecialFields_Warning,
                                    Models.ApplicationMessages.Help_Account_ViewSMSMessageFormat_Tap_Shown_EditFormat_EditScreen_AddSpecialFields_Warning_SaveTemplate_RestoreDefaultTemplate
                                }
                            }
                        },
                        LinkToVideo = "https://www.youtube.com/embed/IRNPE5LLD9Y"
                    },
                    new Models.HelpSubCategory
                    {
                        SubCategoryDescription = Models.ApplicationMessages.Help_Account_EditAccountDetails,
                        Details = new ObservableCollection<Models.SubCategoryItem>
                        {
                            new Models.SubCategoryItem
                            {
                                // Five steps: tap, edit data, save. The keys extend
                                // Help_Account_EditAccountDetails_Title.
                                Summary = Models.ApplicationMessages.Help_Account_EditAccountDetails_Title,
                                Bullets = new ObservableCollection<string>
                                {
                                    Models.ApplicationMessages.Help_Open_Side_Menu,
                                    Models.ApplicationMessages.Help_Account_MyAccount_Tap,
                                    Models.ApplicationMessages.Help_Account_EditAccountDetails_Title_Tap,
                                    Models.ApplicationMessages.Help_Account_EditAccountDetails_Title_Tap_EditData,
                                    Models.ApplicationMessages.Help_Account_EditAccountDetails_Title_Tap_EditData_Save
                                }
                            }
                        },
                        LinkToVideo = "https://www.youtube.com/embed/GyBd-VJYd80"
                    },
                    new Models.HelpSubCategory
                    {
                        SubCategoryDescription = Models.ApplicationMessages.Help_Account_ChangeLanguage,
                        Details = new ObservableCollection<Models.SubCategoryItem>
                        {
                            new Models.SubCategoryItem
                            {
                                // Five steps; the final bullet describes the result after a
                                // language is chosen.
                                Summary = Models.ApplicationMessages.Help_Account_ChangeLanguage_Title,
                                Bullets = new ObservableCollection<string>
                                {
                                    Models.ApplicationMessages.Help_Open_Side_Menu,
                                    Models.ApplicationMessages.Help_Account_MyAccount_Tap,
                                    Models.ApplicationMessages.Help_Account_ChangeLanguage_Title_Tap,
                                    Models.ApplicationMessages.Help_Account_ChangeLanguage_Title_Tap_SelectLanguage,
                                    Models.ApplicationMessages.Help_Account_ChangeLanguage_Title_Tap_SelectLanguage_Loaded
                                }
                            }
                        },
                        LinkToVideo = "https://www.youtube.com/embed/U39zf7DGsWQ"
                    },
                    new Models.HelpSubCategory
                    {
                        SubCategoryDescription = Models.ApplicationMessages.Help_Account_Disconect,
                        Details = new ObservableCollection<Models.SubCategoryItem>
                        {
                            new Models.SubCategoryItem
                            {
                                // The summary here uses Screen_MyAccount_Sign_Out, a key shared
                                // with the account screen, so this heading changes whenever that
                                // screen's sign-out text does. Four steps follow: menu, account,
                                // tap, disconnect.
                                Summary = Models.ApplicationMessages.Screen_MyAccount_Sign_Out,
                                Bullets = new ObservableCollection<string>
                                {
                                    Models.ApplicationMessages.Help_Open_Side_Menu,
                                    Models.ApplicationMessages.Help_Account_MyAccount_Tap,
                                    Models.ApplicationMessages.Help_Account_Disconect_Tap,
                                    Models.ApplicationMessages.Help_Account_Disconect_Tap_Disconnect
                                }
                            }
                        },
                        LinkToVideo = "https://www.youtube.com/embed/bD6ujzFSovI"
                    },
                    new Models.HelpSubCategory
                    {
                        SubCategoryDescription = Models.ApplicationMessages.Help_Account_DeleteAccount,
                        Details = new ObservableCollection<Models.SubCategoryItem>
                        {
                            new Models.SubCategoryItem
                            {
                                // Five steps ending with a confirm step and a completion bullet,
                                // the same confirm-then-done pattern used for other deletions.
                                Summary = Models.ApplicationMessages.Help_Account_DeleteAccount_Title,
                                Bullets = new ObservableCollection<string>
                                {
                                    Models.ApplicationMessages.Help_Open_Side_Menu,
                                    Models.ApplicationMessages.Help_Account_MyAccount_Tap,
                                    Models.ApplicationMessages.Help_Account_DeleteAccount_Title_Tap,
                                    Models.ApplicationMessages.Help_Account_DeleteAccount_Title_Tap_Confirm,
                                    Models.ApplicationMessages.Help_Account_DeleteAccount_Title_Tap_Confirm_Complete
                                }
                            }
                        },
                        LinkToVideo = "https://www.youtube.com/embed/edXWj8sh4Uc"
                    }
                }
            };
        }

        /// <summary>
        /// Builds the licenses section under the Help_Subscription heading with three topics: view,
        /// extend and buy. The buy topic opens with a descriptive block that has no navigation
        /// steps. It then reuses the extend topic's tap and buy keys, so those two flows share
        /// wording.
        /// </summary>
        private Models.HelpCategory GenerateLicensesSection()
        {
            // Unlike the other sections, the method name says licenses while all keys use the
            // Subscription prefix; both refer to this one category.
            return new Models.HelpCategory
            {
                Description = Models.ApplicationMessages.Help_Subscription, 
                
                SubCategories = new ObservableCollection<Models.HelpSubCategory>
                {
                    new Models.HelpSubCategory
                    {
                        // One block of six steps about active licenses, ending with trial-license
                        // details and their expiry.
                        SubCategoryDescription = Models.ApplicationMessages.Help_Subscription_ViewSubscriptions,
                        Details = new ObservableCollection<Models.SubCategoryItem>
                        {
                            new Models.SubCategoryItem
                            {
                                // Six bullets: the shared menu step, a tap, then four explanatory
                                // bullets about license details and the trial license rather than
                                // actions.
                                Summary = Models.ApplicationMessages.Help_Subscription_ViewSubscriptions_ViewActiveLicenses,
                                Bullets = new ObservableCollection<string>
                                {
                                    Models.ApplicationMessages.Help_Open_Side_Menu,
                                    Models.ApplicationMessages.Help_Subscription_ViewSubscriptions_ViewActiveLicenses_Tap,
                                    Models.ApplicationMessages.Help_Subscription_ViewSubscriptions_ViewActiveLicenses_LicenseDetails,
                                    Models.ApplicationMessages.Help_Subscription_ViewSubscriptions_ViewActiveLicenses_LicenseDetails_Explained,
                                    Models.ApplicationMessages.Help_Subscription_ViewSubscriptions_ViewActiveLicenses_LicenseDetails_Explained_TrialLicense,
                                    Models.ApplicationMessages.Help_Subscription_ViewSubscriptions_ViewActiveLicenses_LicenseDetails_Explained_TrialLicense_Expires
                                }
                            }                            
                        },
                        LinkToVideo = "https://www.youtube.com/embed/lAyX8hpQ_1c"
                    },
                    new Models.HelpSubCategory
                    {
                        SubCategoryDescription = Models.ApplicationMessages.Help_Subscription_ExtendCurrentSubscription,
                        Details = new ObservableCollection<Models.SubCategoryItem>
                        {
                            new Models.SubCategoryItem
                            {
                                // Eight steps. An early bullet covers trial licenses that cannot
                                // be extended, before choosing parameters and the number of
                                // months. The last two bullets, tap buy and complete after
                                // payment, are reused by the buy-new topic.
                                Summary = Models.ApplicationMessages.Help_Subscription_ExtendCurrentSubscription_ExtendSubscription,
                                Bullets = new ObservableCollection<string>
                                {
                                    Models.ApplicationMessages.Help_Open_Side_Menu,
                                    Models.ApplicationMessages.Help_Subscription_ExtendCurrentSubscription_ExtendSubscription_Tap,
                                    Models.ApplicationMessages.Help_Subscription_ExtendCurrentSubscription_ExtendSubscription_Tap_ExtendCurrentLicense,
                                    Models.ApplicationMessages.Help_Subscription_ExtendCurrentSubscription_ExtendSubscription_Tap_ExtendCurrentLicense_UnableToExtendTrialLicenses,
                                    Models.ApplicationMessages.Help_Subscription_ExtendCurrentSubscription_ExtendSubscription_Tap_ExtendCurrentLicense_SelectLicenseParameters,
                                    Models.ApplicationMessages.Help_Subscription_ExtendCurrentSubscription_ExtendSubscription_Tap_ExtendCurrentLicense_SelectLicenseParameters_SelectNumberOfMonth,
                                    Models.ApplicationMessages.Help_Subscription_ExtendCurrentSubscription_ExtendSubscription_Tap_ExtendCurrentLicense_TapBuy,
                                    Models.ApplicationMessages.Help_Subscription_ExtendCurrentSubscription_ExtendSubscription_Tap_ExtendCurrentLicense_TapBuy_CompleteAfterPayment
                                }
                            }
                        },
                        LinkToVideo = "https://www.youtube.com/embed/yd157xK65iY"
                    },
                    new Models.HelpSubCategory
                    {
                        SubCategoryDescription = Models.ApplicationMessages.Help_Subscription_BuyNewSubscription,
                        Details = new ObservableCollection<Models.SubCategoryItem>
                        {
                            new Models.SubCategoryItem
                            {
                                // The first block lists license types with four description
                                // bullets and no side menu step, since it explains rather than
                                // navigates. The second block's second step reuses the extend tap
                                // key, and its last two steps reuse the extend buy and payment
                                // keys.
                                Summary = Models.ApplicationMessages.Help_Subscription_BuyNewSubscription_LicenseTypes,
                                Bullets = new ObservableCollection<string>
                                {
                                    Models.ApplicationMessages.Help_Subscription_BuyNewSubscription_LicenseTypes_Description,
                                    Models.ApplicationMessages.Help_Subscription_BuyNewSubscription_LicenseTypes_Description_SingleUser,
                                    Models.ApplicationMessages.Help_Subscription_BuyNewSubscription_LicenseTypes_Description_Company,
                                    Models.ApplicationMessages.Help_Subscription_BuyNewSubscription_LicenseTypes_Description_Corporate
                                }
                            },
                            new Models.SubCategoryItem
                            {
                                Summary =  Models.ApplicationMessages.Help_Subscription_BuyNewSubscription_Title,
                                Bullets = new ObservableCollection<string>
                                {
                                    Models.ApplicationMessages.Help_Open_Side_Menu,
                                    Models.ApplicationMessages.Help_Subscription_ExtendCurrentSubscription_ExtendSubscription_Tap,
                                    Models.ApplicationMessages.Help_Subscription_BuyNewSubscription_Tap_BuyNewLicense,
                                    Models.ApplicationMessages.Help_Subscription_BuyNewSubscription_Tap_BuyNewLicense_LicenseType,
                                    Models.ApplicationMessages.Help_Subscription_BuyNewSubscription_Tap_BuyNewLicense_LicenseType_Configure,
                                    Models.ApplicationMessages.Help_Subscription_ExtendCurrentSubscription_ExtendSubscription_Tap_ExtendCurrentLicense_TapBuy,
                                    Models.ApplicationMessages.Help_Subscription_ExtendCurrentSubscription_ExtendSubscription_Tap_ExtendCurrentLicense_TapBuy_CompleteAfterPayment
                                }
                            }
                        },
                        LinkToVideo = "https://www.youtube.com/embed/lr-wdFIm3ME"
                    }
                }
            };
        }        
    }
}
