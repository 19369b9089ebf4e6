namespace PrileRex.Services
{
    // Notes of failures that the screens catch: written to the program's error file (DB.fun.WriteErrorToFile).
    public static class SysLog
    {
        public static void write_notification(string message) => DB.fun.WriteErrorToFile(message);
    }
}
