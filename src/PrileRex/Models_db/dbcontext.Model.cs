/*
 * Builds the EF Core model in one pass by convention, then by hand. The loop names each entity's
 * table or view, marks keyless types, renames the _in/_out columns, makes text columns optional
 * and drops navigations to PrileRex types. A reference navigation is rebuilt as a many-to-one
 * relation only when a fitting key pair exists. After the loop, the hand configuration sets keys
 * and sequences, the composite customer relations of the names in explicit_navs, and three PgFuncs
 * methods as database functions.
 */
using System.Collections;
using System.Reflection;
using Microsoft.EntityFrameworkCore;
using PrileRex.Models;

namespace PrileRex.Models_db;

/// <summary>Stock per item (view qty_items), read by BillsController.LoadItems42.</summary>
public class qty_item
{
    public int? item_id { get; set; }
    public decimal? item_qty { get; set; }
}

/// <summary>
/// The model: the table and view names the raw SQL uses (src/PrileRex/sql/sql.xml), keys, column names, and the
/// navigations that Include and LINQ use. The scaffold's other navigations are left out of the model.
/// </summary>
public partial class dbcontext
{
    /// <summary>
    /// Listed in both plural_tables and keyless, so it maps to the view qty_items with no key.
    /// </summary>
    public virtual DbSet<qty_item> qty_items { get; set; }

    // Entities whose table is named like the DbSet; all others are named like their class.
    static readonly HashSet<string> plural_tables = new() { "bills", "bill_transactions", "branches", "cc_customers",
        "cc_transactions", "customers", "device_counters", "items", "logs", "pages", "thr_bills", "tr_p_temps",
        "transactions", "units", "users", "z_units", "companies", "roles", "privileges", "api_tokens", "qty_items" };

    // Read-only views, mapped without a key.
    static readonly HashSet<Type> keyless = new() { typeof(bills_v), typeof(bill_transactions_v), typeof(bill_transactions2_v),
        typeof(bill_transactions3_v), typeof(transactions_v), typeof(cus_tr_curr_view), typeof(cost_tr_curr_view),
        typeof(items_v), typeof(items_cost_calc_m), typeof(items_cost_calc_v), typeof(cus_curr),
        typeof(cost_curr), typeof(profit_loss_vw), typeof(item_avg_cost2), typeof(item_avg_cost4), typeof(items_closing_balance),
        typeof(units_v), typeof(currency_price_v), typeof(qty_item) };

    // Tables without a key.
    static readonly HashSet<Type> keyless_tables = new() { typeof(items_cost_calc), typeof(item_price), typeof(app_ver), typeof(act_req), typeof(valid), typeof(tmp_numeric) };

    // Shapes read with Set<T>().FromSqlRaw: keyless and mapped to no table.
    static readonly Type[] sql_shapes = { typeof(PrivilegeResults), typeof(PageRoleViewModel), typeof(AccountTreeViewModel),
        typeof(openingViewModel), typeof(tr_p_tempsViewModel), typeof(itemPriceViewModel), typeof(DocViewModel),
        typeof(CurrPriceViewModel), typeof(Bill_Info_Dto), typeof(ItemViewModel) };

    // Navigations configured below by hand (composite keys on customers, and the line collections).
    static readonly HashSet<string> explicit_navs = new() { "bill.customer", "bill.customer1", "bill.cc_customer",
        "bill.bill_transactions", "bill_transaction.bill", "bills2.customer", "bills2.customerNavigation",
        "bills2.bill_transactions2s", "bills2.bill_transactions2s", "bill_transactions2.bill", "bills3.customer",
        "bills3.customer3", "bills3.bill_transactions3s", "bill_transactions3.bill" };

