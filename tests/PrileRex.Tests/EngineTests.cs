using Npgsql;

namespace PrileRex.Tests;

// The accounting engine in the database (sql/fn.xml): rows go into bills and bill_transactions as the bill save
// writes them, and the tests read what the triggers and functions make of them. The database "engine_<port>" is
// built through the program's own fun.upgrade_db.
[Collection("app")]
public class EngineTests
{
    static readonly string Db = "engine_" + AppFixture.Port;
    static readonly Lazy<bool> ready = new(() =>
    {
        using (var c = Open("postgres"))
        {
            new NpgsqlCommand($"drop database if exists \"{Db}\" with (force)", c).ExecuteNonQuery();
            new NpgsqlCommand($"create database \"{Db}\"", c).ExecuteNonQuery();
        }
        var f = new DB.fun { conn_string = $"Host=127.0.0.1;Port=5432;Username=postgres;Database={Db};Pooling=false", db_ = Db };
        // upgrade_db returns at once while the app's own first run holds its flag: try again until the seed is in
        for (int i = 0; i < 120 && !Has("select exists(select 1 from customers where id=-26)"); i++) { f.upgrade_db(); Thread.Sleep(250); }
        return true;
    });

    static NpgsqlConnection Open(string db)
    {
        var c = new NpgsqlConnection($"Host=127.0.0.1;Port=5432;Username=postgres;Database={db};Pooling=false");
        c.Open();
        return c;
    }

    static object? Q(string sql, params object[] args)
    {
        using var c = Open(Db);
        using var cmd = new NpgsqlCommand(sql, c);
        for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("p" + i, args[i]);
        var r = cmd.ExecuteScalar();
        return r is DBNull ? null : r;
    }

    static bool Has(string sql) { try { return Q(sql) is true; } catch (PostgresException) { return false; } }

    static decimal N(string sql, params object[] args) => Math.Round(Convert.ToDecimal(Q(sql, args) ?? 0m), 4);

