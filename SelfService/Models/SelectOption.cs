/*
 * Pairs an Id with a Name for a single option.
 */
namespace SelfService.Models
{
	public class SelectOption
	{
		public string Id { get; set; }

		public string Name { get; set; }
	}
}
