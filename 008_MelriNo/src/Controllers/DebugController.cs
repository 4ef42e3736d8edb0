using HardwareAccess.Domain.Enum;
using HardwareAccess.Exceptions;
using HardwareAccess.Utility;
using Microsoft.AspNetCore.Mvc;
using MelriNo.DataTransfer;
using MelriNo.DataTransfer.Enum;
using MelriNo.Services;

namespace MelriNo.Controllers;

[ApiController]
[Route("[controller]")]
[ApiExplorerSettings(IgnoreApi = true)]
public class DebugController : ControllerBase
{
    private readonly MachineSettings _settings;
    private readonly CmsInteractionService _cmsService;
    public DebugController(MachineSettings settings, CmsInteractionService cmsService)
    {
        _settings = settings;
        _cmsService = cmsService;
    }

    [HttpPost("[action]")]
    public IActionResult TestMethod(string ipAddress)
    {
        var key = _settings.CmsSettings.Key;
        var iv = _settings.CmsSettings.IV;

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
            return BadRequest(ex.Message);
        }
    }

    [HttpPost("[action]")]
    public Task SendFillStatus(FillStatus fillStatus)
    {
        return _cmsService.SendFillStatus(fillStatus);
    }
}
