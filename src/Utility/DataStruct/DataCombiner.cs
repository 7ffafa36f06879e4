namespace Utility.DataStruct
{
    /// <summary>
    /// Folds the next value into the value gathered so far; a Null current value takes the next
    /// one.
    /// </summary>
    public delegate Data DataCombiner(Data current, Data next);
}
