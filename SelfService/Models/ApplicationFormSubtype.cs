/*
 * Plain data shape for one application form subtype; every property is settable, and all but
 * isImplicit may be null.
 */
namespace SelfService.Models;

public class ApplicationFormSubtype
{
    public string? id { get; set; }

    public string? code { get; set; }

    public string? description { get; set; }

    public object[]? entryTypeList { get; set; }

    public int isImplicit { get; set; }

    public string? registryCode { get; set; }

    public string? subTypeUuid { get; set; }
}
