/*
 * Toolbar settings for a bill screen: each Visible_ flag is a bool that defaults to false unless
 * set. Beside the flags it carries the bill's id, type, company, user, date, p_id, currency and
 * price, quantity, order count and manu_status.
 */
namespace PrileRex.Models;

public class TopButtonComponentModel
{
    public string? bill_title { get; set; }
    public bool Visible_save { get; set; }
    public bool Visible_reporting { get; set; }
    public bool Visible_clearing { get; set; }
    public bool Visible_qr { get; set; }
    public bool Visible_delete { get; set; }
    public bool Visible_return { get; set; }
    public bool Visible_print { get; set; }
    public bool Visible_tran { get; set; }
    public bool Visible_info { get; set; }
    public bool Visible_back { get; set; }
    public bool Visible_manu { get; set; }
    public bool Visible_design { get; set; }
    public bool Visible_inv_add_items { get; set; }
    public bool Visible_post_inv { get; set; }
    /// <summary>
    /// manu_status, orders_cnt and qty are nullable, so null means not supplied, distinct from
    /// zero.
    /// </summary>
    public int? manu_status { get; set; }
    public int? orders_cnt { get; set; }
    public decimal? qty { get; set; }
    public int? bill_id { get; set; }
    public int? tr_type { get; set; }
    public int? comp_id { get; set; }
    public bool Visible_curr_price { get; set; }
    public int? curr_id { get; set; }
    public DateOnly? date_ { get; set; }
    public int? user_id { get; set; }
    public int? p_id { get; set; }
    public decimal? curr_price { get; set; }
    /// <summary>
    /// The bill's e-invoice state (z_status) and its name, shown beside the buttons.
    /// </summary>
    public int? z_status { get; set; }
    public string? bill_z_status { get; set; }
}
