/// <summary>
/// Converts any object into a T representation and back to an object.
/// </summary>
public interface ISerializer<T>
{
    T Serialize(object obj);

    object Deserialize(T t);
}
