/*
 * Immutable before-and-after pair for any numeric type, doing its arithmetic through a calculator
 * fetched once per T.
 */
using UnityEngine;
using QuestList;

public struct NumberDiffModel<T>
{
    private static ICalculator<T> calculator = CalculatorHelper.Get<T>();
    public readonly T beforeValue;
    public readonly T afterValue;
    
    public NumberDiffModel(T _beforeValue, T _afterValue)
    {
        this.beforeValue = _beforeValue;
        this.afterValue = _afterValue;
    }
    
    public T Diff
    {
        // After minus before, e.g. 5 then 8 gives 3.
        get { return calculator.Sub(this.afterValue, this.beforeValue); }
    }

    public bool HasDiff
    {
        get { return calculator.Compare(this.beforeValue, this.afterValue) != 0; }
    }
}
