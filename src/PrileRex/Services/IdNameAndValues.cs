namespace PrileRex.Services
{
    // An id and a name: the rows of the lookups that ExternalService.get_data and the bill lookups hand to the widgets.
    public class IdName<T1, T2>
    {
        public T1 id { get; set; }
        public T2 name { get; set; }

        public IdName() { }
        public IdName(T1 id, T2 name) { this.id = id; this.name = name; }
    }

    // The same with the id of the row it belongs to (the item of a unit).
    public class IdNameParent<T1, T2, T3> : IdName<T1, T2>
    {
        public T3 p_id { get; set; }

        public IdNameParent(T1 id, T2 name, T3 p_id) : base(id, name) { this.p_id = p_id; }
    }
}

namespace PrileRex.Services
{
    // One and three plain values as JSON answers (the voucher number check, the voucher grid refresh).
    public class OneValue<T1>
    {
        public T1 v1 { get; set; }

        public OneValue(T1 v1) { this.v1 = v1; }
    }

    public class ThreeValues<T1, T2, T3> : OneValue<T1>
    {
        public T2 v2 { get; set; }
        public T3 v3 { get; set; }

        public ThreeValues(T1 v1, T2 v2, T3 v3) : base(v1) { this.v2 = v2; this.v3 = v3; }
    }
}

namespace PrileRex.Services
{
    // The id of the thermal print row (PdfController.GenerateInvoice) as a JSON answer.
    public class PrintRowId<T1> : OneValue<T1>
    {
        public PrintRowId(T1 v1) : base(v1) { }
    }
}
