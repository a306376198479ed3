/*
 * Wraps one email address so it can be listed under a file.
 */
namespace SyviZo.Models
{
    public class Email
    {
        public string EmailAddress { get; set; }
    }
}
