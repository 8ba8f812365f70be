using ScheduleUp.Models;
using System;
using System.Threading.Tasks;

namespace ScheduleUp.ViewModels
{
	public class EditAccountInfoViewModel : ClientBaseViewModel
	{
		private Client _item;

		/// <summary>
		/// The edit form works on a Client copy of the signed-in user's fields; Email is shown but
		/// never written back in UpdateData.
		/// </summary>
		public EditAccountInfoViewModel()
		{
			//Fill the Edit User Model
			_item = new Client();
            _item.FirstName = Connection.CurrentUser.FirstName;
            _item.LastName = Connection.CurrentUser.LastName;
            _item.TelephoneNumber = Connection.CurrentUser.Telephone;
            _item.Email = Connection.CurrentUser.Email;
            _item.Address = Connection.CurrentUser.Address;
            _item.Address2 = Connection.CurrentUser.Address2;

            Title = ApplicationMessages.Screen_MyAccount_EditUser;
        }

        /// <summary>
        /// Update the user profile info
        /// </summary>
        /// <returns>The asynchronous task</returns>
        public async Task UpdateData()
        {

            #region Rollback Info
            //In case of failure, backup the current user to rollback the set data
            Client backupClient = new Client();
            // Email is not backed up because UpdateData never changes it.
            backupClient.FirstName = Connection.CurrentUser.FirstName;
            backupClient.LastName = Connection.CurrentUser.LastName;
            backupClient.TelephoneNumber = Connection.CurrentUser.Telephone;
            backupClient.Address = Connection.CurrentUser.Address;
            backupClient.Address2 = Connection.CurrentUser.Address2;
            string backupDisplayName = Connection.CurrentUser.DisplayName;
            #endregion


            //Put Data in the global environment
            Connection.CurrentUser.FirstName = _item.FirstName;
            Connection.CurrentUser.LastName = _item.LastName;
            // DisplayName is rebuilt from both names, e.g. "Ann" and "Lee" give "Ann Lee"; an
            // empty first name leaves a leading space.
            Connection.CurrentUser.DisplayName = _item.FirstName + " " + _item.LastName;
            Connection.CurrentUser.Telephone = _item.TelephoneNumber;
            Connection.CurrentUser.Address = _item.Address;
            Connection.CurrentUser.Address2 = _item.Address2;

            //Store it in the DataBase
            try
            {
                // CurrentUser is changed before the store call because the store saves that
                // object; the catch restores it on failure.
                await UserStore.UpdateUserProfileInfo(Connection.CurrentUser);

                //If success then it will Refresh the Client detail page after going back 
                //but we need to tell set set it back to null so we can edit again
                SelectedEmployee = null;

            }
            catch(Exception Ex)
            {
                //Backup
                Connection.CurrentUser.FirstName = backupClient.FirstName;
                Connection.CurrentUser.LastName = backupClient.LastName;
                Connection.CurrentUser.DisplayName = backupDisplayName;
                Connection.CurrentUser.Telephone = backupClient.TelephoneNumber;
                Connection.CurrentUser.Address = backupClient.Address;
                Connection.CurrentUser.Address2 = backupClient.Address2;
                // Rethrows after rollback so the caller can report the failure; the user object
                // then matches its state before the call.
                throw Ex;
            }
            
            
        }

        public Client Item
        {
            get => _item;
            set => SetProperty(ref _item, value);
        }


        /// <summary>
        /// Check that all required data have been filled
        /// and that the telephone number is valid
        /// </summary>
        /// <returns>True if no required data is missed, false otherwise</returns>
        public bool Validate()
        {
            return IsValidEntry(Item);
        }


    }
}
