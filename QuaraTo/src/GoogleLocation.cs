/*
 * Mutable latitude and longitude pair kept in public double fields.
 */
namespace QuaraTo
{
	public class GoogleLocation
	{
		public double latitude;
		public double longitude;

		public GoogleLocation ()
		{
		}
	}
}
