/// <summary>
/// A table of values by attribute (e.g. by Types.ElementType), named by files that alias it
/// (using ElemTable = AttributeTable<Types.ElementType>) without using it.
/// </summary>
public class AttributeTable<T> where T : struct
{
}
