/*
 * Plain data shape for one communication channel; exOfficio and ordering are non-nullable ints
 * that default to zero.
 */
namespace SelfService.Models;

public class CommunicationChannels
{
    public string? code { get; set; }

    public int exOfficio { get; set; }

    public string? id { get; set; }

    public string? name { get; set; }

    public int ordering { get; set; }

    public string? registryCode { get; set; }
}
