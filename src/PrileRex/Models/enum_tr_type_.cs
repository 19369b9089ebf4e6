namespace PrileRex.Models
{
    // Document types (tran_type ids) that the bill lines treat apart: purchases update the item price,
    // the stock count posting (71) carries the counted, stored and difference quantities in param1..3.
    public enum enum_tr_type_
    {
        purch = 2,
        tanencial_sell = 71,
    }

}
