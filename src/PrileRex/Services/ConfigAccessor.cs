/*
 * Reads settings from a static configuration that must be assigned first; key "X" reads
 * "AppSettings:X" and gives null when absent.
 */
using Microsoft.Extensions.Configuration;

namespace PrileRex.Services
{
    public static class ConfigAccessor
    {
        public static IConfiguration Configuration { get; set; }

        public static string GetConfigValue(string key)
        {
            // composite key path
            return Configuration["AppSettings:" + key];
        }
    }
}
