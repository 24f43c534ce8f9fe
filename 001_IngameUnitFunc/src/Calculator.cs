/// <summary>
/// Four ICalculator implementations, for int, long, float and double, each wrapping the language's
/// +, -, *, / and CompareTo. CalculatorHelper.Get&lt;T&gt; picks one by comparing typeof(T) against
/// those four types. It builds a new instance on every call and returns null for any other T. For
/// example, Get&lt;int&gt;().Div(7, 2) is 3, while Get&lt;float&gt;().Div(7, 2) is 3.5.
/// </summary>
public class IntCalculator : ICalculator<int>
{
	public int Add(int a, int b) { return a + b; }
	public int Sub(int a, int b) { return a - b; }
	public int Mul(int a, int b) { return a * b; }
	/// <summary>
	/// Integer division truncates toward zero, and a zero divisor throws DivideByZeroException. The
	/// float and double versions return infinity or NaN instead.
	/// </summary>
	public int Div(int a, int b) { return a / b; }
	public int Compare(int a, int b) { return a.CompareTo (b); }
}

public class LongCalculator : ICalculator<long>
{
	public long Add(long a, long b) { return a + b; }
	public long Sub(long a, long b) { return a - b; }
	public long Mul(long a, long b) { return a * b; }
	public long Div(long a, long b) { return a / b; }
	public int Compare(long a, long b) { return a.CompareTo (b); }
}

public class FloatCalculator : ICalculator<float>
{
	public float Add(float a, float b) { return a + b; }
	public float Sub(float a, float b) { return a - b; }
	public float Mul(float a, float b) { return a * b; }
	public float Div(float a, float b) { return a / b; }
	public int Compare(float a, float b) { return a.CompareTo (b); }
}

public class DoubleCalculator : ICalculator<double>
{
	public double Add(double a, double b) { return a + b; }
	public double Sub(double a, double b) { return a - b; }
	public double Mul(double a, double b) { return a * b; }
	public double Div(double a, double b) { return a / b; }
	public int Compare(double a, double b) { return a.CompareTo (b); }
}

public static class CalculatorHelper
{
	public static ICalculator<T> Get<T>()
	{
		var valType = typeof(T);
		if (valType == typeof(int))     { return (ICalculator<T>)new IntCalculator (); }
		if (valType == typeof(long))    { return (ICalculator<T>)new LongCalculator (); }
		if (valType == typeof(float))   { return (ICalculator<T>)new FloatCalculator (); }
		if (valType == typeof(double))  { return (ICalculator<T>)new DoubleCalculator (); }
		return null;
	}
}
