/*
 * Holds the classes that BPIService deserialises from BPI list responses. Each envelope keeps its
 * items in a list that starts empty, so a response without the data field yields an empty list,
 * while an explicit null in the JSON replaces it with null.
 */
using System.Collections.Generic;

namespace SelfService.Models.BPI
{
  /// <summary>
  /// BPI list envelopes read by the request page; each carries its items in Data.
  /// </summary>
  public class VirtualAddressTypes
  {
    public List<VirtualAddressType> Data { get; set; } = new();
  }

  public class VirtualAddressType
  {
    public string Id { get; set; }
    public string Mnemonic { get; set; }
  }

  public class ResponseMethods
  {
    public List<ResponseMethod> Data { get; set; } = new();
  }

  public class ResponseMethod
  {
    public string id { get; set; }
    public TransmissionType receivingMode { get; set; }
  }

  public class DocumentTypes
  {
    public List<DocumentType> Data { get; set; } = new();
  }

  public class RegimeSupplies
  {
    public List<TransmissionType> Data { get; set; } = new();
  }

  public class UploadDocumentTypes
  {
    public List<UploadDocumentType> Data { get; set; } = new();
  }

  public class UploadDocumentType
  {
    public DocumentType documentType { get; set; }
  }

  public class PersonEmailResult
  {
    public List<PersonEmail> Data { get; set; } = new();
  }

  public class PersonEmail
  {
    public string id { get; set; }
    public string address { get; set; }
  }

  public class EligibleApplicants
  {
    /// <summary>
    /// Lowercase data still reads a Data field, since Newtonsoft.Json matches property names
    /// without regard to case by default; the same holds for id and address above.
    /// </summary>
    public List<Applicant> data { get; set; } = new();
  }
}
