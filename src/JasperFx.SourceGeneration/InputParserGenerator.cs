using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Text;

namespace JasperFx.SourceGeneration;

[Generator]
public sealed class InputParserGenerator : IIncrementalGenerator
{
    // Fully-qualified metadata names
    private const string JasperFxCommandName = "JasperFx.CommandLine.JasperFxCommand`1";
    private const string JasperFxAsyncCommandName = "JasperFx.CommandLine.JasperFxAsyncCommand`1";
    private const string IgnoreAttributeName = "JasperFx.CommandLine.IgnoreOnCommandLineAttribute";
    private const string FlagAliasAttributeName = "JasperFx.CommandLine.FlagAliasAttribute";
    private const string DescriptionAttributeName = "JasperFx.CommandLine.DescriptionAttribute";

    public void Initialize(IncrementalGeneratorInitializationContext context)
    {
        var inputs = context.SyntaxProvider
            .CreateSyntaxProvider(
                static (node, _) => node is ClassDeclarationSyntax cls 
                    && !cls.Modifiers.Any(SyntaxKind.AbstractKeyword)
                    && !cls.Modifiers.Any(SyntaxKind.StaticKeyword)
                    && cls.BaseList != null,
                static (ctx, ct) => ExtractInputType(ctx, ct))
            .Where(static info => info is not null)
            .Collect();

        context.RegisterSourceOutput(inputs, static (spc, inputs) => Execute(spc, inputs));
    }

    private static InputModelInfo? ExtractInputType(GeneratorSyntaxContext ctx, CancellationToken ct)
    {
        var cls = (ClassDeclarationSyntax)ctx.Node;
        var symbol = ctx.SemanticModel.GetDeclaredSymbol(cls, ct);
        if (symbol == null || symbol.IsAbstract) return null;

        // Find JasperFxCommand<TInput>
        var inputType = FindInputType(symbol);
        if (inputType == null) return null;

        // Collect input members
        var members = CollectMembers(inputType);
        if (members.Count == 0) return null;

        return new InputModelInfo
        {
            InputTypeFullName = inputType.ToDisplayString(SymbolDisplayFormat.FullyQualifiedFormat),
            InputTypeName = GetSafeTypeName(inputType),
            Members = members
        };
    }

    private static INamedTypeSymbol? FindInputType(INamedTypeSymbol commandSymbol)
    {
        var current = commandSymbol.BaseType;
        while (current != null)
        {
            var original = current.OriginalDefinition;
            var genericDef = original == null
                ? null
                : $"{original.ContainingNamespace?.ToDisplayString()}.{original.MetadataName}";
            if (genericDef == JasperFxCommandName || genericDef == JasperFxAsyncCommandName)
            {
                if (current.TypeArguments.Length > 0 && current.TypeArguments[0] is INamedTypeSymbol inputSymbol)
                    return inputSymbol;
            }
            current = current.BaseType;
        }
        return null;
    }

    private static string GetSafeTypeName(INamedTypeSymbol type)
    {
        // Handles namespaces, nested types and generic names
        return type.ToDisplayString(SymbolDisplayFormat.CSharpErrorMessageFormat)
            .Replace(".", "_")
            .Replace("<", "_")
            .Replace(">", "_")
            .Replace(",", "_")
            .Replace(" ", "");
    }

    private static List<MemberParseInfo> CollectMembers(INamedTypeSymbol inputType)
    {
        var members = new List<MemberParseInfo>();
        var seen = new HashSet<string>();

        var current = inputType;
        while (current != null && current.SpecialType != SpecialType.System_Object)
        {
            foreach (var member in current.GetMembers())
            {
                if (member is IPropertySymbol prop)
                {
                    if (prop.IsStatic || prop.DeclaredAccessibility != Accessibility.Public) continue;
                    if (prop.SetMethod is not { DeclaredAccessibility: Accessibility.Public, IsInitOnly: false }) continue; // must be publicly settable
                    if (!seen.Add(prop.Name)) continue; // duplicate (via base class)

                    var info = AnalyzeMember(prop.Name, prop.Type, prop.GetAttributes(), false);
                    if (info != null) members.Add(info);
                }
                else if (member is IFieldSymbol field)
                {
                    if (field.IsStatic || field.IsConst || field.IsReadOnly || field.DeclaredAccessibility != Accessibility.Public) continue;
                    if (!seen.Add(field.Name)) continue;

                    var info = AnalyzeMember(field.Name, field.Type, field.GetAttributes(), true);
                    if (info != null) members.Add(info);
                }
            }
            current = current.BaseType;
        }

        return members;
    }

