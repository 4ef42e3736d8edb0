/*
 * Data shape for one application form type, with its dates and codes and a list of publication
 * batch type sets, each of which nests a document type and its classification level.
 */
using System;
using System.Collections.Generic;

namespace SelfService.Models
{
  public class ApplicationFormTypeResponse
  {
    public string id                                          { get; set; }
    public DateTime startDate                                 { get; set; }
    public List<PublicationBatchTypeSet> publicationBatchTypeSet { get; set; }

    public string code                { get; set; }
    public string oldCode             { get; set; }
    public string description         { get; set; }
    public string registryCode        { get; set; }
    /// <summary>
    /// The is-prefixed members are ints rather than bools, so callers test them against numbers.
    /// </summary>
    public int isJudged               { get; set; }
    public int isOffice               { get; set; }
    public int isQuickFinish          { get; set; }
    public int isInHistory            { get; set; }
    public int mediumFileNumber       { get; set; }
    public string resolutionGoal      { get; set; }
  }
}
