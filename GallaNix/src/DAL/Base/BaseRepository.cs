namespace GallaNix.DAL.Base;

/// <summary>
/// Gives every repository the shared DbContext passed to its constructor.
/// </summary>
public abstract class BaseRepository
{
    protected readonly DbContext Db;

    protected BaseRepository(DbContext db) => Db = db;
}
