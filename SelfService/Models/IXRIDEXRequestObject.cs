/*
 * Builds the request-details step payload from seven kinds of form model. Each constructor copies
 * the form's request type and subtype, deposit and response channels, office and resolution
 * competence into an IXRIDEXRequest, then sets currentTaskName to "detaliiCerere" and a flow name
 * chosen by the form kind. The constructors differ in whether they fill publicMeeting and
 * optionsCcfil; whatever they skip keeps its default. The parameterless constructor leaves every
 * property null.
 */
using SelfService.Services;

namespace SelfService.Models
{
    public class IXRIDEXRequestObject
    {
        /// <summary>
        /// Filled by every constructor except the parameterless one.
        /// </summary>
        public IXRIDEXRequest request { get; set; }
        public string currentTaskName { get; set; }
        public string currentFlowName { get; set; }
        /// <summary>
        /// Leaves request, currentTaskName and currentFlowName null; all three have public setters,
        /// so callers can fill them afterwards.
        /// </summary>
        public IXRIDEXRequestObject()
        {
        }
        /// <summary>
        /// RequestDetails version: sets neither publicMeeting nor optionsCcfil, so publicMeeting
        /// stays false and optionsCcfil null; the form's PublicMeeting property is not read.
        /// OfficeRequest is a plain int, so an unset form value arrives as 0.
        /// </summary>
        public IXRIDEXRequestObject(RequestDetails details)
        {
            // Each form value goes into its own id-only reference, so a null form value gives a
            // null id rather than a null reference object.
            request = new IXRIDEXRequest()
            {
                applicationFormType = new IXRIDEXApplicationFormType()
                {
                    id = details.RequestType,
                },
                applicationFormSubtype = new IXRIDEXApplicationFormSubtype()
                {
                    id = details.RequestSubtype
                },
                communicationChannel = new IXRIDEXCommunicationChannel()
                {
                    id = details.DepositMethod
                },
                requestAnswerList = new List<IXRIDEXRequestAnswerList>
                {
                    new IXRIDEXRequestAnswerList()
                    {
                        // The response channel sits inside the single answer entry, separate from
                        // the deposit channel set on the request.
                        communicationChannel = new IXRIDEXCommunicationChannel()
                        {
                            id = details.ResponseMethod
                        }
                    }
                },
                office = details.OfficeRequest,
                cerCompetencyType = new IXRIDEXCerCompetencyType()
                {
                    id = details.ResolutionCompetence
                }
            };
            // The task name is identical in every constructor; this flow name matches the other
            // RequestDetails payloads.
            currentTaskName = "detaliiCerere";
            currentFlowName = "cerereInmatric";
        }
        /// <summary>
        /// RequestMentionDetails version, the same shape as the RequestDetails one; like
        /// RequestDetails it reads RequestSubtype, while the later forms expose RequestSubType.
        /// </summary>
        public IXRIDEXRequestObject(RequestMentionDetails details)
        {
            request = new IXRIDEXRequest()
            {
                applicationFormType = new IXRIDEXApplicationFormType()
                {
                    id = details.RequestType,
                },
                applicationFormSubtype = new IXRIDEXApplicationFormSubtype()
                {
                    id = details.RequestSubtype
                },
                communicationChannel = new IXRIDEXCommunicationChannel()
                {
                    id = details.DepositMethod
                },
                requestAnswerList = new List<IXRIDEXRequestAnswerList>
                {
                    new IXRIDEXRequestAnswerList()
                    {
                        communicationChannel = new IXRIDEXCommunicationChannel()
                        {
                            id = details.ResponseMethod
                        }
                    }
                },
                office = details.OfficeRequest,
                cerCompetencyType = new IXRIDEXCerCompetencyType()
                {
                    id = details.ResolutionCompetence
                }
            };
            currentTaskName = "detaliiCerere";
            // Flow name matches IXRIDEXApplicantObject(RequestMentionDetails) and
            // IXRIDEXSelectCompany.
            currentFlowName = "cerereMentiune";
        }
        /// <summary>
        /// RequestInfoProvision version: adds optionsCcfil, with IsExempted mapped to scutit and
        /// IsPersonalData to personalCaracter. The other option fields keep their defaults, so
        /// startDate stays DateTime.MinValue and daySituation and historicReport stay 0.
        /// publicMeeting is not set.
        /// </summary>
        public IXRIDEXRequestObject(RequestInfoProvision infoProvision)
        {
            request = new IXRIDEXRequest()
            {
                applicationFormType = new IXRIDEXApplicationFormType()
                {
                    id = infoProvision.RequestType,
                },
                applicationFormSubtype = new IXRIDEXApplicationFormSubtype()
                {
                    id = infoProvision.RequestSubType
                },
                communicationChannel = new IXRIDEXCommunicationChannel()
                {
                    id = infoProvision.DepositMethod
                },
                requestAnswerList = new List<IXRIDEXRequestAnswerList>
                {
                    new IXRIDEXRequestAnswerList()
                    {
                        communicationChannel = new IXRIDEXCommunicationChannel()
                        {
                            id = infoProvision.ResponseMethod
                        }
                    }
                },
                office = infoProvision.OfficeRequest,
                cerCompetencyType = new IXRIDEXCerCompetencyType()
                {
                    id = infoProvision.ResolutionCompetence
                },
                optionsCcfil = new IXRIDEXOptionsCcfil()
                {
                    reason = infoProvision.Reason,
                    scutit = infoProvision.IsExempted,
                    personalCaracter = infoProvision.IsPersonalData
                }
            };
            currentTaskName = "detaliiCerere";
            // Flow name matches IXRIDEXApplicantObject(RequestInfoProvision).
            currentFlowName = "cerereCCFIL";
        }
        /// <summary>
        /// RequestCopiesDocuments version: the same option mapping as RequestInfoProvision and no
        /// publicMeeting; DepositMethod is string? on this form, so a null value becomes a null
        /// channel id.
        /// </summary>
        public IXRIDEXRequestObject(RequestCopiesDocuments details)
        {
            request = new IXRIDEXRequest()
            {
                applicationFormType = new IXRIDEXApplicationFormType()
                {
                    id = details.RequestType,
                },
                applicationFormSubtype = new IXRIDEXApplicationFormSubtype()
                {
                    id = details.RequestSubType
                },
                communicationChannel = new IXRIDEXCommunicationChannel()
                {
                    id = details.DepositMethod
                },
                requestAnswerList = new List<IXRIDEXRequestAnswerList>
                {
                    new IXRIDEXRequestAnswerList()
                    {
                        communicationChannel = new IXRIDEXCommunicationChannel()
                        {
                            id = details.ResponseMethod
                        }
                    }
                },
                office = details.OfficeRequest,
                cerCompetencyType = new IXRIDEXCerCompetencyType()
                {
                    id = details.ResolutionCompetence
                },
                optionsCcfil = new IXRIDEXOptionsCcfil()
                {
                    reason = details.Reason,
                    scutit = details.IsExempted,
                    personalCaracter = details.IsPersonalData
                }
            };
            currentTaskName = "detaliiCerere";
            // Flow name matches IXRIDEXApplicantObject(RequestCopiesDocuments).
            currentFlowName = "cerereCopiiDocumenteCCFIL";
        }
        /// <summary>
        /// RegistrationBeneficial version: copies PublicMeeting but sets no optionsCcfil, so
        /// optionsCcfil stays null.
        /// </summary>
        public IXRIDEXRequestObject(RegistrationBeneficial registrationBeneficial)
        {
            request = new IXRIDEXRequest()
            {
                applicationFormType = new IXRIDEXApplicationFormType()
                {
                    id = registrationBeneficial.RequestType,
                },
                applicationFormSubtype = new IXRIDEXApplicationFormSubtype()
                {
                    id = registrationBeneficial.RequestSubType
                },
                communicationChannel = new IXRIDEXCommunicationChannel()
                {
                    id = registrationBeneficial.DepositMethod
                },
                requestAnswerList = new List<IXRIDEXRequestAnswerList>
                {
                    new IXRIDEXRequestAnswerList()
                    {
                        communicationChannel = new IXRIDEXCommunicationChannel()
                        {
                            id = registrationBeneficial.ResponseMethod
                        }
                    }
                },
                office = registrationBeneficial.OfficeRequest,
                publicMeeting = registrationBeneficial.PublicMeeting,
                cerCompetencyType = new IXRIDEXCerCompetencyType()
                {
                    id = registrationBeneficial.ResolutionCompetence
                }
            };
            currentTaskName = "detaliiCerere";
            // Flow name matches IXRIDEXApplicantObject(RegistrationBeneficial).
            currentFlowName = "cerereInregistrareBR";
        }
        /// <summary>
        /// RBRProvidingInfo version: copies PublicMeeting and the three option values, and turns
        /// the single DaySituationOrHistoricReport string into two 0/1 flags.
        /// </summary>
        public IXRIDEXRequestObject(RBRProvidingInfo details)
        {
            // The two comparisons are exact and case-sensitive: "daySituation" gives daySituation
            // 1 and historicReport 0, "historicReport" gives 0 and 1, and null or any other text
            // gives 0 and 0, so at most one flag is ever 1.
            request = new IXRIDEXRequest()
            {
                applicationFormType = new IXRIDEXApplicationFormType()
                {
                    id = details.RequestType,
                },
                applicationFormSubtype = new IXRIDEXApplicationFormSubtype()
                {
                    id = details.RequestSubType
                },
                communicationChannel = new IXRIDEXCommunicationChannel()
                {
                    id = details.DepositMethod
                },
                requestAnswerList = new List<IXRIDEXRequestAnswerList>
                {
                    new IXRIDEXRequestAnswerList()
                    {
                        communicationChannel = new IXRIDEXCommunicationChannel()
                        {
                            id = details.ResponseMethod
                        }
                    }
                },
                office = details.OfficeRequest,
                publicMeeting = details.PublicMeeting,
                cerCompetencyType = new IXRIDEXCerCompetencyType()
                {
                    id = details.ResolutionCompetence
                },
                optionsCcfil = new IXRIDEXOptionsCcfil()
                {
                    reason = details.Reason,
                    scutit = details.IsExempted,
                    personalCaracter = details.IsPersonalData,
                    daySituation = details.DaySituationOrHistoricReport == "daySituation"?1:0,
                    historicReport = details.DaySituationOrHistoricReport == "historicReport"?1:0
                }
            };
            currentTaskName = "detaliiCerere";
            // Flow name matches IXRIDEXApplicantObject(RBRProvidingInfo).
            currentFlowName = "cerereInfBeneficiariReali";
        }
        /// <summary>
        /// RBRRequestCopyDocument version: copies PublicMeeting but sets no optionsCcfil.
        /// </summary>
        public IXRIDEXRequestObject(RBRRequestCopyDocument details)
        {
            request = new IXRIDEXRequest()
            {
                applicationFormType = new IXRIDEXApplicationFormType()
                {
                    id = details.RequestType,
                },
                applicationFormSubtype = new IXRIDEXApplicationFormSubtype()
                {
                    id = details.RequestSubType
                },
                communicationChannel = new IXRIDEXCommunicationChannel()
                {
                    id = details.DepositMethod
                },
                requestAnswerList = new List<IXRIDEXRequestAnswerList>
                {
                    new IXRIDEXRequestAnswerList()
                    {
                        communicationChannel = new IXRIDEXCommunicationChannel()
                        {
                            id = details.ResponseMethod
                        }
                    }
                },
                office = details.OfficeRequest,
                publicMeeting = details.PublicMeeting,
                cerCompetencyType = new IXRIDEXCerCompetencyType()
                {
                    id = details.ResolutionCompetence
                }
            };
            currentTaskName = "detaliiCerere";
            // This is the flow name the RequestCopiesDocuments constructor uses;
            // IXRIDEXApplicantObject assigns "cerereInfBeneficiariReali" for the same form type.
            currentFlowName = "cerereCopiiDocumenteCCFIL";
        }
    }
}
