/*
 * Row types for license tables: two have no columns, the others hold a user name and a password.
 */
namespace Model.License
{
    public class ActiveUserTable
    {
    }
    public class MachineBlackListTable
    {
    }
    public class GeneratedKeyTable
    {
        public string UserName { get; set; }
    }
    public class GenLicenseAccountTable
    {
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
