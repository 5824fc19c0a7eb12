using System.Collections.Generic;

namespace JasperFx.SourceGeneration;

/// <summary>
/// Snapshot of a user-written command-input class — the public properties and
/// fields that get populated from raw <c>string[] args</c>.
///
/// Properties (and fields) are mapped to one of several handler kinds based
/// on their CLR type.
/// </summary>
internal sealed class InputModelInfo
{
    /// <summary>
    /// Defaults to empty rather than null, so the generator can emit these names without null
    /// checks.
    /// </summary>
    public string InputTypeFullName { get; set; } = "";
    public string InputTypeName { get; set; } = "";

    /// <summary>
    /// Order matters for Argument and EnumerableArgument kinds, since positional values are bound
    /// in the order members appear here.
    /// </summary>
    public List<MemberParseInfo> Members { get; set; } = new();
}

internal sealed class MemberParseInfo
{
    public string Name { get; set; } = "";
    public string TypeFullName { get; set; } = "";
    public bool IsField { get; set; }

    /// <summary>
    /// Chosen from the member's CLR type; decides which of the parse paths the generated code uses
    /// for this member.
    /// </summary>
    public HandlerKind HandlerKind { get; set; }

    /// <summary>
    /// The description text of the member, if any.
    /// </summary>
    public string Description { get; set; } = "";

    /// <summary>
    /// For <see cref="HandlerKind.Flag"/> and
    /// <see cref="HandlerKind.BooleanFlag"/> and
    /// <see cref="HandlerKind.EnumerableFlag"/>: the resolved long-form
    /// flag name (e.g. <c>--env</c>).
    /// </summary>
    public string LongForm { get; set; } = "";
    /// <summary>
    /// Short flag name; empty means the member has none. Paired with LongFormOnly, which would mark
    /// that only the long form is accepted.
    /// </summary>
    public string ShortForm { get; set; } = "";
    public bool LongFormOnly { get; set; }

    /// <summary>
    /// True when the member's type allows null.
    /// </summary>
    public bool IsNullable { get; set; }

    /// <summary>
    /// True when the member's type is an enum.
    /// </summary>
    public bool IsEnum { get; set; }

    /// <summary>
    /// True when the member's type is a numeric primitive.
    /// </summary>
    public bool IsNumeric { get; set; }

    /// <summary>
    /// For the enumerable handler kinds: the element type the collection holds.
    /// </summary>
    public string? ElementTypeFullName { get; set; }

    /// <summary>
    /// True when that element type is an enum.
    /// </summary>
    public bool ElementIsEnum { get; set; }
}

/// <summary>
/// Each member maps to exactly one kind.
/// </summary>
internal enum HandlerKind
{
    /// <summary>
    /// Non-flag, positionally bound argument.
    /// </summary>
    Argument,

    /// <summary>
    /// Positional argument with a collection type.
    /// </summary>
    EnumerableArgument,

    /// <summary>
    /// Flag with a single value.
    /// </summary>
    Flag,

    /// <summary>
    /// Flag on a bool member.
    /// </summary>
    BooleanFlag,

    /// <summary>
    /// Flag with a collection value type.
    /// </summary>
    EnumerableFlag,

    /// <summary>
    /// Flag with a <c>Dictionary&lt;string, string&gt;</c> value type.
    /// Accumulates <c>key=value</c> pairs.
    /// </summary>
    DictionaryFlag,
}
