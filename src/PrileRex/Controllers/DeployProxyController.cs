/*
 * Relays deploy requests to an external deploy service whose base address comes from the
 * "deploy_url" setting, sending the stored "Token" setting in an X-Deploy-Token header. Deploy and
 * Start first pass the sign-in and permission check in refused(). Deploy waits for the service and
 * returns its status and body unchanged, while Start sends the same request in the background and
 * answers at once. Status and Ping relay GET /status and /health the same way.
 */
using Microsoft.AspNetCore.Mvc;
using PrileRex.Services;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace PrileRex.Controllers
{
    [IgnoreAntiforgeryToken]
    [Route("api/[controller]")]
    [ApiController]
    public class DeployProxyController : ControllerBase
    {
        /// <summary>
        /// Client named "DeployClient" from the factory, used by Deploy, Status and Ping, while
        /// Start builds its own client.
        /// </summary>
        private readonly HttpClient _http;
        private readonly IPermissionService _permissionService;

        public DeployProxyController(IHttpClientFactory f, IPermissionService permissionService)
        {
            _http = f.CreateClient("DeployClient");
            _permissionService = permissionService;
        }

        // Deploy and Start are for a signed-in user of the settings page (Users/Loadsettings, page 23) that starts the update.
        private IActionResult? refused()
        {
            // A missing or empty user_id in the session counts as not signed in and gives 401
            // before any permission lookup.
            if (string.IsNullOrEmpty(SessionHelper.GetSessionValue("user_id"))) return Unauthorized();
            ExternalService.VerifyPermission(_permissionService, 0, 23);
            // Only CanAdd in the result decides: null lets the caller go on, otherwise it gets
            // 403.
            return _permissionService.GetResult().CanAdd ? null : StatusCode(403);
        }

        [HttpPost("Deploy")]
        public async Task<IActionResult> Deploy()
        {
            if (refused() is IActionResult no) return no;
            var token = DB.fun.get_web_conf3("Token");  
            using var req = new HttpRequestMessage(HttpMethod.Post, DB.fun.get_web_conf3("deploy_url") + "/deploy");
            req.Headers.TryAddWithoutValidation("X-Deploy-Token", token);

            using var resp = await _http.SendAsync(req);
            var body = await resp.Content.ReadAsStringAsync();
            // The service's status passes through as is, so a 500 from the service becomes a 500
            // here with the same body text.
            return StatusCode((int)resp.StatusCode, body);
        }

        [HttpPost("Start")]
        public IActionResult Start()
        {
            if (refused() is IActionResult no) return no;
            var token = DB.fun.get_web_conf3("Token"); 

            // شغّل في الخلفية بلا انتظار
            _ = Task.Run(async () =>
            {
                try
                {
                    using var req = new HttpRequestMessage(HttpMethod.Post, DB.fun.get_web_conf3("deploy_url") + "/deploy");
                    req.Headers.TryAddWithoutValidation("X-Deploy-Token", token);

                    // The 5-second limit only bounds this background request; a timeout or any
                    // other error is swallowed by the catch, after the caller has already been
                    // answered.
                    using var http = new HttpClient { Timeout = TimeSpan.FromSeconds(5) }; // طلب قصير
                    _ = await http.SendAsync(req);
                }
                catch
                {
                    // تجاهل: خدمة الديبلوي تعمل في الخلفية الآن
                }
            });

            // True is returned at once and does not show whether the request reached the deploy
            // service.
            return Ok(new DataAnswer<bool>(true));
        }

        [HttpGet("Status")]
        public async Task<IActionResult> Status()
        {
            var token = DB.fun.get_web_conf3("Token"); 
            using var req = new HttpRequestMessage(HttpMethod.Get, DB.fun.get_web_conf3("deploy_url") + "/status");
            req.Headers.TryAddWithoutValidation("X-Deploy-Token", token);

            using var resp = await _http.SendAsync(req);
            var body = await resp.Content.ReadAsStringAsync();
            return StatusCode((int)resp.StatusCode, body);
        }

        // اختيارية: فحص حالة الخدمة نفسها
        [HttpGet("Ping")]
        public async Task<IActionResult> Ping()
        {
            using var resp = await _http.GetAsync(DB.fun.get_web_conf3("deploy_url") + "/health");
            var body = await resp.Content.ReadAsStringAsync();
            return StatusCode((int)resp.StatusCode, body);
        }
    }
}
