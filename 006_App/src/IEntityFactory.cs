/// <summary>
/// Four generic path-based calls returning Result&lt;T&gt;; Fetch and Load also take parameters.
/// </summary>
public interface IEntityFactory
{
    Result<T> Fetch<T>(string path, object parameters);

    Result<T> Lookup<T>(string path);

    Result<T> Load<T>(string path, object parameters);

    Result<T> Query<T>(string path);
}
