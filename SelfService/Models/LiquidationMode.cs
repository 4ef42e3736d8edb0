/*
 * Plain record for a liquidation mode option with code, description and id.
 */
namespace SelfService.Models
{
    public class LiquidationMode
    {
        public string code { get; set; }
        public string description { get; set; }
        public string id { get; set; }
    }
}
