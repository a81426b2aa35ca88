/*
 * Holds registration or sign-in data for a rental user: flag, user name, password, email and full
 * name.
 */
namespace SollaTro.Core.Entity.Rental
{
    public class UserRentalData
    {
        public bool IsRegister { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Email { get; set; }
        public string FullName { get; set; }
    }
}
