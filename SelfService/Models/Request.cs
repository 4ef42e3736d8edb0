/*
 * Models one request. It holds the county, form type and subtype, number and date, competency
 * type, phase, communication channel, terms, office and public meeting flags, and a list of
 * answers. Each RequestAnswerList row records the creator of an answer and its channel.
 */
using System;
using System.Collections.Generic;

namespace SelfService.Models
{

  public class Request
  {
    public string id                                { get; set; }
    public string countyId                          { get; set; }
    public string countyCode                        { get; set; }
    public ApplicationFormTypeResponse applicationFormType { get; set; }
    public ApplicationFormSubtypeResponse applicationFormSubtype { get; set; }
    public int reqNumber                            { get; set; }
    public DateTime requestDate                     { get; set; }
    public CerCompetencyType cerCompetencyType      { get; set; }
    public bool publicMeeting                       { get; set; }
    public ApplicationFormPhase applicationFormPhase        { get; set; }
    public CommunicationChannel communicationChannel { get; set; }
    /// <summary>
    /// solutionTerm and releaseTerm are non-nullable DateTime values, so an unset term reads as
    /// DateTime.MinValue, not null.
    /// </summary>
    public DateTime solutionTerm                    { get; set; }
    /// <summary>
    /// cuiRequest is an int, so it holds only whole numbers up to 2147483647.
    /// </summary>
    public int cuiRequest                           { get; set; }
    public DateTime releaseTerm                     { get; set; }
    public bool office                              { get; set; }
    public List<RequestAnswerList> requestAnswerList { get; set; }
  }

  public class RequestAnswerList
  {
    public string id                            { get; set; }
    public string createdBy                     { get; set; }
    public CommunicationChannel communicationChannel { get; set; }
  }
}
