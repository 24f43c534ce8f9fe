/// <summary>
/// Generic arithmetic over T: add, subtract, multiply, divide and compare two values.
/// </summary>
public interface ICalculator<T>
{
    T Add(T a, T b);

    T Sub(T a, T b);

    T Mul(T a, T b);

    T Div(T a, T b);

    int Compare(T a, T b);
}
