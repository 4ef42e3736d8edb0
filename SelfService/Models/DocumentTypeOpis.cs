/*
 * Describes one document type with its classification level, indicator fields, observations,
 * signing and release flags and a file name; PublicationBatchTypeSet nests it.
 */
using System;

namespace SelfService.Models
{
  public class DocumentTypeOpis
  {
    public string id                             { get; set; }
    public DateTime startDate                    { get; set; }
    public string code                           { get; set; }
    public string name                           { get; set; }
    public DeedClassificationLevel deedClassificationLevel    { get; set; }
    /// <summary>
    /// mofIndicator, scan and visibleEveryone are ints while needsSignature and toBeReleased are
    /// bools, so the two groups are tested differently.
    /// </summary>
    public int mofIndicator                      { get; set; }
    public string observations                   { get; set; }
    public int scan                              { get; set; }
    public int visibleEveryone                   { get; set; }
    public string oldCode                        { get; set; }
    public bool needsSignature { get; set; }
    public bool toBeReleased { get; set; }
    public string fileName { get; set; }
  }
}
