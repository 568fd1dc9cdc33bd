// Stand-in for the Plugin.Permissions package: every permission is Granted.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Plugin.Permissions.Abstractions
{
	/// <summary>
	/// A permission the app may ask for.
	/// </summary>
	public enum Permission
	{
		/// <summary>The camera.</summary>
		Camera,
		/// <summary>The photo gallery.</summary>
		Photos,
		/// <summary>Shared storage.</summary>
		Storage
	}

	/// <summary>
	/// The answer to a permission request.
	/// </summary>
	public enum PermissionStatus
	{
		/// <summary>Refused.</summary>
		Denied,
		/// <summary>Allowed.</summary>
		Granted
	}
}

namespace Plugin.Permissions
{
	using Plugin.Permissions.Abstractions;

	/// <summary>
	/// Gives the permissions service.
	/// </summary>
	public static class CrossPermissions
	{
		/// <summary>
		/// The one instance the app uses.
		/// </summary>
		public static PermissionsImplementation Current { get; } = new PermissionsImplementation();
	}

	/// <summary>
	/// Checks and requests permissions; the user always allows.
	/// </summary>
	public class PermissionsImplementation
	{
		/// <summary>The current status of a permission: Granted.</summary>
		public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
		{
			return Task.FromResult(PermissionStatus.Granted);
		}

		/// <summary>Asks for permissions; each is Granted.</summary>
		public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
		{
			return Task.FromResult(permissions.Distinct().ToDictionary(p => p, p => PermissionStatus.Granted));
		}

		/// <summary>Opens the app's settings; there are none to open, so false.</summary>
		public bool OpenAppSettings()
		{
			return false;
		}
	}
}
