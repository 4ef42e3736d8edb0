/*
 * Pairs a total page count with a printed page count, both starting at zero.
 */
namespace MelviTec.Services.Framework48.Entities
{
    public class PrintCount
    {
        public int TotalPages { get; set; }
        public int PrintedPages { get; set; }
    }
}
