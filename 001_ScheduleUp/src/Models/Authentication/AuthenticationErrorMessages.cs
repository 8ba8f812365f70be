using ScheduleUp.Models.Authentication;

namespace ScheduleUp.Models.Authentication
{
    /// <summary>
    /// Builds the message shown when a sign-up e-mail is already registered.
    /// </summary>
    public class AuthenticationErrorMessages
    {
        public static string EmailInUse(AuthenticationType type)
        {
            switch (type)
            {
                case AuthenticationType.Google:
                case AuthenticationType.Facebook:
                    // The enum name of the provider is put into the format string.
                    return string.Format(ApplicationMessages.Authentication_EmailAssociated, type);
                default:
                    return ApplicationMessages.Authentication_EmailIsUsed;
            }
        }
    }
}
