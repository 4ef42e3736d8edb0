/*
 * Exposes three POST endpoints at Debug/{action}, hidden from the API explorer. One encrypts a
 * given string with the configured key and IV, one sends a window message through
 * WindowMessagingUtility, and one passes a fill status on to the CMS service.
 */
using HardwareAccess.Domain.Enum;
using HardwareAccess.Utility;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using MelviTec.Domain.ConfigurationOptions;
using MelviTec.Domain.Enums;
using MelviTec.Domain.Exceptions;
using MelviTec.Infrastructure.Services;

namespace MelriNo.Controllers;

[ApiController]
[Route("[controller]")]
[ApiExplorerSettings(IgnoreApi = true)]
public class DebugController : ControllerBase
{
    private readonly CmsSettingsOptions _settings;
    private readonly CmsInteractionService _cmsService;
    public DebugController(IOptions<CmsSettingsOptions> settings, CmsInteractionService cmsService)
    {
        _settings = settings.Value;
        _cmsService = cmsService;
    }

    [HttpPost("[action]")]
    public IActionResult TestMethod(string ipAddress)
    {
        // The key and IV were captured from the options when the controller was built. The
        // response body is the Base64 text that EncryptToBase64 returns.
        var key = _settings.Key;
        var iv = _settings.IV;

        return Ok(_cmsService.EncryptToBase64(ipAddress, key, iv));
    }

    [HttpPost("[action]")]
    public IActionResult SendWindowMessage(string windowTitle, WindowMessage message)
    {
        try
        {
            WindowMessagingUtility.SendWindowMessage(windowTitle, message);
            return Ok();
        }
        catch(SoftwareOperationException ex)
        {
            // Only SoftwareOperationException becomes a 400 carrying its message; any other
            // exception propagates.
            return BadRequest(ex.Message);
        }
    }

    [HttpPost("[action]")]
    public Task SendFillStatus(FillStatus fillStatus)
    {
        // The client gets its response only when the SendFillStatus task completes, and exceptions
        // from that task propagate.
        return _cmsService.SendFillStatus(fillStatus);
    }
}
