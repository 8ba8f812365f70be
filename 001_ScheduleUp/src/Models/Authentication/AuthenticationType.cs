namespace ScheduleUp.Models.Authentication
{
    public enum AuthenticationType
    {
        Google,
        Facebook,
        EmailPassword
    }
}
