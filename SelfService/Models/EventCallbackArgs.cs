/*
 * Pairs an optional string Data payload with an integer NrReg value.
 */
namespace SelfService.Models
{
    public class EventCallbackArgs
    {
        public string? Data { get; set; }
        public int NrReg { get; set; }
    }
}
