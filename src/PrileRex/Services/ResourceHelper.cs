/*
 * Looks up localized strings from the embedded PrileRex.Resources.Resource resources, with culture
 * "en" as the default.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Routing;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using PrileRex.Models;
using PrileRex.Models_db;
using System.Globalization;
using System.Resources;


namespace PrileRex.Services
{
    public static class ResourceHelper
    {
        private static readonly ResourceManager _resourceManager =
            new ResourceManager("PrileRex.Resources.Resource", typeof(ResourceHelper).Assembly);
        public static string GetString(string key, string culture = "en")
        {
            var culture_ = new CultureInfo(culture);
            // A key missing from the culture and its fallbacks comes back as "[key]", for example
            // "[Save]"; an unknown culture name makes new CultureInfo throw.
            return _resourceManager.GetString(key, culture_) ?? $"[{key}]";
        }
    }
}
