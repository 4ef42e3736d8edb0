/*
 * Builds the applicant step payload for seven kinds of form model: each constructor takes a form
 * plus a request id and produces the same nested shape, a request reference, then one applicant
 * history, then a person history, then one address. Only the source model type and currentFlowName
 * differ between constructors; currentTaskName is "solicitant" in all of them. Identifiers are
 * copied as strings into id-only reference objects, and fields the forms do not collect, such as
 * city and street codes, are set to empty strings rather than null. identityDeedHistoryList on the
 * person is never assigned here, so it stays null.
 */
using SelfService.Services;

namespace SelfService.Models
{
    public class IXRIDEXApplicantObject
    {
        /// <summary>
        /// Reference to the request being filled in; only its id is set, taken from the requestId
        /// argument.
        /// </summary>
        public IXRIDEXGeneralInfoRequest request { get; set; }
        /// <summary>
        /// This and currentFlowName are set at the end of every constructor and tell which step and
        /// which flow the payload belongs to.
        /// </summary>
        public string currentTaskName { get; set; }
        public string currentFlowName { get; set; }
        /// <summary>
        /// Every constructor creates this list with exactly one entry; the public setter still lets
        /// callers replace it afterwards.
        /// </summary>
        public List<IXRIDEXApplicantHistoryList> applicantHistoryList { get; set; }

