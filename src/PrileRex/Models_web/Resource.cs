namespace PrileRex.Models_web
{
    public class Resource
    {
    }
}
