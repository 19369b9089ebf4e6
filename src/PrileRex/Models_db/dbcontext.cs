/*
 * An Entity Framework Core context for a PostgreSQL database that exposes many tables and views as
 * DbSet properties. It gets its connection string from SomeService when it configures itself. Its
 * SaveChangesAsync reads the current user id from the session and stores it as a PostgreSQL
 * setting named audit.user_id. Because that setting is local to a transaction, the method opens
 * one when the caller has none and commits or rolls back only the one it opened.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Npgsql.EntityFrameworkCore.PostgreSQL;
using PrileRex.Services;

namespace PrileRex.Models_db;

public partial class dbcontext : DbContext
{
    /// <summary>
    /// With no options given, the provider and connection string come entirely from OnConfiguring.
    /// </summary>
    public dbcontext()
    {
    }

    /// <summary>
    /// Options passed in go to the base DbContext; OnConfiguring still runs afterwards and applies
    /// UseNpgsql with the service's connection string.
    /// </summary>
    public dbcontext(DbContextOptions<dbcontext> options)
        : base(options)
    {
    }

    /// <summary>
    /// Each property maps one entity set; they are virtual so a derived context can override them.
    /// </summary>
    public virtual DbSet<account_tree> account_trees { get; set; }

    public virtual DbSet<account_tree_type> account_tree_types { get; set; }

    public virtual DbSet<act_req> act_reqs { get; set; }

    public virtual DbSet<adj_type> adj_types { get; set; }

    public virtual DbSet<api_token> api_tokens { get; set; }

    public virtual DbSet<app_notif> app_notifs { get; set; }

    public virtual DbSet<app_ver> app_vers { get; set; }


    public virtual DbSet<audit_log> audit_logs { get; set; }

    public virtual DbSet<bill> bills { get; set; }

    public virtual DbSet<bill_transaction> bill_transactions { get; set; }

    public virtual DbSet<bill_transactions2> bill_transactions2s { get; set; }

    public virtual DbSet<bill_transactions2_v> bill_transactions2_vs { get; set; }

    public virtual DbSet<bill_transactions3> bill_transactions3s { get; set; }

    public virtual DbSet<bill_transactions3_v> bill_transactions3_vs { get; set; }

    public virtual DbSet<bill_transactions_v> bill_transactions_vs { get; set; }

    public virtual DbSet<bill_type> bill_types { get; set; }

    public virtual DbSet<bills2> bills2s { get; set; }

    public virtual DbSet<bills3> bills3s { get; set; }

    public virtual DbSet<bills_v> bills_vs { get; set; }

    public virtual DbSet<branch> branches { get; set; }

    public virtual DbSet<cc_account_tree> cc_account_trees { get; set; }


    public virtual DbSet<cc_customer> cc_customers { get; set; }

    public virtual DbSet<cc_transaction> cc_transactions { get; set; }

    public virtual DbSet<chat_room> chat_rooms { get; set; }

    public virtual DbSet<closing_year> closing_years { get; set; }

    public virtual DbSet<company> companies { get; set; }

    public virtual DbSet<cost_curr> cost_currs { get; set; }

    public virtual DbSet<cost_tr_curr_view> cost_tr_curr_views { get; set; }

    public virtual DbSet<currency> currencies { get; set; }

    public virtual DbSet<currency_price> currency_prices { get; set; }

    public virtual DbSet<currency_price_temp> currency_price_temps { get; set; }

    public virtual DbSet<currency_price_v> currency_price_vs { get; set; }

    public virtual DbSet<current_closing_balance> current_closing_balances { get; set; }

    public virtual DbSet<cus_curr> cus_currs { get; set; }

    public virtual DbSet<cus_tr_curr_view> cus_tr_curr_views { get; set; }

    public virtual DbSet<cus_type> cus_types { get; set; }

    public virtual DbSet<customer> customers { get; set; }

    public virtual DbSet<days_> days_s { get; set; }

    public virtual DbSet<device_counter> device_counters { get; set; }

    public virtual DbSet<discount_type> discount_types { get; set; }

    public virtual DbSet<excel_log> excel_logs { get; set; }

    public virtual DbSet<group> groups { get; set; }

    public virtual DbSet<hd_exclude> hd_excludes { get; set; }

    public virtual DbSet<hd_valid> hd_valids { get; set; }

    public virtual DbSet<invoice_chain> invoice_chains { get; set; }

    public virtual DbSet<item> items { get; set; }

    public virtual DbSet<item_avg_cost2> item_avg_cost2s { get; set; }

    public virtual DbSet<item_avg_cost4> item_avg_cost4s { get; set; }

    public virtual DbSet<item_price> item_prices { get; set; }

    public virtual DbSet<item_price_history> item_price_histories { get; set; }

    public virtual DbSet<item_type> item_types { get; set; }

    public virtual DbSet<item_type_> item_type_s { get; set; }

    public virtual DbSet<items_closing_balance> items_closing_balances { get; set; }

    public virtual DbSet<items_cost_calc> items_cost_calcs { get; set; }

    public virtual DbSet<items_cost_calc_m> items_cost_calc_ms { get; set; }



    public virtual DbSet<items_cost_calc_v> items_cost_calc_vs { get; set; }

    public virtual DbSet<items_temp> items_temps { get; set; }

    public virtual DbSet<items_v> items_vs { get; set; }

    public virtual DbSet<log> logs { get; set; }

    public virtual DbSet<message> messages { get; set; }

    public virtual DbSet<notification> notifications { get; set; }

    public virtual DbSet<page> pages { get; set; }

    public virtual DbSet<page_group> page_groups { get; set; }

    public virtual DbSet<page_privilege> page_privileges { get; set; }

    public virtual DbSet<pay_type> pay_types { get; set; }

    public virtual DbSet<pr_status> pr_statuses { get; set; }

    public virtual DbSet<privilege> privileges { get; set; }

    public virtual DbSet<profit_loss_vw> profit_loss_vws { get; set; }

    public virtual DbSet<revenue_type> revenue_types { get; set; }

    public virtual DbSet<role> roles { get; set; }

    public virtual DbSet<role_privilege> role_privileges { get; set; }

    public virtual DbSet<screen> screens { get; set; }

    public virtual DbSet<session_id> session_ids { get; set; }

    public virtual DbSet<sys_conf> sys_confs { get; set; }

    public virtual DbSet<tax> taxes { get; set; }

    public virtual DbSet<tax_type> tax_types { get; set; }

    public virtual DbSet<thr_bill> thr_bills { get; set; }

    public virtual DbSet<tmp_numeric> tmp_numerics { get; set; }

    public virtual DbSet<tr_p_temp> tr_p_temps { get; set; }

    public virtual DbSet<tran_type> tran_types { get; set; }

    public virtual DbSet<transaction> transactions { get; set; }

    public virtual DbSet<transactions_v> transactions_vs { get; set; }

    public virtual DbSet<unit> units { get; set; }

    public virtual DbSet<unit_item> unit_items { get; set; }

    public virtual DbSet<units_v> units_vs { get; set; }

    public virtual DbSet<user> users { get; set; }

    public virtual DbSet<valid> valids { get; set; }

    public virtual DbSet<z_status> z_statuses { get; set; }

    public virtual DbSet<z_unit> z_units { get; set; }

	/// <summary>
	/// EF Core calls this once per context instance while building its options, so the connection
	/// string is fetched per instance rather than cached here.
	/// </summary>
	protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
	{
		optionsBuilder.UseNpgsql(SomeService.get_db_conn_string());
	}

	/// <summary>
	/// Order matters: the transaction is opened first, then the user id is set inside it, and only
	/// then do the pending changes run, so every write happens while the setting is in place.
	/// </summary>
	public override async Task<int> SaveChangesAsync(CancellationToken cancellationToken = default)
	{
		// The null-conditional operator makes userId null when the session has no "user_id" entry,
		// so a missing session value does not throw.
		var userId = SessionHelper.GetSessionValue("user_id")?.ToString();

		// If not in a transaction, start one
		bool hasTransaction = Database.CurrentTransaction != null;
		if (!hasTransaction)
		{
			// set_config with true as its third argument lasts only until the current transaction
			// ends, so without an open transaction the setting would be gone before the save's
			// statements ran.
			await Database.BeginTransactionAsync(cancellationToken);
		}

		try
		{
			// When the id is null, empty or whitespace, no setting is written, but the changes are
			// still saved.
			if (!string.IsNullOrWhiteSpace(userId))
			{
				// EF Core sends the {0} placeholder as a database parameter, so userId is never
				// spliced into the SQL text.
				await Database.ExecuteSqlRawAsync(
					"SELECT set_config('audit.user_id', {0}, true)",
					new object[] { userId },
					cancellationToken
				);
			}

			// The base save runs inside the same transaction, so it sees the audit.user_id value
			// set just above.
			int result = await base.SaveChangesAsync(cancellationToken);

			if (!hasTransaction)
			{
				// A caller's own transaction is left open, and committing it stays the caller's
				// job.
				await Database.CurrentTransaction.CommitAsync(cancellationToken);
			}

			return result;
		}
		catch
		{
			// The CurrentTransaction check guards the rollback, so it only runs on a transaction
			// that still exists, and a caller's transaction is left for the caller to handle.
			if (!hasTransaction && Database.CurrentTransaction != null)
				await Database.CurrentTransaction.RollbackAsync(cancellationToken);
			// A bare throw rethrows the original exception and keeps its stack trace.
			throw;
		}
	}
}
