/*
 * Holds the web host environment in a static field that Configure sets; the field stays null until
 * Configure runs.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;

namespace PrileRex.Services
{
    public static class EnvironmentHelper
    {
        public static IWebHostEnvironment? _env;

        public static void Configure(IWebHostEnvironment env)
        {
            _env = env;
        }
    }
}
