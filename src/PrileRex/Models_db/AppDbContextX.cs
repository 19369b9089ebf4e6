/*
 * Entity Framework Core context that exposes the bill table as a set and builds a text report of
 * the relationships in the EF model. The report lists every foreign key first. It then lists each
 * navigation whose owning entity declares no foreign key that points at that navigation's target
 * type.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection.Metadata.Ecma335;
using System.Security.Cryptography;
using System.Text;
using DataTable = System.Data.DataTable;
using Microsoft.EntityFrameworkCore;
using PrileRex.Models_web;
using PrileRex.Models_db;
namespace PrileRex.Models_db
{
    public class AppDbContextX : DbContext
    {
        /// <summary>
        /// Provider and connection settings come only from the options passed in. The context
        /// configures nothing itself.
        /// </summary>
        public AppDbContextX(DbContextOptions<AppDbContextX> options) : base(options) { }

        public DbSet<bill> Bills_ { get; set; }

        public string CheckForeignKeys()
        {
            var allFKs = Model.GetEntityTypes()
                .SelectMany(entity => entity.GetForeignKeys())
                .ToList();

            var sb = new StringBuilder();
            sb.AppendLine("=== Foreign Keys in EF Model ===");

            foreach (var fk in allFKs)
            {
                sb.AppendLine($"FK: {fk.DeclaringEntityType.Name} -> {fk.PrincipalEntityType.Name} " +
                              $"on {string.Join(", ", fk.Properties.Select(p => p.Name))}");
            }

            // Check entities with navigation properties but no FK
            sb.AppendLine("\n=== Entities with Navigation but No FK ===");
            foreach (var entity in Model.GetEntityTypes())
            {
                var navigations = entity.GetNavigations().ToList();
                var fkPrincipals = entity.GetForeignKeys().ToList();

                foreach (var nav in navigations)
                {
                    // A navigation counts as covered when any foreign key declared on this entity
                    // has the navigation's target as its principal. For example, an Order with a
                    // key to Customer and a Customer navigation is not reported. A collection
                    // navigation is covered only when this entity also declares a key to the
                    // collection's element type.
                    bool hasFK = fkPrincipals.Any(fk => fk.PrincipalEntityType == nav.TargetEntityType);
                    if (!hasFK)
                    {
                        sb.AppendLine($"Potential issue: Navigation '{nav.Name}' in '{entity.Name}' " +
                                      $"points to '{nav.TargetEntityType.Name}' but has no FK configured.");
                    }
                }
            }

            return sb.ToString();
        }

    }
}
