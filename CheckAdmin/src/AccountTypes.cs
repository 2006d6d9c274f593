/*
 * Two enums classify an account as user or group, and as local or domain.
 */
namespace CheckAdmin
{
    public enum AccountType
    {
        userAccount,
        groupAccount
    };

	public enum LocationType
    {
        localAccount,
        domainAccount
    };
}
