/*
 * Contract for sending one HTML email asynchronously; the recipient name is optional.
 */
using System.Threading.Tasks;

namespace PrileRex.App_Code.Auth
{
    public interface IEmailSender
{
    Task SendAsync(string toEmail, string subject, string htmlBody, string toName = null);
}

}
