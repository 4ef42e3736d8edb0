/*
 * Ties one document type to a numeric code, a name and a resolution text;
 * ApplicationFormTypeResponse holds a list of these.
 */
using System;

namespace SelfService.Models
{
  public class PublicationBatchTypeSet
  {
    public string id                           { get; set; }
    public DateTime startDate                  { get; set; }
    public DocumentTypeOpis documentTypeOpis   { get; set; }
    public int code                            { get; set; }
    public string name                         { get; set; }
    public string textResolution               { get; set; }
  }
}
