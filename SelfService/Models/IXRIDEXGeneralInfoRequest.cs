/*
 * Id-only reference reused for requests, places, requester types, liquidation modes, firm origins
 * and companies across these payloads.
 */
namespace SelfService.Models
{
    public class IXRIDEXGeneralInfoRequest
    {
        public string id { get; set; }
    }
}
