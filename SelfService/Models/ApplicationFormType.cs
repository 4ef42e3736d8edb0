/*
 * Plain data shape for one application form type; every property is nullable, so a value missing
 * from the source stays null rather than becoming false or zero.
 */
namespace SelfService.Models;

public class ApplicationFormType
{
    public int? OfficeStage { get; set; }

    public string? applicationStageId { get; set; }

    public string? certificateTitle { get; set; }

    public string? code { get; set; }

    public string? description { get; set; }

    public string? id { get; set; }

    /// <summary>
    /// These flags are nullable booleans with three states: true, false or unset.
    /// </summary>
    public bool? isGenerated { get; set; }

    public bool? isInHistory { get; set; }

    public bool? isJudged { get; set; }

    public bool? isOffice { get; set; }

    public bool? isQuickFinish { get; set; }

    public int? maxLevel { get; set; }

    public int? mediumFileNumber { get; set; }

    public int? minLevel { get; set; }

    public string? oldCode { get; set; }

    public string? registryCode { get; set; }

    public string? std { get; set; }

    public string? std2 { get; set; }

    public string? titleForConclusion { get; set; }
}
