using System.Threading.Tasks;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

namespace QuaraTo
{
    /// <summary>
    /// Asks for a permission only when it is not already granted.
    /// </summary>
    public static class PermissionExtensions
    {
        /// <summary>
        /// Returns the permission's status, asking the user first when it is not granted.
        /// </summary>
        public static async Task<PermissionStatus> RequestIfNeeded(Permission permission)
        {
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(permission);
            if (status == PermissionStatus.Granted)
            {
                return status;
            }

            var results = await CrossPermissions.Current.RequestPermissionsAsync(permission);
            return results.TryGetValue(permission, out status) ? status : PermissionStatus.Denied;
        }

        /// <summary>
        /// Opens the app's settings, where the user can grant the permission.
        /// </summary>
        public static Task OpenSettingsApp(Permission permission)
        {
            CrossPermissions.Current.OpenAppSettings();
            return Task.CompletedTask;
        }
    }
}
