namespace MelviTec.Domain.Entities
{
	/// <summary>
	/// The content of stapler.json: staples used since the last reset, and that reset's id.
	/// </summary>
	public class StaplerConfig
	{
		public int Count { get; set; }

		public Guid Reset { get; set; }
	}
}
