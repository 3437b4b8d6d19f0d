namespace GallaNix.DAL.Models.Children
{
    /// <summary>
    /// Values of ChildItemDb.Sex.
    /// </summary>
    public enum BabyGender
    {
        Girl = 2,
        Boy = 1
    }
}