        /// <summary>
        /// Builds the payload from a RequestDetails form. details and details.Person must be
        /// non-null, otherwise the initializer throws NullReferenceException; Country, County,
        /// Locality and RequesterTypeId may be null and are then copied as null ids. The flow name
        /// matches the one IXRIDEXRequestObject, IXRIDEXGeneralInfoObject and IXRIDEXInvoiceObject
        /// use for RequestDetails, so every payload built from one RequestDetails shares that flow.
        /// </summary>
        public IXRIDEXApplicantObject(RequestDetails details, string requestId)
        {
            // The top-level reference carries only the id passed in; nothing here checks that it
            // is non-empty.
            request = new IXRIDEXGeneralInfoRequest()
            {
                id = requestId
            };
            // The single entry is built from the form's one Person, so a form cannot describe more
            // than one applicant through this constructor.
            applicantHistoryList = new List<IXRIDEXApplicantHistoryList>
            {
                new IXRIDEXApplicantHistoryList()
                {
                    // otherPerson is fixed to true and otherRole to the text "alt rol"; neither
                    // comes from details. ApplicantType is copied twice, into applicantType here
                    // and into personHistory.personType, so a form value of 2 yields 2 in both
                    // places, and null stays null in both because both properties are int?.
                    // firstName is taken from Person.OtherNames and lastName from
                    // Person.FamilyName.
                    personApplicantHistory = new IXRIDEXPersonApplicantHistory()
                    {
                    requesterType=new IXRIDEXGeneralInfoRequest()
                    {
                        id = details.RequesterTypeId
                    },
                    applicantType = details.ApplicantType,
                    otherPerson=true,
                    otherRole = "alt rol",
                        personHistory = new IXRIDEXPersonHistory()
                        {
                            firstName = details.Person.OtherNames,
                            lastName = details.Person.FamilyName,
                            personType=details.ApplicantType,
                            addressHistoryList = new List<IXRIDEXAddressHistoryList>
                {
                new IXRIDEXAddressHistoryList
                {
                    // Only the country, county and locality ids come from the form; city,
                    // streetCode and streetCodeMF are empty strings, not null.
                    city = "",
                    country=new IXRIDEXGeneralInfoRequest()
                    {
                    id = details.Country
                    },
                    county=new IXRIDEXGeneralInfoRequest()
                    {
                        id = details.County
                    },
                    locality=new IXRIDEXGeneralInfoRequest()
                    {
                    id = details.Locality
                    },
                    streetCode = "",
                    streetCodeMF = ""
                }
                }
                        }
                    }
                }
            };
            // The task name is identical in every constructor; only the flow name distinguishes
            // the form kind.
            currentTaskName = "solicitant";
            currentFlowName = "cerereInmatric";

        }
        /// <summary>
        /// Same structure and null rules as the RequestDetails constructor, read from a
        /// RequestMentionDetails form; the flow name is the one IXRIDEXRequestObject and
        /// IXRIDEXSelectCompany also use for RequestMentionDetails.
        /// </summary>
        public IXRIDEXApplicantObject(RequestMentionDetails details, string requestId)
        {
            request = new IXRIDEXGeneralInfoRequest()
            {
                id = requestId
            };
            applicantHistoryList = new List<IXRIDEXApplicantHistoryList>
            {
                new IXRIDEXApplicantHistoryList()
                {
                    // Same fixed otherPerson and otherRole values and the same double copy of
                    // ApplicantType as in the RequestDetails constructor.
                    personApplicantHistory = new IXRIDEXPersonApplicantHistory()
                    {
                    requesterType=new IXRIDEXGeneralInfoRequest()
                    {
                        id = details.RequesterTypeId
                    },
                    applicantType = details.ApplicantType,
                    otherPerson=true,
                    otherRole = "alt rol",
                        personHistory = new IXRIDEXPersonHistory()
                        {
                            firstName = details.Person.OtherNames,
                            lastName = details.Person.FamilyName,
                            personType=details.ApplicantType,
                            addressHistoryList = new List<IXRIDEXAddressHistoryList>
                {
                new IXRIDEXAddressHistoryList
                {
                    city = "",
                    country=new IXRIDEXGeneralInfoRequest()
                    {
                    id = details.Country
                    },
                    county=new IXRIDEXGeneralInfoRequest()
                    {
                        id = details.County
                    },
                    locality=new IXRIDEXGeneralInfoRequest()
                    {
                    id = details.Locality
                    },
                    streetCode = "",
                    streetCodeMF = ""
                }
                }
                        }
                    }
                }
            };
            // Flow name matches IXRIDEXRequestObject(RequestMentionDetails).
            currentTaskName = "solicitant";
            currentFlowName = "cerereMentiune";

        }
        /// <summary>
        /// Same structure, read from a RequestInfoProvision form; details.Person must be non-null
        /// because its name fields are read while the list is built.
        /// </summary>
        public IXRIDEXApplicantObject(RequestInfoProvision details, string requestId)
        {
            request = new IXRIDEXGeneralInfoRequest()
            {
                id = requestId
            };
            applicantHistoryList = new List<IXRIDEXApplicantHistoryList>
            {
                new IXRIDEXApplicantHistoryList()
                {
                    personApplicantHistory = new IXRIDEXPersonApplicantHistory()
                    {
                    requesterType=new IXRIDEXGeneralInfoRequest()
                    {
                        id = details.RequesterTypeId
                    },
                    applicantType = details.ApplicantType,
                    otherPerson=true,
                    otherRole = "alt rol",
                        personHistory = new IXRIDEXPersonHistory()
                        {
                            firstName = details.Person.OtherNames,
                            lastName = details.Person.FamilyName,
                            personType=details.ApplicantType,
                            addressHistoryList = new List<IXRIDEXAddressHistoryList>
                {
                new IXRIDEXAddressHistoryList
                {
                    city = "",
                    country=new IXRIDEXGeneralInfoRequest()
                    {
                    id = details.Country
                    },
                    county=new IXRIDEXGeneralInfoRequest()
                    {
                        id = details.County
                    },
                    locality=new IXRIDEXGeneralInfoRequest()
                    {
                    id = details.Locality
                    },
                    streetCode = "",
                    streetCodeMF = ""
                }
                }
                        }
                    }
                }
            };
            currentTaskName = "solicitant";
            // Flow name matches IXRIDEXRequestObject(RequestInfoProvision).
            currentFlowName = "cerereCCFIL";

        }
        /// <summary>
        /// Same structure, read from a RequestCopiesDocuments form; details.Person must be
        /// non-null.
        /// </summary>
        public IXRIDEXApplicantObject(RequestCopiesDocuments details, string requestId)
        {
            request = new IXRIDEXGeneralInfoRequest()
            {
                id = requestId
            };
            applicantHistoryList = new List<IXRIDEXApplicantHistoryList>
            {
                new IXRIDEXApplicantHistoryList()
                {
                    personApplicantHistory = new IXRIDEXPersonApplicantHistory()
                    {
                    requesterType=new IXRIDEXGeneralInfoRequest()
                    {
                        id = details.RequesterTypeId
                    },
                    applicantType = details.ApplicantType,
                    otherPerson=true,
                    otherRole = "alt rol",
                        personHistory = new IXRIDEXPersonHistory()
                        {
                            firstName = details.Person.OtherNames,
                            lastName = details.Person.FamilyName,
                            personType=details.ApplicantType,
                            addressHistoryList = new List<IXRIDEXAddressHistoryList>
                {
                new IXRIDEXAddressHistoryList
                {
                    city = "",
                    country=new IXRIDEXGeneralInfoRequest()
                    {
                    id = details.Country
                    },
                    county=new IXRIDEXGeneralInfoRequest()
                    {
                        id = details.County
                    },
                    locality=new IXRIDEXGeneralInfoRequest()
                    {
                    id = details.Locality
                    },
                    streetCode = "",
                    streetCodeMF = ""
                }
                }
                        }
                    }
                }
            };
            currentTaskName = "solicitant";
            // Flow name matches IXRIDEXRequestObject(RequestCopiesDocuments), which
            // IXRIDEXRequestObject also assigns for RBRRequestCopyDocument.
            currentFlowName = "cerereCopiiDocumenteCCFIL";

        }
        /// <summary>
        /// Same structure, read from a RegistrationBeneficial form; details.Person must be
        /// non-null.
        /// </summary>
        public IXRIDEXApplicantObject(RegistrationBeneficial details, string requestId)
        {
            request = new IXRIDEXGeneralInfoRequest()
            {
                id = requestId
            };
            applicantHistoryList = new List<IXRIDEXApplicantHistoryList>
            {
                new IXRIDEXApplicantHistoryList()
                {
                    personApplicantHistory = new IXRIDEXPersonApplicantHistory()
                    {
                    requesterType=new IXRIDEXGeneralInfoRequest()
                    {
                        id = details.RequesterTypeId
                    },
                    applicantType = details.ApplicantType,
                    otherPerson=true,
                    otherRole = "alt rol",
                        personHistory = new IXRIDEXPersonHistory()
                        {
                            firstName = details.Person.OtherNames,
                            lastName = details.Person.FamilyName,
                            personType=details.ApplicantType,
                            addressHistoryList = new List<IXRIDEXAddressHistoryList>
                {
                new IXRIDEXAddressHistoryList
                {
                    city = "",
                    country=new IXRIDEXGeneralInfoRequest()
                    {
                    id = details.Country
                    },
                    county=new IXRIDEXGeneralInfoRequest()
                    {
                        id = details.County
                    },
                    locality=new IXRIDEXGeneralInfoRequest()
                    {
                    id = details.Locality
                    },
                    streetCode = "",
                    streetCodeMF = ""
                }
                }
                        }
                    }
                }
            };
            currentTaskName = "solicitant";
            // Flow name matches IXRIDEXRequestObject(RegistrationBeneficial).
            currentFlowName = "cerereInregistrareBR";

        }
        /// <summary>
        /// Same structure, read from an RBRProvidingInfo form; details.Person must be non-null. The
        /// Reason, exemption and report-choice fields of that form are not read here, only in
        /// IXRIDEXRequestObject.
        /// </summary>
        public IXRIDEXApplicantObject(RBRProvidingInfo details, string requestId)
        {
            request = new IXRIDEXGeneralInfoRequest()
            {
                id = requestId
            };
            applicantHistoryList = new List<IXRIDEXApplicantHistoryList>
            {
                new IXRIDEXApplicantHistoryList()
                {
                    personApplicantHistory = new IXRIDEXPersonApplicantHistory()
                    {
                    requesterType=new IXRIDEXGeneralInfoRequest()
                    {
                        id = details.RequesterTypeId
                    },
                    applicantType = details.ApplicantType,
                    otherPerson=true,
                    otherRole = "alt rol",
                        personHistory = new IXRIDEXPersonHistory()
                        {
                            firstName = details.Person.OtherNames,
                            lastName = details.Person.FamilyName,
                            personType=details.ApplicantType,
                            addressHistoryList = new List<IXRIDEXAddressHistoryList>
                {
                new IXRIDEXAddressHistoryList
                {
                    city = "",
                    country=new IXRIDEXGeneralInfoRequest()
                    {
                    id = details.Country
                    },
                    county=new IXRIDEXGeneralInfoRequest()
                    {
                        id = details.County
                    },
                    locality=new IXRIDEXGeneralInfoRequest()
                    {
                    id = details.Locality
                    },
                    streetCode = "",
                    streetCodeMF = ""
                }
                }
                        }
                    }
                }
            };
            currentTaskName = "solicitant";
            // Flow name matches IXRIDEXRequestObject(RBRProvidingInfo).
            currentFlowName = "cerereInfBeneficiariReali";

        }
        /// <summary>
        /// Same structure, read from an RBRRequestCopyDocument form; details.Person must be
        /// non-null.
        /// </summary>
        public IXRIDEXApplicantObject(RBRRequestCopyDocument details, string requestId)
        {
            request = new IXRIDEXGeneralInfoRequest()
            {
                id = requestId
            };
            applicantHistoryList = new List<IXRIDEXApplicantHistoryList>
            {
                new IXRIDEXApplicantHistoryList()
                {
                    personApplicantHistory = new IXRIDEXPersonApplicantHistory()
                    {
                    requesterType=new IXRIDEXGeneralInfoRequest()
                    {
                        id = details.RequesterTypeId
                    },
                    applicantType = details.ApplicantType,
                    otherPerson=true,
                    otherRole = "alt rol",
                        personHistory = new IXRIDEXPersonHistory()
                        {
                            firstName = details.Person.OtherNames,
                            lastName = details.Person.FamilyName,
                            personType=details.ApplicantType,
                            addressHistoryList = new List<IXRIDEXAddressHistoryList>
                {
                new IXRIDEXAddressHistoryList
                {
                    city = "",
                    country=new IXRIDEXGeneralInfoRequest()
                    {
                    id = details.Country
                    },
                    county=new IXRIDEXGeneralInfoRequest()
                    {
                        id = details.County
                    },
                    locality=new IXRIDEXGeneralInfoRequest()
                    {
                    id = details.Locality
                    },
                    streetCode = "",
                    streetCodeMF = ""
                }
                }
                        }
                    }
                }
            };
            currentTaskName = "solicitant";
            // This flow name is the same as in the RBRProvidingInfo constructor, while
            // IXRIDEXRequestObject(RBRRequestCopyDocument) assigns "cerereCopiiDocumenteCCFIL", so
            // the two payloads built from one RBRRequestCopyDocument carry different flow names.
            currentFlowName = "cerereInfBeneficiariReali";

        }
    }

}
