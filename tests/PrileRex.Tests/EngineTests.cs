/*
 * Checks the database's posting and costing by writing bills the way the saves do, then reading
 * back balances, average costs and stock. A separate database, built once per process behind a
 * Lazy, keeps these rows apart from the app's own, and each helper that writes forces that build
 * first. Q runs one parameterised statement on a new connection, N rounds a numeric result, and
 * Bal, Debits, Recalc and Inv read what the database made. Two tests use the running app and
 * Session instead, and Bills3 takes the SQL runner as an argument so both paths can build designs
 * and orders.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Npgsql;

namespace PrileRex.Tests;

// The accounting engine in the database (sql/fn.xml): rows go into bills and bill_transactions as the bill save
// writes them, and the tests read what the triggers and functions make of them. The database "engine_<port>" is
// built through the program's own fun.upgrade_db.
[Collection("app")]
public class EngineTests(AppFixture app)
{
    /// <summary>
    /// Named after the port, so runs on different ports get different databases.
    /// </summary>
    static readonly string Db = "engine_" + AppFixture.Port;
    /// <summary>
    /// Lazy runs the build once even when tests running in parallel reach it together; every helper
    /// that touches Db reads ready.Value first.
    /// </summary>
    static readonly Lazy<bool> ready = new(() =>
    {
        using (var c = Open("postgres"))
        {
            // with (force) drops the database even while connections are open, so each run starts
            // empty.
            new NpgsqlCommand($"drop database if exists \"{Db}\" with (force)", c).ExecuteNonQuery();
            new NpgsqlCommand($"create database \"{Db}\"", c).ExecuteNonQuery();
        }
        // The fun object gets this database's connection string and name, so its upgrade builds
        // the engine database instead of the one the port names.
        var f = new DB.fun { conn_string = $"Host=127.0.0.1;Port=5432;Username=postgres;Database={Db};Pooling=false", db_ = Db };
        // upgrade_db returns at once while the app's own first run holds its flag: try again until the seed is in
        for (int i = 0; i < 120 && !Has("select exists(select 1 from customers where id=-26)"); i++) { f.upgrade_db(); Thread.Sleep(250); }
        return true;
    });

    static NpgsqlConnection Open(string db)
    {
        // Pooling is off, so every Open makes a new server connection and disposing it closes that
        // connection; the forced drop then meets no pooled connections.
        var c = new NpgsqlConnection($"Host=127.0.0.1;Port=5432;Username=postgres;Database={db};Pooling=false");
        c.Open();
        return c;
    }

    static object? Q(string sql, params object[] args)
    {
        using var c = Open(Db);
        using var cmd = new NpgsqlCommand(sql, c);
        // Arguments bind by position to @p0, @p1 and so on; AddWithValue takes the type from the
        // .NET value, which is why the SQL casts where needed, as in @p0::date.
        for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("p" + i, args[i]);
        var r = cmd.ExecuteScalar();
        // A null result comes back as null, not DBNull, so callers can use ?? and pattern tests.
        return r is DBNull ? null : r;
    }

    /// <summary>
    /// A query that fails on a missing table, as it does while the build is still running, counts
    /// as false.
    /// </summary>
    static bool Has(string sql) { try { return Q(sql) is true; } catch (PostgresException) { return false; } }

    /// <summary>
    /// No row or a null sum counts as 0, and rounding to four places drops float tails so the
    /// results compare against exact literals.
    /// </summary>
    static decimal N(string sql, params object[] args) => Math.Round(Convert.ToDecimal(Q(sql, args) ?? 0m), 4);

    // A bill as BillsController.Save saves it: the header (amount: the net with tax), then its lines (prices per base unit,
    // u_val 1), then the no-op update.
    static int Bill(int tr, int back, int br, int? cus, int type, string date, int item, decimal qty, decimal price, decimal tax = 0,
        int? toBr = null, int origin = 0, int? adj = null)
    {
        _ = ready.Value;
        // bill_no2 is one past the largest so far. cash_id is always 1, and the currency and its
        // price are 0. amount is qty × price + tax, for example 5 × 10 + 7.5 = 57.5 for the first
        // sale below. Nulls go in as DBNull.
        var id = Convert.ToInt32(Q(@"insert into bills(date_,tr_type,is_back,br_id,to_br_id,cus_id,cash_id,bill_type,comp_id,user_id,curr_id,curr_price,bill_no,adj_id,bill_no2,amount)
            values(@p0::date,@p1,@p2,@p3,@p4,@p5,1,@p6,1,1,0,0,@p7,@p8,(select coalesce(max(bill_no2),0)+1 from bills),@p9) returning id",
            date, tr, back, br, (object?)toBr ?? DBNull.Value, (object?)cus ?? DBNull.Value, type, origin, (object?)adj ?? DBNull.Value, qty * price + tax));
        // A sale (tr 1) carries the price as sls_u_price with a cost of 0; any other type carries
        // it as cost_price. The tax goes into t_val.
        Q(@"insert into bill_transactions(bill_id,item_id,unit_id,qty,qty_pr,qty_t,u_val,sls_u_price,cost_price,t_val,tax_id,tax_type_id)
            values(@p0,@p1,1,@p2,@p2,@p2,1,@p3,@p4,@p5,1,1)", id, item, qty, tr == 1 ? price : 0m, tr == 1 ? 0m : price, tax);
        // This update changes nothing, but it runs after the lines exist, as the save does, so
        // what the database does on a bill update sees the whole bill.
        Q("update bills set id=id where id=@p0", id);
        return id;
    }

    /// <summary>
    /// Each test uses its own fixed ids (701 to 704, 801 to 804), so no two tests share an item; on
    /// conflict lets a second call return the same id.
    /// </summary>
    static int Item(int id) { _ = ready.Value; Q("insert into items(id,name,comp_id,is_active,unit_id,o_qty,o_cost) values(@p0,'item'||@p0,1,1,1,0,0) on conflict do nothing", id); return id; }
    /// <summary>
    /// The tests put sup accounts under parent 22 and cus accounts under parent 123.
    /// </summary>
    static int Account(int id, long parent) { _ = ready.Value; Q("insert into customers(id,comp_id,name,acc_p_id,is_active) values(@p0,1,'acc'||@p0,@p1,1) on conflict do nothing", id, parent); return id; }

    // Debit minus credit of an account on one bill, in local currency (as the account statement reads cus_tr_curr_view).
    static decimal Bal(int bill, int acc) => N(@"select sum(case when t_cus_id=b_id then -out_ else ""in""*out_ end) from cus_tr_curr_view
        where a_id is not null and bill_id=@p0 and coalesce(tr_type,0)<>42 and b_id=@p1", bill, acc);
    /// <summary>
    /// The total of out × curr_price over the bill's transactions; it is 0 once nothing is posted.
    /// </summary>
    static decimal Debits(int bill) => N(@"select sum(out*curr_price) from transactions where bill_id=@p0", bill);
    /// <summary>
    /// Item costs and cost postings are read only after this call.
    /// </summary>
    static void Recalc() => Q("select recreate_items_cost_calc_optimized2()");
    /// <summary>
    /// br_acc gives the account that holds branch br's stock value, as the tests use it.
    /// </summary>
    static int Inv(int br) => Convert.ToInt32(Q("select br_acc(@p0,1)", br));

    [Fact]
    public void Credit_sale_posts_to_customer_sales_tax_and_cost_and_a_return_reverses_it_at_the_original_cost()
    {
        int item = Item(701), cus = Account(7001, 123), sup = Account(7002, 22);
        // Two purchases, 10 at 5 and 10 at 7, give an average of (50 + 70) / 20 = 6.
        Bill(2, 0, 1, sup, 2, "2025-02-01", item, 10, 5);
        Bill(2, 0, 1, sup, 2, "2025-02-02", item, 10, 7);
        // 5 sold at 10 with 7.5 tax: the amount is 57.5 and the cost is 5 × 6 = 30.
        int sale = Bill(1, 0, 1, cus, 2, "2025-02-03", item, 5, 10, 7.5m);
        Recalc();
        // The customer is debited the whole 57.5. Account -19 is credited 50 and -25 is credited
        // 7.5, -26 is debited the 30 cost, and the branch stock account gives up 30.
        Assert.Equal(57.5m, Bal(sale, cus));
        Assert.Equal(-50m, Bal(sale, -19));
        Assert.Equal(-7.5m, Bal(sale, -25));
        Assert.Equal(30m, Bal(sale, -26));
        Assert.Equal(-30m, Bal(sale, Inv(1)));
        // Over all of the sale's tr_type 1 postings, debits and credits sum to zero.
        Assert.Equal(0m, N("select sum(case when t_cus_id=b_id then -out_ else \"in\"*out_ end) from cus_tr_curr_view where a_id is not null and bill_id=@p0 and tr_type=1", sale));
        Assert.Equal(true, Q("select count(*)>0 from transactions where t_cus_id=-19 and bill_id=@p0", sale));

        // a return of 2 (a later purchase at 10 changes the average, the return still comes back at 6)
        Bill(2, 0, 1, sup, 2, "2025-02-04", item, 15, 10);
        // After the sale, 15 are left at 6, worth 90. Buying 15 more at 10 makes the average (90 +
        // 150) / 30 = 8, yet the return, tied to the sale by origin, comes back at 2 × 6 = 12. The
        // customer is credited 2 × 10 + 3 = 23.
        int ret = Bill(1, 1, 1, cus, 2, "2025-02-05", item, 2, 10, 3, origin: sale);
        Recalc();
        Assert.Equal(-23m, Bal(ret, cus));
        Assert.Equal(20m, Bal(ret, -19));
        Assert.Equal(3m, Bal(ret, -25));
        Assert.Equal(-12m, Bal(ret, -26));
        Assert.Equal(12m, Bal(ret, Inv(1)));
    }

    [Fact]
    public void Average_cost_after_two_purchases_and_a_sale()
    {
        int item = Item(702), sup = Account(7003, 22), cus = Account(7004, 123);
        Bill(2, 0, 1, sup, 2, "2025-03-01", item, 10, 5);
        // The average becomes (10 × 5 + 30 × 9) / 40 = 320 / 40 = 8.
        Bill(2, 0, 1, sup, 2, "2025-03-02", item, 30, 9);
        // Here bill_type is 1, the cash sale; the other sales in these tests use 2.
        int sale = Bill(1, 0, 1, cus, 1, "2025-03-03", item, 8, 20);
        Recalc();
        // The last cost row: 40 − 8 = 32 left at 8, worth 256; the sale's r_cost is 8 × 8 = 64.
        Assert.Equal(8m, N("select n_u from items_cost_calc where item_id=@p0 order by rowid desc limit 1", item));
        Assert.Equal(32m, N("select n_q from items_cost_calc where item_id=@p0 order by rowid desc limit 1", item));
        Assert.Equal(256m, N("select n_t from items_cost_calc where item_id=@p0 order by rowid desc limit 1", item));
        Assert.Equal(64m, N("select r_cost from bills where id=@p0", sale));
        // a cash sale: the cash account (cash_id 1) receives the whole amount from the customer
        Assert.Equal(160m, Bal(sale, 1));
        // The customer nets to zero on a cash sale.
        Assert.Equal(0m, Bal(sale, cus));
    }

    [Fact]
    public void Transfer_moves_value_between_branch_accounts()
    {
        _ = ready.Value;
        // Branches 71 and 72 belong to this test alone.
        Q("insert into branches(id,name,comp_id,is_active) values(71,'b71',1,1),(72,'b72',1,1) on conflict do nothing");
        int item = Item(703), sup = Account(7005, 22);
        Bill(2, 0, 71, sup, 2, "2025-04-01", item, 10, 4);
        Bill(2, 0, 71, sup, 2, "2025-04-02", item, 10, 6);
        // The average at 71 is (10 × 4 + 10 × 6) / 20 = 5, and moving 6 carries 6 × 5 = 30 of
        // value; since tr is not 1, the line's price goes in as cost_price.
        int tr = Bill(3, 0, 71, null, 1, "2025-04-03", item, 6, 5, toBr: 72);
        Recalc();
        Assert.Equal(-30m, Bal(tr, Inv(71)));
        Assert.Equal(30m, Bal(tr, Inv(72)));
        // The receiving branch takes the stock at the sending branch's average, 5.
        Assert.Equal(5m, N("select n_u from items_cost_calc where item_id=@p0 and br_id=72 order by rowid desc limit 1", item));
        // the branch inventory accounts hold what the ledger says is in stock
        Assert.Equal(N("select sum(n_q*n_u) from items_cost_calc a where item_id=@p0 and br_id=71 and rowid=(select max(rowid) from items_cost_calc where item_id=a.item_id and br_id=71)", item),
            N("select sum(case when t_cus_id=b_id then -out_ else \"in\"*out_ end) from cus_tr_curr_view where a_id is not null and b_id=@p0", Inv(71)));
    }

    [Fact]
    public void Stock_on_hand_leaves_out_the_bill_being_edited_and_deleting_a_bill_removes_its_postings()
    {
        int item = Item(704), sup = Account(7006, 22), cus = Account(7007, 123);
        Bill(2, 0, 1, sup, 2, "2025-05-01", item, 20, 3);
        int sale = Bill(1, 0, 1, cus, 2, "2025-05-02", item, 5, 8);
        // The first argument is the bill being edited, whose own lines are left out; the last is
        // the date up to which stock is counted.
        decimal Qty(int tr, string date) => N("select item_qty from get_item_qty(@p0,@p1,1,1,false,true,1,'s',@p2) where br_id=1 and item_name=@p1", tr, item, date);
        // 20 bought less 5 sold leaves 15; leaving out the sale gives 20; before the purchase date
        // nothing is in stock.
        Assert.Equal(15m, Qty(0, "2025-05-03"));
        Assert.Equal(20m, Qty(sale, "2025-05-03"));
        Assert.Equal(0m, Qty(0, "2025-04-30"));

        Assert.True(Debits(sale) > 0);
        // The lines are deleted before the header.
        Q("delete from bill_transactions where bill_id=@p0", sale);
        Q("delete from bills where id=@p0", sale);
        // No postings remain, and the stock is back to the 20 bought.
        Assert.Equal(0m, Debits(sale));
        Assert.Equal(20m, Qty(0, "2025-05-03"));
    }

    [Fact]
    public async Task A_journal_entry_written_as_daily_save_writes_it_lists_among_the_journal_entries()
    {
        // This test uses the running app's database and session, not the engine database.
        var c = await Session.SignIn(app);
        // DocsController.SaveAndInsert daily_save's insert names no tr_type: Docs/Get and Docs/Edit take a journal entry's as 0
        Session.Sql(@"insert into transactions(p_id,p_amount,p_ref_no,cus_id,out,""in"",curr_id,p_curr_id,bill_id,date_,p_date,curr_price,p_curr_price,user_id,r_user_id,comp_id)
            values(9701,50,97,2,50,1,0,0,-2,current_date,current_date,1,1,0,0,1),(9701,50,97,3,50,-1,0,0,-2,current_date,current_date,1,1,0,0,1)");
        // The two rows carry in 1 and -1 for 50 each on accounts 2 and 3, a balanced entry;
        // Docs/Get with tr_type -2 must list it by its p_id.
        Assert.Contains(Session.Rows(await c.GetStringAsync("/Docs/Get?tr_type=-2")), r => r.GetProperty("p_id").GetInt32() == 9701);
    }

    // A design (41) or production order (42) as Bills3Controller.Edit saves it: the header (unit 1, bill_no "0"), then
    // its lines (qty, qty_t and qty_pr alike, cost per base unit). sql runs on the database at hand.
    static int Bills3(Func<string, object[], object?> sql, int tr, int br, int br1, int item, decimal qty, decimal c1, decimal c2, decimal c3,
        int order, params (int item, decimal qty, decimal cost)[] lines)
    {
        // bill_no2 counts within each tr_type, so designs and orders are numbered apart. cost_t is
        // the sum of the three costs, for example 3 + 2 + 1 = 6 for the designs below. br_id1 is
        // the branch the components come from, and order_id points an order at its design.
        var id = Convert.ToInt32(sql(@"insert into bills3(bill_no2,tr_type,comp_id,user_id,r_user_id,date_,bill_no,is_back,br_id,bill_type,curr_id,cash_id,
            discount_id,d_val,adj_id,cost1,cost2,cost3,cost_t,br_id1,br_id2,br_id3,cost1_id,cost2_id,cost3_id,qty,qty_p,qty_t,item_id,unit_id,base_unit,u_val,
            order_id,status,remarks)
            values((select coalesce(max(bill_no2),0)+1 from bills3 where tr_type=@p0),@p0,1,1,1,current_date,'0',0,@p1,1,0,1,1,0,0,@p2,@p3,@p4,@p2+@p3+@p4,
            @p5,-2,0,-21,-22,-23,@p6,0,0,@p7,1,1,1,@p8,0,'') returning id",
            new object[] { tr, br, c1, c2, c3, br1, qty, item, order }));
        // Each line's quantity goes into qty, qty_t and qty_pr alike, at u_val 1.
        foreach (var l in lines)
            sql(@"insert into bill_transactions3(bill_id,item_id,unit_id,qty,qty_t,qty_pr,u_val,base_unit,cost_price,sls_u_price)
                values(@p0,@p1,1,@p2,@p2,@p2,1,1,@p3,0)", new object[] { id, l.item, l.qty, l.cost });
        return id;
    }

    // Bills3/AddItemType's own update: qty made now in qty_t, added to qty_p; the order is done (3) when all is made.
    static void Produce(int order, decimal q)
    {
        // Only an order in status 2 moves, and only when what is still to make, qty − qty_p,
        // covers q; otherwise nothing changes.
        Q("update bills3 set qty_t=@p1,qty_p=qty_p+@p1 where tr_type=42 and status=2 and comp_id=1 and id=@p0 and qty-qty_p>=@p1::real", order, q);
        // Runs after the first update, so an order whose qty_p has just reached qty is closed in
        // the same call.
        Q("update bills3 set status=3 where tr_type=42 and status=2 and comp_id=1 and id=@p0 and qty=qty_p", order);
    }

    /// <summary>
    /// The tests check that each order step leaves this figure where it was.
    /// </summary>
    static decimal BrDiff() => PrileRex.Services.ExternalService.get_br_account_diff(
        new DB.fun { conn_string = $"Host=127.0.0.1;Port=5432;Username=postgres;Database={Db};Pooling=false", db_ = Db });

    [Fact]
    public void Production_order_takes_factor_and_costs_from_its_design_and_producing_posts_the_product_at_the_components_cost()
    {
        _ = ready.Value;
        // Branch 81 holds the components; 82 is the workshop where the product is made.
        Q("insert into branches(id,name,comp_id,is_active) values(81,'b81',1,1),(82,'b82',1,1) on conflict do nothing");
        int p = Item(801), a = Item(802), b = Item(803), other = Item(804), sup = Account(7008, 22);
        // Component A is bought, 10 at 4, and B, 20 at 1.5, both at branch 81.
        Bill(2, 0, 81, sup, 2, "2025-06-01", a, 10, 4);
        Bill(2, 0, 81, sup, 2, "2025-06-01", b, 20, 1.5m);
        Func<string, object[], object?> sql = (s, x) => Q(s, x);
        // A design for 2 of p with costs 3, 2 and 1 (cost_t 6), using 2 of A at 4 and 4 of B at
        // 1.5.
        int design = Bills3(sql, 41, 1, 1, p, 2, 3, 2, 1, 0, (a, 2, 4), (b, 4, 1.5m));

        // 5 of the product on a design for 2: factor 2.5, costs 2.5 times the design's, the session's lines scaled
        Assert.Equal(2.5m, N("select factor_qty from get_bills3_42_factor_qty('s-eng',1,1,@p0,1,@p1,5,0,5)", p, design));
        // The costs scale by 2.5: 6 → 15, 3 → 7.5, 2 → 5 and 1 → 2.5.
        Assert.Equal("15,7.5,5,2.5", Q("select concat_ws(',',cost_t::float8,cost1::float8,cost2::float8,cost3::float8) from get_bills3_42_factor_qty('s-eng',1,1,@p0,1,@p1,5,0,5)", p, design));
        // The lines scale the same way: 2 × 2.5 = 5 of A and 4 × 2.5 = 10 of B, at their design
        // costs.
        Assert.Equal("5:4,10:1.5", Q("select string_agg(qty_t::float8||':'||price::float8,',' order by no_) from items_temp where session_id='s-eng' and user_id=1"));
        // The factor is 0 for an item that the design is not for.
        Assert.Equal(0m, N("select factor_qty from get_bills3_42_factor_qty('s-eng',1,1,@p0,1,@p1,5,0,5)", other, design));

        // The order for 5 carries the scaled costs and lines, takes its components from 81 and is
        // made at 82.
        int order = Bills3(sql, 42, 82, 81, p, 5, 7.5m, 5, 2.5m, design, (a, 5, 4), (b, 10, 1.5m));
        Recalc();
        decimal d0 = BrDiff();
        // Moving the order to status 1 posts cost_t, 15, to the workshop's stock account; the
        // branch difference does not move.
        Q("update bills3 set status=1 where status=0 and tr_type=42 and comp_id=1 and id=@p0", order);
        Assert.Equal(15m, N(@"select sum(case when t_cus_id=b_id then -out_ else ""in""*out_ end) from cus_tr_curr_view where bill_id=@p0 and tr_type=42 and b_id=@p1", order, Inv(82)));
        Assert.Equal(d0, BrDiff());
        // Status 2 is the one that Produce's updates require.
        Q("update bills3 set status=2 where status=1 and tr_type=42 and comp_id=1 and id=@p0", order);

        // 2 made: components 2 A at 4 and 4 B at 1.5 (14) from the store b81 to the workshop b82 and consumed there,
        // the product received at (14 + 2/5 of 15) / 2 = 10
        Produce(order, 2);
        // The 211 bill receives the 2 made at branch 82, at a cost of 10 each.
        int b211 = Convert.ToInt32(Q("select id from bills where order_id=@p0 and tr_type=211", order));
        Assert.Equal("82:2:10", Q("select b.br_id||':'||l.qty_pr::float8||':'||l.cost_price::float8 from bills b join bill_transactions l on l.bill_id=b.id where b.id=@p0 and l.item_id=@p1", b211, p));
        int b31 = Convert.ToInt32(Q("select id from bills where order_id=@p0 and tr_type=31 and br_id=81 and to_br_id=82", order));
        Assert.Equal(1, Convert.ToInt32(Q("select count(*) from bills where order_id=@p0 and tr_type=4 and adj_id=-1 and br_id=82", order)));
        // qty_p is 2, qty_t reads 0 after the update that set it to 2, and the status stays 2
        // because 3 are still to make.
        Assert.Equal("2|0|2", Q("select qty_p::float8||'|'||qty_t::float8||'|'||status from bills3 where id=@p0", order));
        // The order keeps the 211 bill's number in no_211.
        Assert.Equal(Q("select bill_no2 from bills where id=@p0", b211), Q("select no_211 from bills3 where id=@p0", order));
        Recalc();
        // The transfer moves 14 of component value from 81's stock account to 82's.
        Assert.Equal(14m, Bal(b31, Inv(82)));
        Assert.Equal(-14m, Bal(b31, Inv(81)));
        decimal Last(int item, int br, string col) => N($"select {col} from items_cost_calc where item_id=@p0 and br_id=@p1 order by rowid desc limit 1", item, br);
        Assert.Equal(10m, Last(p, 82, "n_u"));
        // A has 10 − 2 = 8 left at 81 and none at 82 once consumed; B has 20 − 4 = 16 left at 81.
        Assert.Equal(8m, Last(a, 81, "n_q"));
        Assert.Equal(0m, Last(a, 82, "n_q"));
        Assert.Equal(16m, Last(b, 81, "n_q"));
        Assert.Equal(d0, BrDiff());

        // the rest (3) made: the order is done, the workshop account holds what its stock is worth, cost_t is all used
        Produce(order, 3);
        Recalc();
        // qty_p has reached 5, so the second update in Produce closed the order.
        Assert.Equal(3, Convert.ToInt32(Q("select status from bills3 where id=@p0", order)));
        // All 5 made: components worth 5 × 4 + 10 × 1.5 = 35, plus cost_t 15, make 50.
        Assert.Equal(50m, Last(p, 82, "n_t"));
        // Branch 82's stock account equals the product's worth, because every component sent there
        // was consumed.
        Assert.Equal(50m, N(@"select sum(case when t_cus_id=b_id then -out_ else ""in""*out_ end) from cus_tr_curr_view where a_id is not null and b_id=@p0", Inv(82)));
        Assert.Equal(d0, BrDiff());

        // deleting the order removes its posting and the documents it made
        Q("delete from bill_transactions3 where bill_id=@p0", order);
        // The lines are deleted before the header.
        Q("delete from bills3 where id=@p0", order);
        Assert.Equal(0, Convert.ToInt32(Q("select count(*) from bills where order_id=@p0", order)));
        Assert.Equal(0, Convert.ToInt32(Q("select count(*) from transactions where bill_id=@p0 and tr_type=42", order)));
    }

    [Fact]
    public async Task An_existing_production_order_opens_in_Bills3_and_its_factor_comes_from_the_design()
    {
        // Runs on the app's own database through a signed-in client.
        var c = await Session.SignIn(app);
        // Removes any items with these names first, so each name appears only once.
        Session.Sql("delete from items where name in ('منتج الإنتاج','مادة الإنتاج')");
        int p = Convert.ToInt32(Session.Sql("insert into items(name,comp_id,unit_id,u_val,is_active) values('منتج الإنتاج',1,1,1,1) returning id"));
        int a = Convert.ToInt32(Session.Sql("insert into items(name,comp_id,unit_id,u_val,is_active) values('مادة الإنتاج',1,1,1,1) returning id"));
        Func<string, object[], object?> sql = (s, x) => Session.Sql(s, x);
        // A design for 2 of p with costs 3, 2 and 1 (cost_t 6) and one component line.
        int design = Bills3(sql, 41, 1, 1, p, 2, 3, 2, 1, 0, (a, 2, 4));
        int order = Bills3(sql, 42, 1, 1, p, 5, 7.5m, 5, 2.5m, design, (a, 5, 4));

        // Asking for 3 on a design for 2 gives a factor of 1.5 and a cost_t of 6 × 1.5 = 9,
        // whatever the order's own quantity of 5.
        var factor = await c.PostAsJsonAsync("/Bills3/get_bills3_factor_qty",
            new { tr_type_ = 42, id_ = order, comp_id_ = 1, item_id_ = p, unit_id_ = 1, bill_no2_ = design, qty_ = 3m, status_ = 0, br_id_ = 1 });
        var j = await factor.Content.ReadFromJsonAsync<JsonElement>();
        Assert.Equal(1.5m, j.GetProperty("factor_qty").GetDecimal());
        Assert.Equal(9m, j.GetProperty("cost_t").GetDecimal());

        // The order's edit page must answer and contain the bill form.
        var page = await c.SendAsync(Session.Ajax(HttpMethod.Get, $"/Bills3/Edit/{order}?t=42"));
        Assert.Equal(HttpStatusCode.OK, page.StatusCode);
        Assert.Contains("billForm", await page.Content.ReadAsStringAsync());
        // GetItems then lists one line, whose quantity, 5, is the one the order holds, not the
        // design's 2.
        var lines = (await c.GetFromJsonAsync<JsonElement>("/Bills/GetItems?tr_type=42&curr_price=0&bill_id=0&b_tr_id=0")).GetProperty("data").EnumerateArray().ToArray();
        Assert.Equal(5m, Assert.Single(lines).GetProperty("qty").GetDecimal());
    }
}
