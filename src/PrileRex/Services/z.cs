namespace PrileRex.Services
{
    // An id and a name: the rows of the lookups that ExternalService.get_data hands to the widgets.
    public class z<T1, T2>
    {
        public T1 id { get; set; }
        public T2 name { get; set; }
    }
}
