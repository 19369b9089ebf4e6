/*
 * Flattens the error messages of every model-state entry into one string joined by " | "; errors
 * "A" and "B" give "A | B", and no errors give an empty string.
 */
using Microsoft.AspNetCore.Mvc.ModelBinding;

namespace PrileRex.Services
{
    public static class ModelStateExtensions
    {
        public static string GetFullErrorMessage(this ModelStateDictionary modelState)
        {
            var errors = modelState.Values
                .SelectMany(v => v.Errors)
                .Select(e => e.ErrorMessage);

            return string.Join(" | ", errors);
        }
    }

}
