/*
 * Two shapes of call outcome: IsSuccess with an ErrorMessage, and a generic form that also carries
 * Data of type T.
 */
namespace MelviTec.Domain.Entities;

public class ApiResult
{
    public bool IsSuccess { get; set; }
    public string ErrorMessage { get; set; }
}

public class ApiResult<T>
{
    public bool IsSuccess { get; set; }
    public T Data { get; set; }
    public string ErrorMessage { get; set; }
}
