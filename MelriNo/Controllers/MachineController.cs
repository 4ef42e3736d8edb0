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
        /// Static so every request shares one source; StopAllOperations swaps in a fresh one and
        /// cancels the old, so only operations that read the token before the swap are cancelled.
        /// </summary>
        internal static CancellationTokenSource TokenSource = new();
        private readonly IHpAndDrumService _hpAndDrumService;
        /// <summary>
        /// Static like the source it guards, as ASP.NET Core creates a controller per request, so
        /// concurrent StopAllOperations calls across requests are serialized.
        /// </summary>
        private static readonly object _stopAllLock = new object();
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
                // Replace before cancelling, so operations holding the old token see cancellation
                // while requests reading the source meanwhile get an uncancelled token.
                var oldTokenSource = TokenSource;
                TokenSource = new CancellationTokenSource();
                oldTokenSource.Cancel();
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
