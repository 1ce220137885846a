/*
 * A signed-in player's Facebook profile as plain settable fields, with no logic.
 */
namespace EasySlots.Models
{
	public class FacebookProfile
	{
		public string Id { get; set; }
		public string Name { get; set; }
		public string FirstName { get; set; }
		public string MiddleName { get; set; }
		public string LastName { get; set; }
		public string Link { get; set; }
	}
}
