using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using MelviTec.AplicationCore.Contracts;
using MelviTec.Domain.Enums;

namespace MelriNo.Controllers
{
    [Authorize]
    [ApiController]
    [Route("[controller]")]
    public class MachineController : ControllerBase
    {
        /// <summary>
        /// Static so every request shares one source; StopAllOperations cancels it and swaps in a
        /// fresh one, so only operations that read the token before the swap are cancelled.
        /// </summary>
        internal static CancellationTokenSource TokenSource = new();
        private readonly IHpAndDrumService _hpAndDrumService;
        /// <summary>
        /// This lock is per controller instance, and ASP.NET Core creates a controller per request,
        /// so it does not serialize concurrent StopAllOperations calls across requests.
        /// </summary>
        private readonly object _stopAllLock = new object();
        private readonly ICmsInteractionService _cmsService;

        public MachineController(IHpAndDrumService hpAndDrumService,
            ICmsInteractionService cmsService)
        {
            _hpAndDrumService = hpAndDrumService;
            _cmsService = cmsService;
        }

        [HttpGet("MachineCode")]
        public async Task<ActionResult<object>> GetMachineCode()
        {
            return Ok(new { machineCode = await _cmsService.GenerateMachineCodeAsync() });
        }

        [HttpPost("[action]")]
        public void StopAllOperations()
        {
            lock (_stopAllLock)
            {
                // Cancel before replacing, so operations holding the old token see cancellation
                // while later requests get an uncancelled token.
                TokenSource.Cancel();
                TokenSource = new CancellationTokenSource();
            }
        }

        [HttpPost("[action]")]
        public Task TestStopMotor(int index)
        {
            // A zero TimeSpan takes the board service's default pause after the turn-off command;
            // this bypasses the operation handler.
            return _hpAndDrumService.SendMotorWithDelayAsync(index, MotorDestinations.TurnOff, TokenSource.Token, new TimeSpan());
        }
    }
}