    private static MemberParseInfo? AnalyzeMember(
        string name, 
        ITypeSymbol type, 
        ImmutableArray<AttributeData> attributes, 
        bool isField)
    {
        // Skip ignored members
        if (attributes.Any(a => a.AttributeClass?.ToDisplayString() == IgnoreAttributeName))
            return null;

        string? description = null;
        string? longAlias = null;
        char? shortAlias = null;
        bool longFormOnly = false;

        foreach (var attr in attributes)
        {
            var attrName = attr.AttributeClass?.ToDisplayString();
            if (attrName == DescriptionAttributeName)
            {
                if (attr.ConstructorArguments.Length > 0 && attr.ConstructorArguments[0].Value is string desc)
                    description = desc;
            }
            else if (attrName == FlagAliasAttributeName)
            {
                foreach (var arg in attr.ConstructorArguments)
                {
                    if (arg.Value is string s)
                        longAlias = s;
                    else if (arg.Value is char c)
                        shortAlias = c;
                    else if (arg.Value is bool b)
                        longFormOnly = b;
                }
                foreach (var arg in attr.NamedArguments)
                {
                    if (arg.Key == "LongAlias" && arg.Value.Value is string la)
                        longAlias = la;
                    else if (arg.Key == "OneLetterAlias" && arg.Value.Value is char ca)
                        shortAlias = ca;
                    else if (arg.Key == "LongAliasOnly" && arg.Value.Value is bool lao)
                        longFormOnly = lao;
                }
            }
        }

        bool hasFlagAlias = attributes.Any(a => a.AttributeClass?.ToDisplayString() == FlagAliasAttributeName);
        bool isFlag = name.EndsWith("Flag") || hasFlagAlias;
        bool isBool = type.SpecialType == SpecialType.System_Boolean;
        bool isDictionary = IsDictionaryOfStringString(type);
        bool isEnumerable = IsEnumerableButNotString(type);
        bool isEnum = type.TypeKind == TypeKind.Enum || IsNullableEnum(type);

        var handlerKind = DetermineHandlerKind(isFlag, isBool, isDictionary, isEnumerable);

        var baseName = RemoveFlagSuffix(name);
        var longForm = SplitPascalCaseAndAddHyphens(longAlias ?? baseName).ToLower();
        var shortForm = (shortAlias ?? longForm[0]).ToString().ToLower();

        string? elementType = null;
        if (isEnumerable)
        {
            var elemSymbol = GetEnumerableElementType(type);
            if (elemSymbol != null)
                elementType = elemSymbol.ToDisplayString(SymbolDisplayFormat.FullyQualifiedFormat);
        }

        return new MemberParseInfo
        {
            Name = name,
            TypeFullName = type.ToDisplayString(SymbolDisplayFormat.FullyQualifiedFormat),
            Description = description ?? name,
            IsField = isField,
            HandlerKind = handlerKind,
            LongForm = "--" + longForm,
            ShortForm = "-" + shortForm,
            LongFormOnly = longFormOnly,
            IsEnum = isEnum,
            IsNullable = type.NullableAnnotation == NullableAnnotation.Annotated || IsNullableValueType(type),
            ElementTypeFullName = elementType,
            ElementIsEnum = isEnumerable && GetEnumerableElementType(type)?.TypeKind == TypeKind.Enum,
            IsNumeric = IsNumericType(type)
        };
    }

    private static HandlerKind DetermineHandlerKind(bool isFlag, bool isBool, bool isDict, bool isEnumerable)
    {
        if (!isFlag)
        {
            if (isEnumerable) return HandlerKind.EnumerableArgument;
            return HandlerKind.Argument;
        }
        
        if (isDict) return HandlerKind.DictionaryFlag;
        if (isEnumerable) return HandlerKind.EnumerableFlag;
        if (isBool) return HandlerKind.BooleanFlag;
        return HandlerKind.Flag;
    }

