/*
 * Builds the company-selection step payload for the "cerereMentiune" flow: the selected company's
 * id goes into companyGrid and the request id into request.
 */
using SelfService.Services;
namespace SelfService.Models
{
    public class IXRIDEXSelectCompany
    {
        public IXRIDEXGeneralInfoRequest companyGrid { get; set; }
        public string currentTaskName { get; set; }
        public string currentFlowName { get; set; }
        public IXRIDEXGeneralInfoRequest request { get; set; }

        /// <summary>
        /// companyInfo must be non-null, since its Id is read while the payload is built.
        /// </summary>
        public IXRIDEXSelectCompany(CompanySearchResultItem companyInfo, string requestId)
        {
            currentTaskName = "selectieFirma";
            currentFlowName = "cerereMentiune";
            request = new IXRIDEXGeneralInfoRequest()
            {
                id = requestId
            };
            // The company's Id is stored as its ToString() text, because the reference type holds
            // only a string id.
            companyGrid = new IXRIDEXGeneralInfoRequest()
            {
                id = companyInfo.Id.ToString(),
            };
        }
    }
}
