using System;

namespace SimpleJson
{
    /// <summary>
    /// The type of the value a value node holds.
    /// </summary>
    public enum ValueType
    {
        Null,
        Boolean,
        Int,
        Long,
        Double,
        String
    }

    /// <summary>
    /// Null is 0, and so the default value, in both this enum and ValueType.
    /// </summary>
    public enum NodeType
    {
        Null,
        Object,
        Array,
        Value
    }
}