    protected override void OnModelCreating(ModelBuilder mb)
    {
        // ToView(null) maps these shapes to no table or view, so they are only filled by raw SQL
        // and are left out of the loop below.
        foreach (var t in sql_shapes)
            mb.Entity(t).HasNoKey().ToView(null);
        // This is a snapshot taken before the loop, so is_entity only knows types already in the
        // model at this point.
        var entities = mb.Model.GetEntityTypes().Select(e => e.ClrType).Where(t => !sql_shapes.Contains(t)).ToList();
        bool is_entity(Type t) => entities.Contains(t);
        foreach (var t in entities)
        {
            var e = mb.Entity(t);
            // The DbSet property typed DbSet<T> gives the name only if that name is listed in
            // plural_tables. A class whose set is not listed maps to its class name, for example
            // message.
            var set = GetType().GetProperties().FirstOrDefault(p => p.PropertyType == typeof(DbSet<>).MakeGenericType(t));
            var name = set != null && plural_tables.Contains(set.Name) ? set.Name : t.Name;
            if (keyless.Contains(t)) e.HasNoKey().ToView(name); else e.ToTable(name);
            // These stay tables (ToTable above) but carry no key.
            if (keyless_tables.Contains(t)) e.HasNoKey();
            // DeclaredOnly skips inherited properties, so a base class's members are not renamed
            // or ignored here.
            foreach (var p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                // in and out are C# keywords, so these columns are held by properties with a
                // leading underscore.
                if (p.Name == "_in") e.Property(p.Name).HasColumnName("in");
                if (p.Name == "_out") e.Property(p.Name).HasColumnName("out");
                if (p.PropertyType == typeof(string)) e.Property(p.Name).IsRequired(false); // every text column may be null
                // Any non-string IEnumerable counts as a collection, with its element type taken
                // from the first generic argument. An array such as byte[] has no generic
                // argument, so target is null and the property stays a column.
                var coll = p.PropertyType != typeof(string) && typeof(IEnumerable).IsAssignableFrom(p.PropertyType);
                var target = coll ? p.PropertyType.GetGenericArguments().FirstOrDefault() : p.PropertyType;
                // Only classes from PrileRex namespaces are treated as navigations; all other
                // properties stay plain columns.
                if (target == null || !target.IsClass || target == typeof(string) || target.Namespace?.StartsWith("PrileRex") != true) continue;
                if (explicit_navs.Contains(t.Name + "." + p.Name)) continue;
                e.Ignore(p.Name);
                // A reference navigation X is kept when its foreign key is X_id or X (XNavigation) and fits the target's id.
                if (coll || keyless.Contains(target) || keyless_tables.Contains(target) || !is_entity(target)) continue;
                // Candidates are tried in order and the first existing property wins. For example,
                // item gives item_id; customerNavigation tries customerNavigation_id, then
                // customer; unit_Navigation tries unit_Navigation_id, then unit_, then unit.
                var fk = new[] { p.Name + "_id", p.Name.EndsWith("Navigation") ? p.Name[..^10] : null, p.Name.EndsWith("_Navigation") ? p.Name[..^11] : null }
                    .Select(n => n == null ? null : t.GetProperty(n)).FirstOrDefault(x => x != null);
                // customer and cc_customer are keyed by id_no (set below); every other target is
                // keyed by id.
                var pk = target.GetProperty(target == typeof(customer) || target == typeof(cc_customer) ? "id_no" : "id");
                // Nullability is unwrapped before comparing, so an int? key fits an int id; any
                // other type mismatch leaves the navigation unmapped.
                if (fk == null || pk == null || (Nullable.GetUnderlyingType(fk.PropertyType) ?? fk.PropertyType) != pk.PropertyType) continue;
                // A many-to-one relation without an inverse collection on the target.
                e.HasOne(target, p.Name).WithMany().HasForeignKey(fk.Name).HasPrincipalKey(pk.Name);
            }
        }
        mb.Entity<message>().HasKey(x => x.message_id);
        // A C# member cannot share its class's name, so the property message1 holds the message
        // column.
        mb.Entity<message>().Property(x => x.message1).HasColumnName("message");
        mb.Entity<chat_room>().HasKey(x => x.chat_room_id);
        mb.Entity<items_temp>().HasKey(x => x.no_);
        mb.Entity<tr_p_temp>().HasKey(x => x.no_);
        mb.Entity<customer>().HasKey(x => x.id_no);
        // The (id, comp_id) alternate key is what the bill relations below point at.
        mb.Entity<customer>().HasAlternateKey(x => new { x.id, x.comp_id });
        // id is filled from the database sequence on insert, separately from the id_no key.
        mb.Entity<customer>().Property(x => x.id).HasDefaultValueSql("nextval('customers_id_seq')");
        mb.Entity<cc_customer>().HasKey(x => x.id_no);
        mb.Entity<cc_customer>().HasAlternateKey(x => new { x.id, x.comp_id });
        mb.Entity<cc_customer>().Property(x => x.id).HasDefaultValueSql("nextval('cc_customers_id_seq')");
        // Account tree ids are supplied by the program and never generated by the database.
        mb.Entity<account_tree>().Property(x => x.id).ValueGeneratedNever();
        mb.Entity<cc_account_tree>().Property(x => x.id).ValueGeneratedNever();

        // Customers are addressed as (id, comp_id): cus_id is the party, cash_id the cash or bank account.
        mb.Entity<bill>().HasOne(x => x.customer1).WithMany().HasForeignKey(x => new { x.cus_id, x.comp_id }).HasPrincipalKey(x => new { x.id, x.comp_id });
        mb.Entity<bill>().HasOne(x => x.customer).WithMany().HasForeignKey(x => new { x.cash_id, x.comp_id }).HasPrincipalKey(x => new { x.id, x.comp_id });
        mb.Entity<bill>().HasOne(x => x.cc_customer).WithMany().HasForeignKey(x => new { x.cc_cus_id, x.comp_id }).HasPrincipalKey(x => new { x.id, x.comp_id });
        // A bill's lines join on bill_id alone, against the bill's primary key.
        mb.Entity<bill>().HasMany(x => x.bill_transactions).WithOne(x => x.bill).HasForeignKey(x => x.bill_id);
        mb.Entity<bills2>().HasOne(x => x.customerNavigation).WithMany().HasForeignKey(x => new { x.cus_id, x.comp_id }).HasPrincipalKey(x => new { x.id, x.comp_id });
        mb.Entity<bills2>().HasOne(x => x.customer).WithMany().HasForeignKey(x => new { x.cash_id, x.comp_id }).HasPrincipalKey(x => new { x.id, x.comp_id });
        mb.Entity<bills2>().HasMany(x => x.bill_transactions2s).WithOne(x => x.bill).HasForeignKey(x => x.bill_id);
        mb.Entity<bills3>().HasOne(x => x.customer3).WithMany().HasForeignKey(x => new { x.cus_id, x.comp_id }).HasPrincipalKey(x => new { x.id, x.comp_id });
        mb.Entity<bills3>().HasOne(x => x.customer).WithMany().HasForeignKey(x => new { x.cash_id, x.comp_id }).HasPrincipalKey(x => new { x.id, x.comp_id });
        mb.Entity<bills3>().HasMany(x => x.bill_transactions3s).WithOne(x => x.bill).HasForeignKey(x => x.bill_id);

        // Registering these lets LINQ queries translate calls to the PgFuncs methods into database
        // function calls.
        mb.HasDbFunction(typeof(PgFuncs).GetMethod(nameof(PgFuncs.check_user)));
        mb.HasDbFunction(typeof(PgFuncs).GetMethod(nameof(PgFuncs.get_adj_name)));
        mb.HasDbFunction(typeof(PgFuncs).GetMethod(nameof(PgFuncs.get_adj_no)));
    }
}
