/*
 * Builds the general-info step payload from a RequestDetails form and a request id: a request
 * reference plus a registration history carrying the beneficiary value and the liquidation-mode
 * and firm-origin ids. The same request id is placed twice, at the top level and inside
 * registrationHistory.
 */
using SelfService.Services;

namespace SelfService.Models
{
    public class IXRIDEXGeneralInfoObject
    {
        public IXRIDEXGeneralInfoRequest request { get; set; }
        public IXRIDEXGeneralInfoRegistrationHistory registrationHistory { get; set; }
        public string currentTaskName { get; set; }
        public string currentFlowName { get; set; }
        /// <summary>
        /// details must be non-null; LiquidationModeId and FirmOriginId may be null and are then
        /// copied as null ids.
        /// </summary>
        public IXRIDEXGeneralInfoObject(RequestDetails details, string requestId)
        {
            request = new IXRIDEXGeneralInfoRequest()
            {
                id = requestId
            };
            // hasIncorporationDocument is fixed at 0 whatever the form says, while facilities
            // takes IsBeneficiary unchanged, so a form value of 1 gives facilities 1.
            registrationHistory = new IXRIDEXGeneralInfoRegistrationHistory
            {
                facilities = details.IsBeneficiary,
                hasIncorporationDocument = 0,
                request = new IXRIDEXGeneralInfoRequest()
                {
                    id = requestId
                },
                liquidationMode = new IXRIDEXGeneralInfoRequest()
                {
                    id = details.LiquidationModeId
                },
                firmOrigin = new IXRIDEXGeneralInfoRequest()
                {
                    id = details.FirmOriginId
                }
            };
            // The flow name matches the other payloads built from RequestDetails.
            currentTaskName = "informatiiGenerale";
            currentFlowName = "cerereInmatric";
        }
    }
}
