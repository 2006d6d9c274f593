namespace CheckAdmin
{
    /// <summary>
    /// This enum is for differentiating domain-level and local-level permissions
    /// </summary>
    public enum RoleType
    {
        /// <summary>
        /// The level at which admin rights apply.
        /// </summary>
        localAdmin,
        domainAdmin
    };
}
