/// <summary>
/// Hands out an instance of reference type T through an out parameter.
/// </summary>
public interface OwnerInstanceOf<T> where T : class
{
    void GetInstance(out T t);
}
