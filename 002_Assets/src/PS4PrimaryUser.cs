public static class PS4PrimaryUser
{
    static PS4PrimaryUser()
    {
        // -1 means no signed-in user. FindPrimaryUser has an empty body, so Id stays -1.
        _id = -1;
        FindPrimaryUser();
    }

    /// <summary>
    /// If a user has signed in, this is the userId, otherwise -1
    /// </summary>
    public static int Id { get { return _id; } }

    private static int _id;

    private static void FindPrimaryUser()
    {
    }
}