    // A bill as BillsController.9 saves it: the header, then its lines (prices per base unit, u_val 1), then the no-op update.
    static int Bill(int tr, int back, int br, int? cus, int type, string date, int item, decimal qty, decimal price, decimal tax = 0,
        int? toBr = null, int origin = 0, int? adj = null)
    {
        _ = ready.Value;
        var id = Convert.ToInt32(Q(@"insert into bills(date_,tr_type,is_back,br_id,to_br_id,cus_id,cash_id,bill_type,comp_id,user_id,curr_id,curr_price,bill_no,adj_id,bill_no2)
            values(@p0::date,@p1,@p2,@p3,@p4,@p5,1,@p6,1,1,0,0,@p7,@p8,(select coalesce(max(bill_no2),0)+1 from bills)) returning id",
            date, tr, back, br, (object?)toBr ?? DBNull.Value, (object?)cus ?? DBNull.Value, type, origin, (object?)adj ?? DBNull.Value));
        Q(@"insert into bill_transactions(bill_id,item_id,unit_id,qty,qty_pr,qty_t,u_val,sls_u_price,cost_price,t_val,tax_id,tax_type_id)
            values(@p0,@p1,1,@p2,@p2,@p2,1,@p3,@p4,@p5,1,1)", id, item, qty, tr == 1 ? price : 0m, tr == 1 ? 0m : price, tax);
        Q("update bills set id=id where id=@p0", id);
        return id;
    }

    static int Item(int id) { _ = ready.Value; Q("insert into items(id,name,comp_id,is_active,unit_id,o_qty,o_cost) values(@p0,'item'||@p0,1,1,1,0,0) on conflict do nothing", id); return id; }
    static int Account(int id, long parent) { _ = ready.Value; Q("insert into customers(id,comp_id,name,acc_p_id,is_active) values(@p0,1,'acc'||@p0,@p1,1) on conflict do nothing", id, parent); return id; }

    // Debit minus credit of an account on one bill, in local currency (as the account statement reads cus_tr_curr_view).
    static decimal Bal(int bill, int acc) => N(@"select sum(case when t_cus_id=b_id then -out_ else ""in""*out_ end) from cus_tr_curr_view
        where a_id is not null and bill_id=@p0 and coalesce(tr_type,0)<>42 and b_id=@p1", bill, acc);
    static decimal Debits(int bill) => N(@"select sum(out*curr_price) from transactions where bill_id=@p0", bill);
    static void Recalc() => Q("select recreate_items_cost_calc_optimized2()");
    static int Inv(int br) => Convert.ToInt32(Q("select br_acc(@p0,1)", br));

    [Fact]
    public void Credit_sale_posts_to_customer_sales_tax_and_cost_and_a_return_reverses_it_at_the_original_cost()
    {
        int item = Item(701), cus = Account(7001, 123), sup = Account(7002, 22);
        Bill(2, 0, 1, sup, 2, "2025-02-01", item, 10, 5);
        Bill(2, 0, 1, sup, 2, "2025-02-02", item, 10, 7);
        int sale = Bill(1, 0, 1, cus, 2, "2025-02-03", item, 5, 10, 7.5m);
        Recalc();
        Assert.Equal(57.5m, Bal(sale, cus));
        Assert.Equal(-50m, Bal(sale, -19));
        Assert.Equal(-7.5m, Bal(sale, -25));
        Assert.Equal(30m, Bal(sale, -26));
        Assert.Equal(-30m, Bal(sale, Inv(1)));
        Assert.Equal(0m, N("select sum(case when t_cus_id=b_id then -out_ else \"in\"*out_ end) from cus_tr_curr_view where a_id is not null and bill_id=@p0 and tr_type=1", sale));
        Assert.Equal(true, Q("select count(*)>0 from transactions where t_cus_id=-19 and bill_id=@p0", sale));

        // a return of 2 (a later purchase at 10 changes the average, the return still comes back at 6)
        Bill(2, 0, 1, sup, 2, "2025-02-04", item, 15, 10);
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
        Bill(2, 0, 1, sup, 2, "2025-03-02", item, 30, 9);
        int sale = Bill(1, 0, 1, cus, 1, "2025-03-03", item, 8, 20);
        Recalc();
        Assert.Equal(8m, N("select n_u from items_cost_calc where item_id=@p0 order by rowid desc limit 1", item));
        Assert.Equal(32m, N("select n_q from items_cost_calc where item_id=@p0 order by rowid desc limit 1", item));
        Assert.Equal(256m, N("select n_t from items_cost_calc where item_id=@p0 order by rowid desc limit 1", item));
        Assert.Equal(64m, N("select r_cost from bills where id=@p0", sale));
        // a cash sale: the cash account (cash_id 1) receives the whole amount from the customer
        Assert.Equal(160m, Bal(sale, 1));
        Assert.Equal(0m, Bal(sale, cus));
    }

    [Fact]
    public void Transfer_moves_value_between_branch_accounts()
    {
        _ = ready.Value;
        Q("insert into branches(id,name,comp_id,is_active) values(71,'b71',1,1),(72,'b72',1,1) on conflict do nothing");
        int item = Item(703), sup = Account(7005, 22);
        Bill(2, 0, 71, sup, 2, "2025-04-01", item, 10, 4);
        Bill(2, 0, 71, sup, 2, "2025-04-02", item, 10, 6);
        int tr = Bill(3, 0, 71, null, 1, "2025-04-03", item, 6, 5, toBr: 72);
        Recalc();
        Assert.Equal(-30m, Bal(tr, Inv(71)));
        Assert.Equal(30m, Bal(tr, Inv(72)));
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
        decimal Qty(int tr, string date) => N("select item_qty from get_item_qty(@p0,@p1,1,1,false,true,1,'s',@p2) where br_id=1 and item_name=@p1", tr, item, date);
        Assert.Equal(15m, Qty(0, "2025-05-03"));
        Assert.Equal(20m, Qty(sale, "2025-05-03"));
        Assert.Equal(0m, Qty(0, "2025-04-30"));

        Assert.True(Debits(sale) > 0);
        Q("delete from bill_transactions where bill_id=@p0", sale);
        Q("delete from bills where id=@p0", sale);
        Assert.Equal(0m, Debits(sale));
        Assert.Equal(20m, Qty(0, "2025-05-03"));
    }
}