    private static bool IsDictionaryOfStringString(ITypeSymbol type)
    {
        if (type is INamedTypeSymbol named)
        {
            // Check type definition
            if (named.OriginalDefinition.ToDisplayString() == "System.Collections.Generic.IDictionary<TKey, TValue>")
            {
                if (named.TypeArguments.Length == 2 && 
                    named.TypeArguments[0].SpecialType == SpecialType.System_String &&
                    named.TypeArguments[1].SpecialType == SpecialType.System_String)
                {
                    return true;
                }
            }
            if (named.OriginalDefinition.ToDisplayString() == "System.Collections.Generic.Dictionary<TKey, TValue>")
            {
                if (named.TypeArguments.Length == 2 && 
                    named.TypeArguments[0].SpecialType == SpecialType.System_String &&
                    named.TypeArguments[1].SpecialType == SpecialType.System_String)
                {
                    return true;
                }
            }
            // Or implements it
            foreach (var interfaceType in named.AllInterfaces)
            {
                if (interfaceType.OriginalDefinition.ToDisplayString() == "System.Collections.Generic.IDictionary<TKey, TValue>")
                {
                    if (interfaceType.TypeArguments.Length == 2 && 
                        interfaceType.TypeArguments[0].SpecialType == SpecialType.System_String &&
                        interfaceType.TypeArguments[1].SpecialType == SpecialType.System_String)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    private static bool IsEnumerableButNotString(ITypeSymbol type)
    {
        if (type.SpecialType == SpecialType.System_String) return false;
        
        if (type is INamedTypeSymbol named)
        {
            if (named.OriginalDefinition.SpecialType == SpecialType.System_Collections_Generic_IEnumerable_T) return true;
            foreach (var interfaceType in named.AllInterfaces)
            {
                if (interfaceType.OriginalDefinition.SpecialType == SpecialType.System_Collections_Generic_IEnumerable_T)
                    return true;
            }
        }
        if (type is IArrayTypeSymbol) return true;
        return false;
    }

    private static ITypeSymbol? GetEnumerableElementType(ITypeSymbol type)
    {
        if (type is IArrayTypeSymbol array)
            return array.ElementType;

        if (type is INamedTypeSymbol named)
        {
            if (named.TypeArguments.Length > 0)
                return named.TypeArguments[0];

            foreach (var interfaceType in named.AllInterfaces)
            {
                if (interfaceType.OriginalDefinition.SpecialType == SpecialType.System_Collections_Generic_IEnumerable_T)
                {
                    if (interfaceType.TypeArguments.Length > 0)
                        return interfaceType.TypeArguments[0];
                }
            }
        }

        return null;
    }

    private static bool IsNullableValueType(ITypeSymbol type)
    {
        return type is INamedTypeSymbol named && named.OriginalDefinition.SpecialType == SpecialType.System_Nullable_T;
    }

    private static bool IsNullableEnum(ITypeSymbol type)
    {
        if (type is INamedTypeSymbol named && named.OriginalDefinition.SpecialType == SpecialType.System_Nullable_T)
        {
            if (named.TypeArguments.Length > 0)
            {
                return named.TypeArguments[0].TypeKind == TypeKind.Enum;
            }
        }
        return false;
    }

    private static bool IsNumericType(ITypeSymbol type)
    {
        return type.SpecialType switch
        {
            SpecialType.System_Int32 => true,
            SpecialType.System_Int64 => true,
            SpecialType.System_Int16 => true,
            SpecialType.System_UInt32 => true,
            SpecialType.System_UInt64 => true,
            SpecialType.System_UInt16 => true,
            SpecialType.System_Single => true,
            SpecialType.System_Double => true,
            SpecialType.System_Decimal => true,
            SpecialType.System_Byte => true,
            SpecialType.System_SByte => true,
            _ => false
        };
    }

    private static string RemoveFlagSuffix(string name)
    {
        if (name.Length > "Flag".Length && name.EndsWith("Flag", StringComparison.OrdinalIgnoreCase))
            return name.Substring(0, name.Length - "Flag".Length);
        return name;
    }

    private static string SplitPascalCaseAndAddHyphens(string name)
    {
        var sb = new System.Text.StringBuilder();
        for (int i = 0; i < name.Length; i++)
        {
            if (i > 0 && char.IsUpper(name[i]))
            {
                if (char.IsLower(name[i - 1]) || (i + 1 < name.Length && char.IsLower(name[i + 1])))
                    sb.Append('-');
            }
            sb.Append(name[i]);
        }
        return sb.ToString();
    }

    private static string GetConverterExpression(MemberParseInfo member)
    {
        var typeFull = member.TypeFullName;
        if (member.IsNullable && typeFull.EndsWith("?"))
        {
            var baseTypeFull = typeFull.TrimEnd('?');
            if (member.IsEnum)
            {
                return $"s => (s == \"NULL\" ? ({typeFull})null : ({typeFull})global::System.Enum.Parse(typeof({baseTypeFull}), s))";
            }
        }
        if (member.IsEnum)
        {
            return $"s => ({typeFull})global::System.Enum.Parse(typeof({typeFull}), s)";
        }
        
        return typeFull switch
        {
            "string" or "global::System.String" => "s => s == \"EMPTY\" ? string.Empty : s",
            "string?" => "s => s == \"EMPTY\" ? string.Empty : s",
            "int" or "global::System.Int32" => "s => int.Parse(s)",
            "long" or "global::System.Int64" => "s => long.Parse(s)",
            "short" or "global::System.Int16" => "s => short.Parse(s)",
            "bool" or "global::System.Boolean" => "s => bool.Parse(s)",
            "double" or "global::System.Double" => "s => double.Parse(s)",
            "float" or "global::System.Single" => "s => float.Parse(s)",
            "decimal" or "global::System.Decimal" => "s => decimal.Parse(s)",
            "byte" or "global::System.Byte" => "s => byte.Parse(s)",
            "char" or "global::System.Char" => "s => char.Parse(s)",
            "global::System.Guid" => "s => global::System.Guid.Parse(s)",
            "global::System.DateTime" => "s => global::JasperFx.CommandLine.Internal.Conversion.DateTimeConverter.GetDateTime(s)",
            "global::System.TimeSpan" => "s => global::JasperFx.CommandLine.Internal.Conversion.TimeSpanConverter.GetTimeSpan(s)",
            _ => $"new global::JasperFx.CommandLine.Internal.Conversion.Conversions().FindConverter(typeof({typeFull}))!"
        };
    }

    private static string GetElementConverterExpression(string elementType, bool isEnum)
    {
        return elementType switch
        {
            "string" or "global::System.String" => "s => s == \"EMPTY\" ? string.Empty : s",
            "int" or "global::System.Int32" => "s => int.Parse(s)",
            "long" or "global::System.Int64" => "s => long.Parse(s)",
            "global::System.Guid" => "s => global::System.Guid.Parse(s)",
            _ => isEnum && elementType.Contains("Enum")
                ? $"s => ({elementType})global::System.Enum.Parse(typeof({elementType}), s)" 
                : $"s => ({elementType})new global::JasperFx.CommandLine.Internal.Conversion.Conversions().FindConverter(typeof({elementType}))!(s)"
        };
    }

    private static void Execute(SourceProductionContext context, ImmutableArray<InputModelInfo> inputs)
    {
        var distinctInputs = inputs
            .Where(i => i != null)
            .Select(i => i!)
            .GroupBy(i => i.InputTypeFullName)
            .Select(g => g.First())
            .OrderBy(i => i.InputTypeFullName)
            .ToList();

        if (distinctInputs.Count == 0) return;

        foreach (var input in distinctInputs)
        {
            GenerateParserClass(context, input);
        }

        GenerateRegistration(context, distinctInputs);
    }

    private static void GenerateParserClass(SourceProductionContext context, InputModelInfo input)
    {
        var sb = new System.Text.StringBuilder();
        sb.AppendLine("// <auto-generated />");
        sb.AppendLine("#nullable enable");
        sb.AppendLine("using System;");
        sb.AppendLine("using System.Collections.Generic;");
        sb.AppendLine("using JasperFx.CommandLine.Parsing;");
        sb.AppendLine("using JasperFx.CommandLine.Parsing.Generated;");
        sb.AppendLine();
        sb.AppendLine("namespace JasperFx.Generated;");
        sb.AppendLine();
        sb.AppendLine($"internal sealed class {input.InputTypeName}Parser : IGeneratedInputParser");
        sb.AppendLine("{");
        sb.AppendLine($"    public Type InputType => typeof({input.InputTypeFullName});");
        sb.AppendLine();
        sb.AppendLine("    public List<ITokenHandler> BuildHandlers()");
        sb.AppendLine("    {");
        sb.AppendLine("        return new List<ITokenHandler>");
        sb.AppendLine("        {");

        foreach (var member in input.Members)
        {
            EmitHandler(sb, input, member);
        }

        sb.AppendLine("        };");
        sb.AppendLine("    }");
        sb.AppendLine("}");

        context.AddSource($"{input.InputTypeName}Parser.g.cs", sb.ToString());
    }

    private static void EmitHandler(System.Text.StringBuilder sb, InputModelInfo input, MemberParseInfo member)
    {
        var memberAccess = $"(({input.InputTypeFullName})obj).{member.Name}";
        var description = SymbolDisplay.FormatLiteral(member.Description, false).Replace("\"", "\\\"");
        var listValue = member.TypeFullName.TrimEnd('?').EndsWith("[]") ? "val.ToArray()" : "val";

        switch (member.HandlerKind)
        {
            case HandlerKind.BooleanFlag:
                sb.AppendLine($"            new GeneratedBooleanFlag(");
                sb.AppendLine($"                \"{member.Name}\",");
                sb.AppendLine($"                \"{description}\",");
                sb.AppendLine($"                new FlagAliases {{ LongForm = \"{member.LongForm}\", ShortForm = \"{member.ShortForm}\", LongFormOnly = {(member.LongFormOnly ? "true" : "false")} }},");
                sb.AppendLine($"                obj => {memberAccess} = true),");
                break;
            case HandlerKind.Flag:
                var converter = GetConverterExpression(member);
                sb.AppendLine($"            new GeneratedFlag<{member.TypeFullName}>(");
                sb.AppendLine($"                \"{member.Name}\",");
                sb.AppendLine($"                \"{description}\",");
                sb.AppendLine($"                new FlagAliases {{ LongForm = \"{member.LongForm}\", ShortForm = \"{member.ShortForm}\", LongFormOnly = {(member.LongFormOnly ? "true" : "false")} }},");
                sb.AppendLine($"                (obj, val) => {memberAccess} = val,");
                sb.AppendLine($"                {converter},");
                sb.AppendLine($"                isEnum: {(member.IsEnum ? "true" : "false")}),");
                break;
            case HandlerKind.Argument:
                var argConverter = GetConverterExpression(member);
                sb.AppendLine($"            new GeneratedArgument<{member.TypeFullName}>(");
                sb.AppendLine($"                \"{member.Name}\",");
                sb.AppendLine($"                \"{description}\",");
                sb.AppendLine($"                (obj, val) => {memberAccess} = val,");
                sb.AppendLine($"                {argConverter},");
                sb.AppendLine($"                isEnum: {(member.IsEnum ? "true" : "false")},");
                sb.AppendLine($"                isNumeric: {(member.IsNumeric ? "true" : "false")}),");
                break;
            case HandlerKind.EnumerableArgument:
                var elementType = member.ElementTypeFullName ?? "object";
                var eArgConverter = GetElementConverterExpression(elementType, member.ElementIsEnum);
                sb.AppendLine($"            new GeneratedEnumerableArgument<{elementType}>(");
                sb.AppendLine($"                \"{member.Name}\",");
                sb.AppendLine($"                \"{description}\",");
                sb.AppendLine($"                (obj, val) => {memberAccess} = {listValue},");
                sb.AppendLine($"                {eArgConverter}),");
                break;
            case HandlerKind.EnumerableFlag:
                var eElemType = member.ElementTypeFullName ?? "object";
                var eFlagConverter = GetElementConverterExpression(eElemType, member.ElementIsEnum);
                sb.AppendLine($"            new GeneratedEnumerableFlag<{eElemType}>(");
                sb.AppendLine($"                \"{member.Name}\",");
                sb.AppendLine($"                \"{description}\",");
                sb.AppendLine($"                new FlagAliases {{ LongForm = \"{member.LongForm}\", ShortForm = \"{member.ShortForm}\", LongFormOnly = {(member.LongFormOnly ? "true" : "false")} }},");
                sb.AppendLine($"                (obj, val) => {memberAccess} = {listValue},");
                sb.AppendLine($"                {eFlagConverter}),");
                break;
            case HandlerKind.DictionaryFlag:
                sb.AppendLine($"            new GeneratedDictionaryFlag(");
                sb.AppendLine($"                \"{member.Name}\",");
                sb.AppendLine($"                \"{description}\",");
                sb.AppendLine($"                new FlagAliases {{ LongForm = \"{member.LongForm}\", ShortForm = \"{member.ShortForm}\", LongFormOnly = {(member.LongFormOnly ? "true" : "false")} }},");
                sb.AppendLine($"                obj => {memberAccess} as System.Collections.Generic.IDictionary<string, string>,");
                sb.AppendLine($"                (obj, val) => {memberAccess} = ({member.TypeFullName})val),");
                break;
        }
    }

    private static void GenerateRegistration(SourceProductionContext context, List<InputModelInfo> inputs)
    {
        var sb = new System.Text.StringBuilder();
        sb.AppendLine("// <auto-generated />");
        sb.AppendLine("#nullable enable");
        sb.AppendLine("using System.Runtime.CompilerServices;");
        sb.AppendLine("using JasperFx.CommandLine.Parsing;");
        sb.AppendLine();
        sb.AppendLine("namespace JasperFx.Generated;");
        sb.AppendLine();
        sb.AppendLine("internal static class GeneratedParsers");
        sb.AppendLine("{");
        sb.AppendLine("    [ModuleInitializer]");
        sb.AppendLine("    internal static void RegisterAll()");
        sb.AppendLine("    {");

        foreach (var input in inputs)
        {
            sb.AppendLine($"        GeneratedParserRegistry.Register(new {input.InputTypeName}Parser());");
        }

        sb.AppendLine("    }");
        sb.AppendLine("}");

        context.AddSource("GeneratedParsers.g.cs", sb.ToString());
    }
}
