/*
 * Plain data shape for one competency type, with four nullable text properties.
 */
namespace SelfService.Models;

public class CerCompetencyTypes
{
    public string? id { get; set; }

    public string? code { get; set; }

    public string? description { get; set; }

    public string? oldCode { get; set; }
}
