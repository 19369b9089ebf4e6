namespace PrileRex.Services
{
    // The connection of dbcontext: the same database as ControlBase.define_db2.
    public static class SomeService
    {
        public static string get_db_conn_string() => mohaseb.ControlBase.define_db2().conn_string;
    }
}
