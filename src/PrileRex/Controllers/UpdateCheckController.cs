/*
 * Compares the installed version, read from version.json under the content root, with version data
 * fetched as JSON from the configured update_url, and reports whether a newer build exists.
 * ReadJson loads and deserializes the local file. CheckForUpdates calls it, downloads the server
 * document into the same UpdateInfo shape, and compares the two with System.Version so the
 * components compare as numbers.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using PrileRex.Models_db;
using Newtonsoft.Json.Linq;
using PrileRex.Services;
using System.IO;

namespace PrileRex.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class UpdateCheckController : ControllerBase
    {
        readonly dbcontext _context;
        readonly IWebHostEnvironment _env;
        public UpdateCheckController(dbcontext context, IWebHostEnvironment env)
        {
            this._context = context;
            this._env = env;
        }

        public T ReadJson<T>()
        {
            // This throws if version.json is missing. CheckForUpdates calls ReadJson before its
            // try, so that error is not turned into the 500 message.
            string filePath = Path.Combine(_env.ContentRootPath, "version.json");
            var jsonString = System.IO.File.ReadAllText(filePath);

            // Case-insensitive matching lets keys such as "version" or "url" fill Version and Url.
            var options = new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            };

            return System.Text.Json.JsonSerializer.Deserialize<T>(jsonString, options);
        }

        [HttpGet("check")]
        public async Task<IActionResult> CheckForUpdates()
        {
            var currentVersion = ReadJson<UpdateInfo>();
            var updateUrl = DB.fun.get_web_conf3("update_url");

            try
            {
                using var client = new HttpClient();
                // Network errors, non-success status codes and bad JSON all land in the catch
                // below as a 500 carrying the exception message.
                var json = await client.GetStringAsync(updateUrl);
                var serverInfo = JsonSerializer.Deserialize<UpdateInfo>(json, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
                if (serverInfo == null || string.IsNullOrEmpty(serverInfo.Version))
                    return BadRequest("Invalid version info on server.");

                // Parsing makes the comparison numeric, so "1.10.0" counts as newer than "1.9.2",
                // which a plain string comparison would get wrong. Version.Parse throws on text
                // like "1.x", and the catch below handles that.
                var latestVersion = System.Version.Parse(serverInfo.Version);
                // A null result from the local file counts as an update being available.
                if (currentVersion == null || latestVersion > System.Version.Parse(currentVersion.Version))
                {
                    return Ok(new
                    {
                        isNewAvailable = true,
                        currentVersion = currentVersion?.Version.ToString(),
                        newVersion = latestVersion.ToString(),
                        downloadUrl = serverInfo.Url,
                        message = "A new version is available!"
                    });
                }
                else
                {
                    return Ok(new
                    {
                        isNewAvailable = false,
                        currentVersion = currentVersion?.Version.ToString(),
                        message = "You are up to date."
                    });
                }
            }
            catch (Exception ex)
            {
                return StatusCode(500, "Error checking for updates: " + ex.Message);
            }
        }

        /// <summary>
        /// Holds the version data for both the local file and the server document.
        /// </summary>
        public class UpdateInfo
        {
            public string Version { get; set; }
            public string Url { get; set; }
            public bool Mandatory { get; set; }
        }
    }
}
