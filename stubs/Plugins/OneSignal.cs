// Stand-in for the Com.OneSignal package: initialising keeps the app id; no notifications arrive.
namespace Com.OneSignal
{
	/// <summary>
	/// The push notification service.
	/// </summary>
	public class OneSignal
	{
		/// <summary>
		/// The one instance the app uses.
		/// </summary>
		public static OneSignal Current { get; } = new OneSignal();

		/// <summary>
		/// The app id given to the last finished StartInit.
		/// </summary>
		public string AppId { get; private set; }

		/// <summary>
		/// Begins initialisation with the app id.
		/// </summary>
		public Builder StartInit(string appId)
		{
			return new Builder(this, appId);
		}

		/// <summary>
		/// Collects the settings of one initialisation.
		/// </summary>
		public class Builder
		{
			readonly OneSignal owner;
			readonly string appId;

			internal Builder(OneSignal owner, string appId)
			{
				this.owner = owner;
				this.appId = appId;
			}

			/// <summary>
			/// Finishes initialisation and returns the service.
			/// </summary>
			public OneSignal EndInit()
			{
				owner.AppId = appId;
				return owner;
			}
		}
	}
}
