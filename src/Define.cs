using System.Collections.Generic;

public class Define
{
    public static AuthenUser currentUser;

    public static List<Fidget> fidgets;

    /// <summary>
    /// Indexed by category_id: the fidgets not owned, and the owned ones.
    /// </summary>
    public static List<List<Fidget>> fidgetGroups;

    public static List<List<Fidget>> purchasedFidgetGroups;

    public static CategoryHandler cateHandler;

    public static List<User> mBestScores;
}
