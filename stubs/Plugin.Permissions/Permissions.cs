// Stand-in for Plugin.Permissions on the stand-in phone: every permission answers Granted unless a
// test sets another answer in CrossPermissions.Current.Answers; a request gets that same answer.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission { Contacts, Sms }

    public enum PermissionStatus { Denied, Granted }
}

namespace Plugin.Permissions
{
    public class CrossPermissions
    {
        public static CrossPermissions Current { get; } = new CrossPermissions();

        public Dictionary<Permission, PermissionStatus> Answers { get; } = new Dictionary<Permission, PermissionStatus>();

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) =>
            Task.FromResult(Answers.TryGetValue(permission, out PermissionStatus status) ? status : PermissionStatus.Granted);

        public async Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var result = new Dictionary<Permission, PermissionStatus>();
            foreach (Permission permission in permissions.Distinct())
                result[permission] = await CheckPermissionStatusAsync(permission);
            return result;
        }
    }
}
