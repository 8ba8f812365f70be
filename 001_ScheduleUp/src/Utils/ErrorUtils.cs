/*
 * Builds a dictionary with one entry, keyed by the given tag, whose message is prefixed with the
 * current user and company IDs. For example, user 7, company 3 and message "failed" give "U:7 C:3
 * failed".
 */
using ScheduleUp.ViewModels;
using System.Collections.Generic;

namespace ScheduleUp.Utils
{
    public static class ErrorUtils
    {

        public const string CustomErrorMessageTag = "CustomErrorMessage";

        public static Dictionary<string, string> createCustomMessage(string tag, string msg)
        {
            // If reading the connection or the user throws, the exception is swallowed and the
            // message is used without the prefix.
            try {
                var message = "U:" + BaseViewModel.Connection.CurrentUser.ID + " " +
                    "C:" + BaseViewModel.Connection.CurrentUser.MainCompanyID + " " + msg;
                msg = message;
            } catch { }
            

            // A new dictionary is built on every call, so Add never meets a duplicate tag.
            Dictionary<string, string> properties = new Dictionary<string, string>();
            properties.Add(tag, msg);

            return properties;
        }
    }
}
