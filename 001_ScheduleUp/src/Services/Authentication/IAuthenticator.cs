/*
 * Declares callback-based authentication, where results arrive through the supplied delegates;
 * implementers must supply login, logout and silent login.
 */
using ScheduleUp.Models.Authentication;
using System;

namespace ScheduleUp.Services.Authentication
{
    public interface IAuthenticator
    {

        void Login(Action<AuthenticatedUser, string> onLoginComplete, string email = null, string password = null);

        void Logout(Action<bool> OnLogoutComplete);

        void SilentLogin(Action<AuthenticatedUser, string> OnLoginComplete);

        /// <summary>
        /// These default bodies do nothing, so the callback is never invoked unless an implementer
        /// overrides them.
        /// </summary>
        void Register(Action<AuthenticatedUser, string> OnRegisterComplete, AuthenticatedUser user) {}

        void ResetPassword(Action<string> OnResetPasswordComplete, string email) {}

        void DeleteAccount(AuthenticatedUser user, Action<string> OnAccountRemoved) {}
    }
}
