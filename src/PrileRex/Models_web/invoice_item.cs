// One line of a bill as the e-invoice, the QR and the printed bill read it (DB.fun.get_bill_info_items).
public class invoice_item
{
    public string item_id, name, unit_name;
    public decimal qty, unit_price, total, tax, tax_per, disc;
    public string unit_code = "PCE", tax_cat = "S", tax_reason_code, tax_reason_name;

    public invoice_item(string item_id, string name, string unit_name, decimal qty, decimal unit_price, decimal total, decimal tax, decimal tax_per, decimal disc)
    {
        this.item_id = item_id; this.name = name; this.unit_name = unit_name; this.qty = qty; this.unit_price = unit_price;
        this.total = total; this.tax = tax; this.tax_per = tax_per; this.disc = disc;
    }
}
