namespace PrileRex.Services
{
    // An id and a name: the rows of the lookups that ExternalService.get_data and the bill lookups hand to the widgets.
    public class z<T1, T2>
    {
        public T1 id { get; set; }
        public T2 name { get; set; }

        public z() { }
        public z(T1 id, T2 name) { this.id = id; this.name = name; }
    }

    // The same with the id of the row it belongs to (the item of a unit).
    public class ar<T1, T2, T3> : z<T1, T2>
    {
        public T3 p_id { get; set; }

        public ar(T1 id, T2 name, T3 p_id) : base(id, name) { this.p_id = p_id; }
    }
}
